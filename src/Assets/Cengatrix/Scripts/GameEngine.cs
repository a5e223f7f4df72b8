/*
 * Runs a round as a state machine over GameState and keeps two object lists: everything spawned
 * this round, and the resting blocks used to find the tower top. Awake reads the bridge's init
 * message to choose the opening state, often a Replay of recorded blocks. Update turns MyTurn into
 * Pause and None into WaitForOpponent, refreshes TopPosition, and starts play on a tap while
 * paused. ChangeGameState sets the panels and texts for each state, and on None or LostGame
 * serializes PlaybackHandler's records for the base controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Common.Scripts;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Cengatrix.Scripts
{
    public class GameEngine : BaseGameController
    {
        public static GameEngine Instance;

        /// <summary>
        /// Every object spawned this round; DestroyInGameObjects destroys all of them.
        /// </summary>
        private List<GameObject> _gameObjectsOnScene;

        /// <summary>
        /// Blocks that have come to rest; only these count toward TopPosition and UnHoldPassiveGOs.
        /// </summary>
        private List<GameObject> _passiveGameObjects;

        public GameState GameState;

        private float _topPosition;
        public float BaseCameraPos;

        public bool IsPlayAgain;

        /// <summary>
        /// Both Add methods ignore duplicates and both Remove methods ignore objects not in the
        /// list, so repeated calls change nothing.
        /// </summary>
        public void AddGOToScene(GameObject go)
        {
            if (!_gameObjectsOnScene.Contains(go))
                _gameObjectsOnScene.Add(go);
        }

        public void RemoveGOFromScene(GameObject go)
        {
            if (_gameObjectsOnScene.Contains(go))
                _gameObjectsOnScene.Remove(go);
        }

        public void AddPassiveGameObject(GameObject go)
        {
            if (!_passiveGameObjects.Contains(go))
                _passiveGameObjects.Add(go);
        }

        public void RemovePassiveGameObject(GameObject go)
        {
            if (_passiveGameObjects.Contains(go))
                _passiveGameObjects.Remove(go);
        }

        public float TopPosition
        {
            get { return _topPosition; }
            // A top above the camera's starting height gets 1.2 added; anything at or below it
            // clamps to BaseCameraPos. With BaseCameraPos 0, a top of 3 gives 4.2, and the
            // empty-list value -100 gives 0.
            set { _topPosition = value > BaseCameraPos ? value + 1.2f : BaseCameraPos; }
        }

        Text _stateText;
    
        // Use this for initialization
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            base.Awake();

            _passiveGameObjects = new List<GameObject>();
            _gameObjectsOnScene = new List<GameObject>();

            // The opening state comes from the init message already stored on the bridge.
            GameObject go = GameObject.Find("UnityJavaBridge");
            if (go != null)
            {
            
                _unityJavaBridgeScript = go.GetComponent<UnityJavaBridge>();

                var turn = _unityJavaBridgeScript.initMessage.turn;
                var command = _unityJavaBridgeScript.initMessage.command;

                if (command.Equals(UnityJavaBridge.TAG_COMMAND_OPEN_GAME))
                {
                    if (turn.Equals(UnityJavaBridge.TAG_TURN_MY_TURN))
                    {
                        // boolean_extra on the player's own turn means a recorded move is replayed
                        // first, with MyTurn passed as the state to reach after the replay.
                        if (_unityJavaBridgeScript.initMessage.boolean_extra == true)
                        {
                            ChangeGameState(GameState.Replay);
                            PlaybackHandler.Instance.BlockRecordsFromString(_unityJavaBridgeScript.initMessage.data);
                            PlaybackHandler.Instance.Replay(GameState.MyTurn);
                        }
                        else
                        {
                            ChangeGameState(GameState.Pause);
                        }
                    }
                    else if (turn.Equals(UnityJavaBridge.TAG_TURN_OPPONENT_TURN))
                    {
                        // Entered first so the waiting panel and opponent name are set; when data
                        // is present the records are replayed, with WaitForOpponent passed as the
                        // state after the replay.
                        ChangeGameState(GameState.WaitForOpponent);
                        if (_unityJavaBridgeScript.initMessage.data != null)
                        {
                            ChangeGameState(GameState.Replay);
                            PlaybackHandler.Instance.BlockRecordsFromString(_unityJavaBridgeScript.initMessage.data);
                            PlaybackHandler.Instance.Replay(GameState.WaitForOpponent);
                        }
                    }

                }
                else if (command.Equals(UnityJavaBridge.TAG_COMMAND_GAME_FINISHED))
                {

                    // game_state is compared to the literal strings "win" and "lose"; any other
                    // value, such as "draw", does nothing.
                    if (_unityJavaBridgeScript.initMessage.game_state.Equals("win"))
                        _unityJavaBridgeScript.FinishGame(UnityJavaBridge.GameState.Win, _unityJavaBridgeScript.initMessage.data, _unityJavaBridgeScript.initMessage);
                    else if (_unityJavaBridgeScript.initMessage.game_state.Equals("lose"))
                        _unityJavaBridgeScript.FinishGame(UnityJavaBridge.GameState.Lose, _unityJavaBridgeScript.initMessage.data, _unityJavaBridgeScript.initMessage);
                }

            }

        }

        // Use this for initialization
        void Start()
        {
            // BaseCameraPos must be read before TopPosition is assigned, because the setter clamps
            // against it; assigning 0 therefore stores BaseCameraPos whenever the camera starts
            // above 0.
            BaseCameraPos = SmoothCamera2D.Instance.gameObject.transform.position.y;
            TopPosition = 0;

            _stateText = GameObject.Find("Canvas").GetComponentInChildren<Text>();

            IsPlayAgain = false;

        }

        // Update is called once per frame
        void Update()
        {
            // MyTurn lasts a single frame here: it becomes Pause, the tap prompt shown for both
            // states stays up, and the next tap starts play.
            if (GameState == GameState.MyTurn)
            {
                ChangeGameState(GameState.Pause);
            }

            if (GameState == GameState.None)
            {
                ChangeGameState(GameState.WaitForOpponent);
            }


            if (GameState == GameState.PlayNRecord
                || GameState == GameState.Replay
                || GameState == GameState.Pause
                || GameState == GameState.CheckThresholds
                || GameState == GameState.WaitForOpponent)
            {
                // StartCoroutine runs the scan up to its first yield at once, so the flag is
                // already cleared when it returns and a scan starts every frame in the listed
                // states.
                if (!_isCalculatingTopPosition)
                    StartCoroutine(CalculateTopPosition());
            }

            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return))
            {
                // A click or Return only starts play from Pause; in any other state the input is
                // ignored here.
                if (GameState == GameState.Pause)
                {
                    ChangeGameState(GameState.PlayNRecord);
                    BlockSpawner.Instance.SpawnBlock();
                    UIHandler.Instance.InactivateAll();
                    SoundHandler.Instance.PlayTapToContinueSound();

                    LockUser();

                }
                
            }
        }

        public void ChangeGameState(GameState gameState)
        {

            // Leaving Replay for any state, including Replay again, calls ReplayFinished before
            // the new state is stored.
            if (GameState == GameState.Replay)
                Instance.ReplayFinished();


            GameState = gameState;

            // The replay speed control is hidden on every change and shown again only for Replay.
            UIHandler.Instance.SetActiveReplaySpeed(false);

            if (GameState == GameState.Pause || GameState == GameState.MyTurn)
            {
                UIHandler.Instance.SetActiveTapText(true);
                UIHandler.Instance.SetTapTextOrangeText(LanguageManager.Instance.GetTextValue("Tap to continue!"));
            }

            if (gameState == GameState.None || gameState == GameState.WaitForOpponent)
            {
                UIHandler.Instance.SetActiveBlueBg(true);
                
                var opponentName = _unityJavaBridgeScript.initMessage.opponent_name;
                var text = LanguageManager.Instance.GetTextValue("Waiting for :name's move!");
                // The :name placeholder becomes a line break followed by the opponent's name, so
                // "Waiting for :name's move!" with name N shows "Waiting for" and then "N's move!"
                // on the next line.
                text = text.Replace(":name", "\n" + opponentName);

                UIHandler.Instance.SetBlueBgText(text);
            }

            if (GameState == GameState.Replay)
            {
                UIHandler.Instance.SetActiveTapText(true);
                UIHandler.Instance.SetTapTextBlueText(LanguageManager.Instance.GetTextValue("Replaying..."));
                UIHandler.Instance.SetActiveReplaySpeed(true);
            }

            if (gameState == GameState.CheckThresholds)
            {
                UIHandler.Instance.SetActiveBlueBg(true);
                

                var text = LanguageManager.Instance.GetTextValue("Waiting for stable tower...");
                // Puts "stable" on its own line; a translation without that word is shown
                // unchanged.
                text = text.Replace("stable", "\nstable");

                UIHandler.Instance.SetBlueBgText(text);
            }

            // None ends the player's own round: recording stops, and the records are serialized
            // and go to PlayAgain if a restart was requested, otherwise to PlayerMove.
            if (gameState == GameState.None)
            {
                PlaybackHandler.Instance.State = PlaybackHandlerState.Idle;

                string blockRecords = PlaybackHandler.Instance.BlockRecordsToString();

                if (IsPlayAgain == true)
                {
                    // The flag is cleared before the call, so each request is handled only once.
                    IsPlayAgain = false;
                    PlayAgain(blockRecords);
                    return;
                }

                PlayerMove(blockRecords);

            }

            // A loss shows the red panel and sends the records with the Lose result; WinGame below
            // only updates the panel, playback state and sound.
            if (gameState == GameState.LostGame)
            {
                UIHandler.Instance.SetActiveRedBg(true);
                UIHandler.Instance.SetRedBgText(LanguageManager.Instance.GetTextValue("You Lost!"));

                PlaybackHandler.Instance.State = PlaybackHandlerState.Idle;

                string blockRecords = PlaybackHandler.Instance.BlockRecordsToString();

                GameFinished(UnityJavaBridge.GameState.Lose, blockRecords);

                SoundHandler.Instance.PlayLoseSound();
            }

            if (gameState == GameState.WinGame)
            {
                UIHandler.Instance.SetActiveGreenBg(true);
                UIHandler.Instance.SetGreenBgText(LanguageManager.Instance.GetTextValue("You Won!"));

                PlaybackHandler.Instance.State = PlaybackHandlerState.Idle;

                SoundHandler.Instance.PlayWinSound();
            }
        }

        public override void InitGame(string data, int turn, bool simulateMove, UnityJavaBridge.Message message)
        {
            // Incoming data is replayed only while waiting for the opponent or after a finished
            // game; in any other state the call does nothing. Both branches replay towards MyTurn.
            if (GameState == GameState.WaitForOpponent)
            {
                ChangeGameState(GameState.Replay);
                PlaybackHandler.Instance.BlockRecordsFromString(data);
                PlaybackHandler.Instance.Replay(GameState.MyTurn);
            }
            else if (GameState.Equals(GameState.WinGame) || GameState.Equals(GameState.LostGame))
            {
                ChangeGameState(GameState.Replay);
                PlaybackHandler.Instance.BlockRecordsFromString(data);
                PlaybackHandler.Instance.Replay(GameState.MyTurn);
            }
        }

        public override void FinishGame(UnityJavaBridge.GameState state, string data,
            UnityJavaBridge.Message message)
        {
            // Open last data
            ChangeGameState(GameState.Replay);
            // Replay is entered before the records are loaded, the same order used in Awake and
            // InitGame.
            PlaybackHandler.Instance.BlockRecordsFromString(data);

            if (state == UnityJavaBridge.GameState.Win)
            {
                PlaybackHandler.Instance.Replay(GameState.WinGame);
            }
            else if (state == UnityJavaBridge.GameState.Lose)
            {
                PlaybackHandler.Instance.Replay(GameState.LostGame);
            }
            else
            {
                // Draw, or any other result, leaves the game in Replay with the records loaded but
                // no replay started.
                print("WRONG CASE");
            }
        }

        private bool _isCalculatingTopPosition;

        public IEnumerator CalculateTopPosition()
        {
            
            _isCalculatingTopPosition = true;

            // Starting value for the maximum; with no passive objects TopPosition is set from
            // -100, which the setter clamps to BaseCameraPos unless that is lower.
            float topPosition = -100f;

            foreach (var item in _passiveGameObjects)
                if (item.transform.position.y > topPosition)
                    topPosition = item.transform.position.y;


            TopPosition = topPosition;

            _isCalculatingTopPosition = false;

            yield return null;
        }

        /// <summary>
        /// Passive entries are removed here; each block takes itself off _gameObjectsOnScene in
        /// its OnDestroy.
        /// </summary>
        public void DestroyInGameObjects()
        {
            // Destroy takes effect at the end of the frame, so the OnDestroy removals do not
            // change _gameObjectsOnScene during this loop.
            foreach (var go in _gameObjectsOnScene)
            {
                if (_passiveGameObjects.Contains(go))
                    _passiveGameObjects.Remove(go);
            
                Destroy(go);
            }
        }

        public void UnHoldPassiveGOs()
        {
            foreach (var item in _passiveGameObjects)
            {
                // Passive objects without a Block component are skipped.
                Block block = item.GetComponent<Block>();
                if (block)
                {
                    block.Hold = false;
                }
            }
        }
    }


}
