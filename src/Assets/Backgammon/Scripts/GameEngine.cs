/*
 * Runs one player's side of a networked backgammon board in Unity by moving checker GameObjects
 * between lane transforms. Incoming JSON snapshots from InitGame or FinishGame are stored in
 * _receivedTurnInfo. Start, or WaitForReplay once the scene is open, rebuilds the board with
 * InitializeBoard and animates the last turn in ShowMovesCoroutine. During the user's turn,
 * AddMove builds AvailableMoves from the dice, ShowPossibleHelpers highlights targets, RemoveMove
 * spends distances and CheckTurnEnded decides whether play goes on. ChangeGameState is the single
 * switch for UI and for sending MyTurnInfo, and it reads the previous state before storing the new
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Common.Scripts;
using UnityEngine;

namespace Assets.Backgammon.Scripts
{
    /// <summary>
    /// Keeps one instance per scene through Awake, and other scripts reach it through Instance.
    /// Board indices used throughout are child indices of Lanes, 0 to 23. The user's checkers
    /// advance toward 24, and -1 stands for the user's hit lane when a checker enters.
    /// </summary>
    public class GameEngine : BaseGameController
    {
        /// <summary>
        /// Set by the first Awake; any later copy destroys its own GameObject.
        /// </summary>
        private static GameEngine _instance;

        /// <summary>
        /// Current phase. ChangeGameState writes it only as its last step, so code inside its
        /// switch still sees the previous phase.
        /// </summary>
        private GameState _gameState;

        public GameColor UserColor;

        /// <summary>
        /// Distances the user may still play this turn, sorted ascending. After two dice it holds
        /// [low, high, sum] for a normal roll, so 3 and 5 give [3, 5, 8]. For doubles it holds [d,
        /// 2d, 3d, 4d], so 4 and 4 give [4, 8, 12, 16].
        /// </summary>
        public List<int> AvailableMoves;
        /// <summary>
        /// Lane indices produced by the latest ShowPossibleHelpers call; the list is cleared at the
        /// start of each call.
        /// </summary>
        public List<int> PossibleLanes;
        /// <summary>
        /// Scratch list reused by CheckAvailableMoveExists and cleared on each call.
        /// </summary>
        public List<int> AvailableMoveChecker;

        /// <summary>
        /// Parent of the board lanes, children 0 to 23, each with a LaneController. Checkers are
        /// the lanes' children, and the last child is the top checker.
        /// </summary>
        public GameObject Lanes;

        /// <summary>
        /// True when both dice matched. AddMove sets it, and every move-listing and removal rule
        /// below reads it.
        /// </summary>
        private bool _isDouble;

        /// <summary>
        /// Off-board lanes. Hit lanes hold checkers sent off by a hit and collect lanes hold
        /// borne-off checkers, one of each for the user and one for the opponent.
        /// </summary>
        public GameObject HitLaneUser;
        public GameObject CollectLaneUser;
        public GameObject HitLaneOpponent;
        public GameObject CollectLaneOpponent;

        /// <summary>
        /// Markers for used dice. ShowDiceHelpers shows a full marker for each whole die used and a
        /// half marker for half of a double used.
        /// </summary>
        public GameObject Die1Helper;
        public GameObject Die1HelperHalf;
        public GameObject Die2Helper;
        public GameObject Die2HelperHalf;

        public GameObject RollButtonBackground, RollButtonDice, RollText, RollButtonUserDice;
        /// <summary>
        /// Values last passed to AddMove for each die; ShowDiceHelpers uses them to tell which die
        /// a removed distance came from.
        /// </summary>
        private int _die1Value, _die2Value;
        public GameObject Die1, Die2;
        public GameObject OpponentDie1, OpponentDie2;

        public GameObject BlackCheckerPrefab, WhiteCheckerPrefab;
        public GameObject Die1HelperOpponent, Die2HelperOpponent;
        public GameObject HitLaneHelper;

        //Buffer vars
        public TurnInfo MyTurnInfo;

        /// <summary>
        /// Last snapshot received, or null when the message data was empty. ShowMovesCoroutine
        /// replaces null with an empty TurnInfo.
        /// </summary>
        private TurnInfo _receivedTurnInfo;

        /// <summary>
        /// True when the received turn flag says it is the user's turn, which means the moves being
        /// replayed were the opponent's. It also selects the perspective passed to
        /// ConvertBoardValue.
        /// </summary>
        private bool _turnMine;
        /// <summary>
        /// Set in Start. Until then InitGame and FinishGame only store data, and Start does the
        /// board build and the replay.
        /// </summary>
        private bool _gameOpened = false;
        /// <summary>
        /// The finished flag and result are kept for Start when FinishGame arrives before the scene
        /// is open.
        /// </summary>
        private bool _gameFinished = false;
        private UnityJavaBridge.GameState _gameFinishedState;

        private UIController _uiController;

        /// <summary>
        /// Set by Restart. The next send from the WaitForOpponent state goes through PlayAgain
        /// instead of PlayerMove, and then the flag is cleared.
        /// </summary>
        private bool _shouldPlayAgain;

        public static GameEngine Instance
        {
            get { return _instance; }
        }

        public override void Awake()
        {
            // base.Awake runs first. Then the first instance claims the static slot, and a second
            // GameEngine destroys its whole GameObject, not only this component.
            base.Awake();
            if (_instance == null)
            {
                _instance = this;
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
            }
        }


        // Use this for initialization
        void Start()
        {
            // Requires a GameObject named Canvas that carries a UIController; every UI call in
            // this class goes through it.
            _uiController = GameObject.Find("Canvas").GetComponent<UIController>();

            _replayInProgress = false;
            _gameOpened = true;

            MyTurnInfo = new TurnInfo();
            AvailableMoves = new List<int>();

            // With no snapshot this lays out the opening position and enters MyTurn. With a
            // snapshot it only places checkers, and the replay below sets the state.
            InitializeBoard(_receivedTurnInfo);

            // A finished game replays even without a snapshot, so the win or lose screen still
            // appears. Draw is passed as the result for a game still in progress, and
            // ShowMovesCoroutine then hands over the turn instead of ending the game.
            if (_receivedTurnInfo != null || _gameFinished)
            {
                // OpponentReplay is chosen when _turnMine is true, because the stored moves then
                // belong to the opponent.
                ChangeGameState(_turnMine ? GameState.OpponentReplay : GameState.MyReplay);
                if (!_gameFinished)
                {
                    StartCoroutine(ShowMovesCoroutine(UnityJavaBridge.GameState.Draw));
                }
                else
                {
                    StartCoroutine(ShowMovesCoroutine(_gameFinishedState));
                }
            }
        }

        /// <summary>
        /// Message hooks required by the base class; both ignore the text they receive.
        /// </summary>
        public override void OpponentMessage(string message)
        {
        }

        public override void PlayerMessage(string message)
        {
        }

        public void Restart()
        {
            // Returns the board to the opening layout with the user as White and on turn. Checkers
            // are found by tag, so only objects tagged Black Checker or White Checker are removed.
            _turnMine = true;
            _shouldPlayAgain = true;
            UserColor = GameColor.White;
            _gameFinished = false;
            _gameFinishedState = UnityJavaBridge.GameState.Draw;
            var blackCheckers = GameObject.FindGameObjectsWithTag("Black Checker");
            var whiteCheckers = GameObject.FindGameObjectsWithTag("White Checker");
            foreach (var blackChecker in blackCheckers)
            {
                // Detaching first matters because Destroy takes effect only at the end of the
                // frame. Without it, the lanes would still count the old checkers when
                // InitializeBoard and AdjustChildren run below.
                blackChecker.transform.SetParent(null, false);
                Destroy(blackChecker);
            }
            foreach (var whiteChecker in whiteCheckers)
            {
                whiteChecker.transform.SetParent(null, false);
                Destroy(whiteChecker);
            }
            // Sprite 0 is the face that SetDieSprite shows for a value of 1.
            OpponentDie1.GetComponent<DieRoller>().SpriteRenderer.sprite = OpponentDie1.GetComponent<DieRoller>().DiceSprites[0];
            OpponentDie2.GetComponent<DieRoller>().SpriteRenderer.sprite = OpponentDie2.GetComponent<DieRoller>().DiceSprites[0];
            Die1.GetComponent<DieRoller>().SpriteRenderer.sprite = Die1.GetComponent<DieRoller>().DiceSprites[0];
            Die2.GetComponent<DieRoller>().SpriteRenderer.sprite = Die2.GetComponent<DieRoller>().DiceSprites[0];
            _receivedTurnInfo = null;
            // This call ends in ChangeGameState(MyTurn). Because _shouldPlayAgain is already set,
            // the first turn after a restart is sent through PlayAgain.
            InitializeBoard(null);
            _uiController.SetActiveWinLosePanel(false);
        }

        public override void InitGame(string data, int turn, bool simulateMove, UnityJavaBridge.Message message)
        {
            // Empty data means there is no previous turn. Any other data must be JSON that
            // JsonUtility can map onto TurnInfo.
            if (data.Equals(string.Empty))
            {
                _receivedTurnInfo = null;
            }
            else
            {
                _receivedTurnInfo = JsonUtility.FromJson<TurnInfo>(data);
            }

            // The creator flag picks the color: the creator plays White, the other player Black.
            UserColor = message.creator == 1 ? GameColor.White : GameColor.Black;
            _turnMine = (turn == UnityJavaBridge.TAG_TURN_MY_TURN);

            // A finished-game command skips the turn handling below. The result string maps "win"
            // and "lose", and anything else counts as a draw.
            if (message.command == UnityJavaBridge.TAG_COMMAND_GAME_FINISHED)
            {
                FinishGame(message.game_state == "win" ? UnityJavaBridge.GameState.Win : (message.game_state == "lose" ? UnityJavaBridge.GameState.Lose : UnityJavaBridge.GameState.Draw), data, message);
                return;
            }

            // Before Start has run, the data is only stored here; Start picks it up. With no prior
            // turn, the running board goes back to the opening layout, as Start lays it out.
            if (_gameOpened && _receivedTurnInfo == null)
            {
                // Restart forces White, so the color read from the message is saved and put back.
                // Restart also sets _turnMine to true. Clearing _shouldPlayAgain makes the next
                // send a plain PlayerMove.
                var userColor = UserColor;
                Restart();
                UserColor = userColor;
                _shouldPlayAgain = false;
            }
            else if (_gameOpened)
            {
                // A running board is not rebuilt here. The received moves are animated onto the
                // current board once any replay in progress ends.
                StartCoroutine(WaitForReplay(UnityJavaBridge.GameState.Draw));
            }
        }

        public override void FinishGame(UnityJavaBridge.GameState state, string data, UnityJavaBridge.Message message)
        {
            // Stores the final snapshot and result. If the scene is open, the last moves are
            // replayed now; otherwise Start replays them because _gameFinished is set.
            if (data.Equals(string.Empty))
            {
                _receivedTurnInfo = null;
            }
            else
            {
                _receivedTurnInfo = JsonUtility.FromJson<TurnInfo>(data);
            }
            _gameFinished = true;
            _gameFinishedState = state;
            if (_gameOpened)
            {
                StartCoroutine(WaitForReplay(state));
            }
        }

        private IEnumerator WaitForReplay(UnityJavaBridge.GameState state)
        {
            // Polls once per frame so that two replays never move checkers at the same time.
            // Afterwards it always enters OpponentReplay, whatever _turnMine says.
            while (_replayInProgress)
            {
                yield return null;
            }
            ChangeGameState(GameState.OpponentReplay);
            StartCoroutine(ShowMovesCoroutine(state));
        }

        private bool _replayInProgress;
        private IEnumerator ShowMovesCoroutine(UnityJavaBridge.GameState endState)
        {
            // Animates the moves of _receivedTurnInfo in list order, reparenting one checker per
            // move and waiting 0.75 s after each. It then leaves the replay state for the state
            // that matches endState. _replayInProgress stays true for the whole run.
            _replayInProgress = true;
            // A finished game may come with no last turn: nothing is replayed, the result is
            // still shown.
            if (_receivedTurnInfo == null)
            {
                _receivedTurnInfo = new TurnInfo();
            }
            // The dice belong to whoever made the moves: the opponent when _turnMine is true, the
            // user otherwise. SetDieSprite ignores values outside 1 to 6, such as 0, and leaves
            // the face unchanged.
            if (_turnMine)
            {
                SetDieSprite(OpponentDie1, _receivedTurnInfo.Dice[0]);
                SetDieSprite(OpponentDie2, _receivedTurnInfo.Dice[1]);
            }
            else
            {
                SetDieSprite(Die1, _receivedTurnInfo.Dice[0]);
                SetDieSprite(Die2, _receivedTurnInfo.Dice[1]);
            }

            // Each entry moves at most one checker, and an entry whose lanes fail the checks moves
            // nothing and adds no pause.
            foreach (var moveInfo in _receivedTurnInfo.Moves)
            {
                switch (moveInfo.MoveType)
                {
                    case TurnInfo.MoveType.Move:
                        {
                            // Board values become local lane indices from the perspective given by
                            // _turnMine. A move pointing outside the lanes, or starting from an
                            // empty lane, is skipped rather than animated.
                            var fromIndexMove = BackgammonUtil.ConvertBoardValue(moveInfo.From, _turnMine);
                            var toIndexMove = BackgammonUtil.ConvertBoardValue(moveInfo.To, _turnMine);
                            if (!IsLaneIndex(fromIndexMove) || !IsLaneIndex(toIndexMove))
                            {
                                break;
                            }
                            var fromLaneMove = Lanes.transform.GetChild(fromIndexMove);
                            var toLaneMove = Lanes.transform.GetChild(toIndexMove);
                            if (fromLaneMove.childCount == 0)
                            {
                                break;
                            }
                            // The top checker is the last child, and SetParent appends it as the
                            // last child of the target lane.
                            var checkerMove = fromLaneMove.GetChild(fromLaneMove.childCount - 1);
                            checkerMove.SetParent(toLaneMove);
                            fromLaneMove.GetComponent<LaneController>().AdjustChildren(0.75f);
                            toLaneMove.GetComponent<LaneController>().AdjustChildren(0.75f);
                            yield return new WaitForSeconds(0.75f);
                            break;
                        }
                    case TurnInfo.MoveType.Collect:
                        {
                            var fromIndexCollect = BackgammonUtil.ConvertBoardValue(moveInfo.From, _turnMine);
                            if (!IsLaneIndex(fromIndexCollect))
                            {
                                break;
                            }
                            var fromLaneCollect = Lanes.transform.GetChild(fromIndexCollect);
                            // A borne-off checker goes to the collect lane of the side that moved,
                            // which is the opponent's when _turnMine is true.
                            var toLaneCollect = _turnMine ? CollectLaneOpponent.transform : CollectLaneUser.transform;
                            if (fromLaneCollect.childCount == 0)
                            {
                                break;
                            }
                            var checkerCollect = fromLaneCollect.GetChild(fromLaneCollect.childCount - 1);
                            checkerCollect.SetParent(toLaneCollect);
                            fromLaneCollect.GetComponent<LaneController>().AdjustChildren(0.75f);
                            toLaneCollect.GetComponent<CollectLaneController>().AdjustChildren(0.75f);
                            yield return new WaitForSeconds(0.75f);
                            break;
                        }
                    case TurnInfo.MoveType.Enter:
                        {
                            // Entering takes the top checker from the mover's own hit lane, which
                            // is the opponent's when _turnMine is true.
                            var fromLaneEnter = _turnMine ? HitLaneOpponent.transform : HitLaneUser.transform;
                            var toIndexEnter = BackgammonUtil.ConvertBoardValue(moveInfo.To, _turnMine);
                            if (!IsLaneIndex(toIndexEnter) || fromLaneEnter.childCount == 0)
                            {
                                break;
                            }
                            var toLaneEnter = Lanes.transform.GetChild(toIndexEnter);
                            var checkerEnter = fromLaneEnter.GetChild(fromLaneEnter.childCount - 1);
                            checkerEnter.SetParent(toLaneEnter);
                            fromLaneEnter.GetComponent<HitLaneController>().AdjustChildren(0.75f);
                            toLaneEnter.GetComponent<LaneController>().AdjustChildren(0.75f);
                            yield return new WaitForSeconds(0.75f);
                            break;
                        }
                    case TurnInfo.MoveType.Hit:
                        {
                            var fromIndexHit = BackgammonUtil.ConvertBoardValue(moveInfo.From, _turnMine);
                            if (!IsLaneIndex(fromIndexHit))
                            {
                                break;
                            }
                            var fromLaneHit = Lanes.transform.GetChild(fromIndexHit);
                            // The hit checker belongs to the side that did not move, so with
                            // _turnMine true it goes to the user's hit lane.
                            var toLaneHit = _turnMine ? HitLaneUser.transform : HitLaneOpponent.transform;
                            if (fromLaneHit.childCount == 0)
                            {
                                break;
                            }
                            // Child 0 is taken, not the top checker. If the hitting Move entry
                            // comes first in the list, the hitter sits last on this lane, so the
                            // bottom child is the checker that was already there.
                            var checkerHit = fromLaneHit.GetChild(0);
                            checkerHit.SetParent(toLaneHit);
                            fromLaneHit.GetComponent<LaneController>().AdjustChildren(0.75f);
                            toLaneHit.GetComponent<HitLaneController>().AdjustChildren(0.5f);
                            yield return new WaitForSeconds(0.75f);
                            break;
                        }
                }
            }
            // A Draw end state means the game goes on. After MyReplay the user waits; after any
            // other replay the user is on turn. Entering WaitForOpponent from a replay does not
            // resend anything, because ChangeGameState only sends when coming from Play,
            // DiceRolling or MyTurn.
            yield return new WaitForSeconds(0.25f);
            if (endState == UnityJavaBridge.GameState.Draw)
            {
                if (_gameState.Equals(GameState.MyReplay))
                {
                    ChangeGameState(GameState.WaitForOpponent);
                }
                else
                {
                    ChangeGameState(GameState.MyTurn);
                }
            }
            else if (endState == UnityJavaBridge.GameState.Win)
            {
                ChangeGameState(GameState.WinGame);
            }
            else
            {
                ChangeGameState(GameState.LostGame);
            }
            // Cleared last, so a waiting WaitForReplay loop resumes only after the final state
            // change.
            _replayInProgress = false;
        }

        private bool IsLaneIndex(int index)
        {
            // Guards every GetChild on Lanes against indices from received data that fall outside
            // the board.
            return index >= 0 && index < Lanes.transform.childCount;
        }

        private static void SetDieSprite(GameObject die, int value)
        {
            // Maps a die value to DiceSprites[value - 1], so a 6 shows sprite 5.
            if (value < 1 || value > 6)
            {
                return;
            }
            var roller = die.GetComponent<DieRoller>();
            roller.SpriteRenderer.sprite = roller.DiceSprites[value - 1];
        }

        private void InitializeBoard(TurnInfo receivedData)
        {
            // Checkers are only added here, never removed, so the lanes and off-board lanes are
            // expected to start empty. Restart destroys the old checkers before its call.
            if (receivedData == null)
            {
                // Opening layout with 15 checkers per color. White has 2 on lane 0, 5 on 11, 3 on
                // 16 and 5 on 18; Black has 2 on 23, 5 on 12, 3 on 7 and 5 on 5. The layout does
                // not depend on UserColor.
                for (int i = 0; i < 2; i++)
                {
                    Instantiate(WhiteCheckerPrefab, Lanes.transform.GetChild(0));
                    Instantiate(BlackCheckerPrefab, Lanes.transform.GetChild(23));
                }

                for (int i = 0; i < 3; i++)
                {
                    Instantiate(BlackCheckerPrefab, Lanes.transform.GetChild(7));
                    Instantiate(WhiteCheckerPrefab, Lanes.transform.GetChild(16));
                }

                for (int i = 0; i < 5; i++)
                {
                    Instantiate(BlackCheckerPrefab, Lanes.transform.GetChild(5));
                    Instantiate(WhiteCheckerPrefab, Lanes.transform.GetChild(11));
                    Instantiate(BlackCheckerPrefab, Lanes.transform.GetChild(12));
                    Instantiate(WhiteCheckerPrefab, Lanes.transform.GetChild(18));
                }

                // Each lane arranges its new children, passing 0.01 where the replay passes 0.75.
                for (int i = 0; i < Lanes.transform.childCount; i++)
                {
                    Lanes.transform.GetChild(i).GetComponent<LaneController>().AdjustChildren(0.01f);
                }

                CollectLaneOpponent.GetComponent<CollectLaneController>().LaneColor = GameColor.Black;
                CollectLaneUser.GetComponent<CollectLaneController>().LaneColor = GameColor.White;

                _uiController.UpdateUserHitCountText(0);
                _uiController.UpdateOpponentHitCountText(0);

                // Only this branch sets a state. With a snapshot, the replay started by the caller
                // sets it.
                ChangeGameState(GameState.MyTurn);
            }
            else
            {
                // Snapshot counts are stored by color while the off-board lanes are stored by
                // side, so the user's lanes receive the user's color. Every count is capped at 15
                // checkers. For example, a Black user with HitLaneBlackCount 2 gets two black
                // checkers on HitLaneUser.
                if (UserColor == GameColor.Black)
                {
                    for (int i = 0; i < receivedData.HitLaneBlackCount && i < 15; i++)
                    {
                        Instantiate(BlackCheckerPrefab, HitLaneUser.transform);
                    }
                    HitLaneUser.GetComponent<HitLaneController>().AdjustChildren(0.01f);
                    for (int i = 0; i < receivedData.HitLaneWhiteCount && i < 15; i++)
                    {
                        Instantiate(WhiteCheckerPrefab, HitLaneOpponent.transform);
                    }
                    HitLaneOpponent.GetComponent<HitLaneController>().AdjustChildren(0.01f);
                    // Each collect lane's LaneColor is set to the color of the checkers it is
                    // about to hold.
                    CollectLaneUser.GetComponent<CollectLaneController>().LaneColor = GameColor.Black;
                    for (int i = 0; i < receivedData.CollectLaneBlackCount && i < 15; i++)
                    {
                        Instantiate(BlackCheckerPrefab, CollectLaneUser.transform);
                    }
                    CollectLaneUser.GetComponent<CollectLaneController>().AdjustChildren(0.01f);
                    CollectLaneOpponent.GetComponent<CollectLaneController>().LaneColor = GameColor.White;
                    for (int i = 0; i < receivedData.CollectLaneWhiteCount && i < 15; i++)
                    {
                        Instantiate(WhiteCheckerPrefab, CollectLaneOpponent.transform);
                    }
                    CollectLaneOpponent.GetComponent<CollectLaneController>().AdjustChildren(0.01f);
                }
                else
                {
                    for (int i = 0; i < receivedData.HitLaneWhiteCount && i < 15; i++)
                    {
                        Instantiate(WhiteCheckerPrefab, HitLaneUser.transform);
                    }
                    HitLaneUser.GetComponent<HitLaneController>().AdjustChildren(0.01f);
                    for (int i = 0; i < receivedData.HitLaneBlackCount && i < 15; i++)
                    {
                        Instantiate(BlackCheckerPrefab, HitLaneOpponent.transform);
                    }
                    HitLaneOpponent.GetComponent<HitLaneController>().AdjustChildren(0.01f);
                    CollectLaneUser.GetComponent<CollectLaneController>().LaneColor = GameColor.White;
                    for (int i = 0; i < receivedData.CollectLaneWhiteCount && i < 15; i++)
                    {
                        Instantiate(WhiteCheckerPrefab, CollectLaneUser.transform);
                    }
                    CollectLaneUser.GetComponent<CollectLaneController>().AdjustChildren(0.01f);
                    CollectLaneOpponent.GetComponent<CollectLaneController>().LaneColor = GameColor.Black;
                    for (int i = 0; i < receivedData.CollectLaneBlackCount && i < 15; i++)
                    {
                        Instantiate(BlackCheckerPrefab, CollectLaneOpponent.transform);
                    }
                    CollectLaneOpponent.GetComponent<CollectLaneController>().AdjustChildren(0.01f);
                }

                // Lane numbers in the snapshot go through ConvertBoardValue with _turnMine.
                // Entries that land outside the board are dropped, and each lane is capped at 15
                // checkers of its recorded color.
                foreach (var lane in receivedData.Lanes)
                {
                    var laneIndex = BackgammonUtil.ConvertBoardValue(lane.LaneNo, _turnMine);
                    if (!IsLaneIndex(laneIndex))
                    {
                        continue;
                    }
                    for (int i = 0; i < lane.CheckerCount && i < 15; i++)
                    {
                        Instantiate(lane.LaneColor == GameColor.White ? WhiteCheckerPrefab : BlackCheckerPrefab,
                            Lanes.transform.GetChild(laneIndex));
                    }
                    Lanes.transform.GetChild(laneIndex).GetComponent<LaneController>().AdjustChildren(0.01f);
                }
            }
        }

        private bool IsDoorsClosed()
        {
            // True only when the user has a checker on the hit lane and each entry lane 0 to 5 is
            // held by the other color with at least two checkers. A user-colored lane, a Gray
            // lane, or any lane with fewer than two checkers counts as open. For example, one
            // opposing checker on lane 3 makes the result false.
            if (HitLaneUser.transform.childCount > 0)
            {
                for (var i = 0; i < 6; i++)
                {
                    if (Lanes.transform.GetChild(i).GetComponent<LaneController>().LaneColor == UserColor ||
                        Lanes.transform.GetChild(i).GetComponent<LaneController>().LaneColor == GameColor.Gray ||
                        Lanes.transform.GetChild(i).childCount < 2)
                    {
                        return false;
                    }
                }

                return true;
            }
            return false;
        }

        public void ChangeGameState(GameState gameState)
        {
            // Every call first hides the roll controls and the win and lose screens and shows the
            // opponent dice helpers, so each case only turns on what it needs.
            RollButtonBackground.SetActive(false);
            RollButtonDice.SetActive(false);
            RollText.SetActive(false);
            RollButtonUserDice.SetActive(false);
            _uiController.SetActiveWinLosePanel(false);
            _uiController.SetActiveLoseScreen(false);
            _uiController.SetActiveWinScreen(false);
            Die1HelperOpponent.SetActive(true);
            Die2HelperOpponent.SetActive(true);
            switch (gameState)
            {
                case GameState.Play:
                    break;
                case GameState.MyTurn:
                    // A fresh MyTurnInfo is started, and SaveBoard records the board as it stands
                    // when the turn begins, before any move is made.
                    MyTurnInfo = new TurnInfo();
                    SaveBoard();
                    // With every entry point blocked the turn is skipped. Dice 1-1 are recorded
                    // and the turn is sent at once. _gameState is set first so the WaitForOpponent
                    // case sees MyTurn and actually sends; a replay left here is reported first.
                    if (IsDoorsClosed())
                    {
                        if (_gameState == GameState.MyReplay || _gameState == GameState.OpponentReplay)
                        {
                            ReplayFinished();
                        }
                        _gameState = gameState;
                        MyTurnInfo.Dice[0] = 1;
                        MyTurnInfo.Dice[1] = 1;
                        ChangeGameState(GameState.WaitForOpponent);
                        // Returning here also skips the trailing code. That code would otherwise
                        // overwrite the WaitForOpponent state, set by the nested call, with
                        // MyTurn.
                        return;
                    }
                    RollButtonBackground.SetActive(true);
                    RollButtonDice.SetActive(true);
                    RollText.SetActive(true);
                    // Used-dice markers from the previous turn are hidden before the new roll.
                    ClearDiceHelpers();
                    _uiController.UpdateGameStateText(string.Empty);
                    break;
                case GameState.DiceRolling:
                    // LockUser comes from the base class; while the dice roll, the user dice are
                    // shown on the roll button.
                    LockUser();
                    RollButtonBackground.SetActive(true);
                    RollButtonUserDice.SetActive(true);
                    break;
                case GameState.WaitForOpponent:
                    // The turn is sent only when arriving from the user's own play. Arriving from
                    // a replay, or repeating WaitForOpponent, only updates the text, so a turn is
                    // not sent twice.
                    if (_gameState == GameState.Play ||
                        _gameState == GameState.DiceRolling ||
                        _gameState == GameState.MyTurn)
                    {
                        if (_shouldPlayAgain)
                        {
                            // The first turn after Restart goes through PlayAgain. The flag is
                            // then cleared, so later turns use PlayerMove.
                            this.PlayAgain(JsonUtility.ToJson(MyTurnInfo));
                            _shouldPlayAgain = false;
                        }
                        else
                        {
                            PlayerMove(JsonUtility.ToJson(MyTurnInfo));
                        }
                    }
                    _uiController.UpdateGameStateText("Wait for opponent");
                    break;
                case GameState.WinGame:
                    _uiController.SetActiveWinLosePanel(true);
                    _uiController.SetActiveWinScreen(true);
                    break;
                case GameState.LostGame:
                    _uiController.SetActiveWinLosePanel(true);
                    _uiController.SetActiveLoseScreen(true);
                    break;
                case GameState.MyReplay:
                    _uiController.UpdateGameStateText("Replaying...");
                    break;
                case GameState.OpponentReplay:
                    _uiController.UpdateGameStateText("Replaying...");
                    // The opponent dice helpers are hidden only during the opponent's replay;
                    // every other state keeps them shown from the reset at the top.
                    Die1HelperOpponent.SetActive(false);
                    Die2HelperOpponent.SetActive(false);
                    break;
            }
            // Leaving either replay state reports ReplayFinished once, whatever the new state is.
            if (_gameState == GameState.MyReplay || _gameState == GameState.OpponentReplay)
            {
                ReplayFinished();
            }
            _gameState = gameState;
        }

        private void SaveBoard()
        {
            // Writes counts by color, mapping the user's and the opponent's off-board lanes
            // through UserColor, the reverse of the mapping in InitializeBoard.
            if (UserColor == GameColor.Black)
            {
                MyTurnInfo.HitLaneBlackCount = HitLaneUser.transform.childCount;
                MyTurnInfo.HitLaneWhiteCount = HitLaneOpponent.transform.childCount;
                MyTurnInfo.CollectLaneBlackCount = CollectLaneUser.transform.childCount;
                MyTurnInfo.CollectLaneWhiteCount = CollectLaneOpponent.transform.childCount;
            }
            else
            {
                MyTurnInfo.HitLaneBlackCount = HitLaneOpponent.transform.childCount;
                MyTurnInfo.HitLaneWhiteCount = HitLaneUser.transform.childCount;
                MyTurnInfo.CollectLaneBlackCount = CollectLaneOpponent.transform.childCount;
                MyTurnInfo.CollectLaneWhiteCount = CollectLaneUser.transform.childCount;
            }

            // Lane entries are appended only for nonempty lanes and carry the LaneController's
            // LaneNo and LaneColor, not the child index. Because Lanes is appended to, this relies
            // on MyTurnInfo being fresh, as the MyTurn case makes it.
            foreach (Transform lane in Lanes.transform)
            {
                if (lane.childCount > 0)
                {
                    var laneObject = new TurnInfo.LaneInfo();
                    laneObject.LaneNo = lane.gameObject.GetComponent<LaneController>().LaneNo;
                    laneObject.CheckerCount = lane.childCount;
                    laneObject.LaneColor = lane.gameObject.GetComponent<LaneController>().LaneColor;
                    MyTurnInfo.Lanes.Add(laneObject);
                }
            }
        }

        public GameState GetGameState()
        {
            return _gameState;
        }

        public void ClearPossibleSprites()
        {
            // Only lanes in the Possible state go back to Neutral, so Done marks survive. The
            // user's collect lane is reset to Neutral whatever its state.
            foreach (Transform lane in Lanes.transform)
            {
                if (lane.gameObject.GetComponent<LaneController>().GetSpriteState().Equals(LaneController.SpriteState.Possible))
                {
                    lane.gameObject.GetComponent<LaneController>().SetLaneSprite(LaneController.SpriteState.Neutral);
                }
            }

            CollectLaneUser.GetComponent<CollectLaneController>().SetSpriteState(LaneController.SpriteState.Neutral);
        }

        public void ClearDoneSprites(bool keepOld)
        {
            // With keepOld, Done marks turn back into Possible and stay selectable; otherwise they
            // become Neutral. The collect lane follows the same rule.
            foreach (Transform lane in Lanes.transform)
            {
                if (lane.gameObject.GetComponent<LaneController>().GetSpriteState().Equals(LaneController.SpriteState.Done))
                {
                    if (keepOld)
                    {
                        lane.gameObject.GetComponent<LaneController>().SetLaneSprite(LaneController.SpriteState.Possible);
                    }
                    else
                    {
                        lane.gameObject.GetComponent<LaneController>().SetLaneSprite(LaneController.SpriteState.Neutral);
                    }
                }
            }

            if (CollectLaneUser.GetComponent<CollectLaneController>().GetSpriteState() == LaneController.SpriteState.Done)
            {
                if (keepOld)
                {
                    CollectLaneUser.GetComponent<CollectLaneController>().SetSpriteState(LaneController.SpriteState.Possible);
                }
                else
                {
                    CollectLaneUser.GetComponent<CollectLaneController>().SetSpriteState(LaneController.SpriteState.Neutral);
                }
            }
        }

        public void ClearAllHelpers()
        {
            // Possible marks are cleared before Done marks are set to Neutral, so every lane and
            // the collect lane end Neutral.
            ClearPossibleSprites();
            ClearDoneSprites(false);
        }

        public void ShowPossibleHelpers(int checkerLaneNo)
        {
            // checkerLaneNo is the lane index of the selected checker, or -1 for a checker on the
            // user's hit lane. Targets are first collected into PossibleLanes and then filtered
            // and marked Possible. Bearing off marks the collect lane instead.
            PossibleLanes.Clear();

            // While the user has a hit checker, picking any other checker only flashes the hit
            // lane helper.
            if (HitLaneUser.transform.childCount > 0 && checkerLaneNo != -1)
            {
                StartCoroutine(HitLaneUserBlink());
                return;
            }

            if (AvailableMoves.Count == 0)
            {
                return;
            }

            // Bearing off is allowed only when the borne-off checkers plus the user's checkers on
            // lanes 18 to 23 make 15.
            var checkerCount = CollectLaneUser.transform.childCount;

            for (var i = 18; i < 24; i++)
            {
                if (Lanes.transform.GetChild(i).GetComponent<LaneController>().LaneColor == UserColor)
                {
                    checkerCount += Lanes.transform.GetChild(i).childCount;
                }
            }

            if (checkerCount == 15)
            {
                // With doubles, only AvailableMoves[0], one die's step, is tried. Landing exactly
                // on 24 bears off, and an overshoot is allowed only when no user checker sits on a
                // lane from 18 up to the selected one. For example, a checker on 21 with double 4s
                // gives 25, which is allowed only if lanes 18 to 20 hold none of the user's
                // checkers.
                if (_isDouble)
                {
                    var target = AvailableMoves[0] + checkerLaneNo;
                    if (target < 24)
                    {
                        PossibleLanes.Add(target);
                    }
                    else if (target == 24)
                    {
                        CollectLaneUser.GetComponent<CollectLaneController>().SetSpriteState(LaneController.SpriteState.Possible);
                    }
                    else
                    {
                        for (var i = 18; i < checkerLaneNo; i++)
                        {
                            if (Lanes.transform.GetChild(i).GetComponent<LaneController>().LaneColor == UserColor &&
                                Lanes.transform.GetChild(i).transform.childCount > 0)
                            {
                                return;
                            }
                        }
                        CollectLaneUser.GetComponent<CollectLaneController>().SetSpriteState(LaneController.SpriteState.Possible);
                    }
                }
                else
                {
                    // For a normal roll only the first two entries, the single dice, are tried, so
                    // the sum at index 2 is not used for bearing off. The Count check covers the
                    // case of one die left. An overshoot with a checker behind it leaves the
                    // collect lane unmarked and moves on to the next die.
                    for (var i = 0; i < 2; i++)
                    {
                        if (AvailableMoves.Count == 1 && i == 1)
                        {
                            break;
                        }
                        var target = AvailableMoves[i] + checkerLaneNo;
                        if (target > 24)
                        {
                            var checkerBehind = false;
                            for (var j = 18; j < checkerLaneNo; j++)
                            {
                                if (Lanes.transform.GetChild(j).GetComponent<LaneController>().LaneColor == UserColor &&
                                    Lanes.transform.GetChild(j).transform.childCount > 0)
                                {
                                    checkerBehind = true;
                                }
                            }
                            if (!checkerBehind)
                            {
                                CollectLaneUser.GetComponent<CollectLaneController>().SetSpriteState(LaneController.SpriteState.Possible);
                            }
                        }
                        else if (target < 24)
                        {
                            PossibleLanes.Add(target);
                        }
                        else
                        {
                            CollectLaneUser.GetComponent<CollectLaneController>().SetSpriteState(LaneController.SpriteState.Possible);
                        }
                    }
                }
            }
            else if (checkerLaneNo == -1)
            {
                // When entering from the hit lane, a die of n lands on lane n - 1, so a 1 enters
                // on lane 0 and a 6 on lane 5. Doubles offer only one die's step; a normal roll
                // offers each single die but not the sum.
                if (_isDouble)
                {
                    if (AvailableMoves.Count > 0)
                    {
                        PossibleLanes.Add(AvailableMoves[0] + checkerLaneNo);
                    }
                }
                else
                {
                    var j = 0;
                    foreach (var availableMove in AvailableMoves)
                    {
                        if (j < 2)
                        {
                            PossibleLanes.Add(availableMove + checkerLaneNo);
                            j++;
                        }
                    }
                }
            }
            else
            {
                // From the board, every entry below 24 is offered, sums and multiples included.
                // For example, a checker on 10 with [3, 5, 8] gives lanes 13, 15 and 18.
                foreach (var availableMove in AvailableMoves)
                {
                    if (availableMove + checkerLaneNo < 24)
                    {
                        PossibleLanes.Add(availableMove + checkerLaneNo);
                    }
                }
            }

            // Intermediate steps are not checked lane by lane. Instead, blockedOnce lets one
            // blocked target be passed once before stopping. blotFound records a blot target so the
            // third entry, the combined move, is not shown after it. With doubles, any blot or
            // block stops the list because the multiples build on each other.
            var blockedOnce = false;
            var blotFound = false;
            // Using the lanes above: if lane 13 holds one opposing checker, it is marked and
            // blotFound is set. Lane 15 is still checked, and the loop stops before lane 18. If 13
            // and 15 both hold two or more opposing checkers, neither is marked and 18 is never
            // reached.
            foreach (var possibleLane in PossibleLanes)
            {
                if (blotFound && PossibleLanes.IndexOf(possibleLane) == 2)
                {
                    break;
                }
                // A lane of the user's color or a Gray lane is open. One opposing checker is a
                // blot that can be hit, and anything else is blocked.
                if (Lanes.transform.GetChild(possibleLane).GetComponent<LaneController>().LaneColor.Equals(UserColor) ||
                    Lanes.transform.GetChild(possibleLane).GetComponent<LaneController>().LaneColor.Equals(GameColor.Gray))
                {
                    Lanes.transform.GetChild(possibleLane).GetComponent<LaneController>().SetLaneSprite(LaneController.SpriteState.Possible);
                }
                else if (Lanes.transform.GetChild(possibleLane).childCount == 1)
                {
                    blotFound = true;
                    Lanes.transform.GetChild(possibleLane).GetComponent<LaneController>().SetLaneSprite(LaneController.SpriteState.Possible);
                    if (_isDouble)
                    {
                        break;
                    }
                }
                else
                {
                    if (_isDouble)
                    {
                        break;
                    }
                    if (!blockedOnce)
                    {
                        blockedOnce = true;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        private IEnumerator HitLaneUserBlink()
        {
            // Shows the hit lane helper twice, 0.5 s on and 0.5 s off, for 1.5 s in all, and ends
            // with it hidden.
            HitLaneHelper.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            HitLaneHelper.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            HitLaneHelper.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            HitLaneHelper.SetActive(false);
        }

        public void AddMove(int move, int dieNo)
        {
            // Called once per die with its value and its number. The first call expects an empty
            // list and just adds the value. The second call completes the list, sorts it and lets
            // CheckTurnEnded decide whether any move is playable. For example, 3 then 5 gives [3,
            // 5, 8], and 3 then 3 gives [3, 6, 9, 12] with _isDouble set.
            if (dieNo == 1)
            {
                _die1Value = move;
                MyTurnInfo.Dice[0] = _die1Value;
            }
            else
            {
                _die2Value = move;
                MyTurnInfo.Dice[1] = _die2Value;
            }

            if (AvailableMoves.Count == 1)
            {
                if (move == AvailableMoves[0])
                {
                    AvailableMoves.Add(move * 2);
                    AvailableMoves.Add(move * 3);
                    AvailableMoves.Add(move * 4);
                    _isDouble = true;
                }
                else
                {
                    AvailableMoves.Add(move);
                    AvailableMoves.Add(move + AvailableMoves[0]);
                    _isDouble = false;
                }
                AvailableMoves.Sort();
                CheckTurnEnded();
            }
            else
            {
                AvailableMoves.Add(move);
            }
        }

        private void ShowDiceHelpers(int removedMove)
        {
            // Reads how many entries remain after a removal. For doubles, 3 left shows half of die
            // 1 used, 2 shows all of die 1, 1 adds half of die 2, and 0 shows both dice. Counts
            // not listed leave the markers unchanged.
            if (_isDouble)
            {
                switch (AvailableMoves.Count)
                {
                    case 0:
                        Die1Helper.gameObject.SetActive(true);
                        Die1HelperHalf.gameObject.SetActive(false);
                        Die2Helper.gameObject.SetActive(true);
                        Die2HelperHalf.gameObject.SetActive(false);
                        break;
                    case 1:
                        Die1Helper.gameObject.SetActive(true);
                        Die1HelperHalf.gameObject.SetActive(false);
                        Die2Helper.gameObject.SetActive(false);
                        Die2HelperHalf.gameObject.SetActive(true);
                        break;
                    case 2:
                        Die1Helper.gameObject.SetActive(true);
                        Die1HelperHalf.gameObject.SetActive(false);
                        Die2Helper.gameObject.SetActive(false);
                        Die2HelperHalf.gameObject.SetActive(false);
                        break;
                    case 3:
                        Die1Helper.gameObject.SetActive(false);
                        Die1HelperHalf.gameObject.SetActive(true);
                        Die2Helper.gameObject.SetActive(false);
                        Die2HelperHalf.gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                switch (AvailableMoves.Count)
                {
                    case 0:
                        Die1Helper.gameObject.SetActive(true);
                        Die1HelperHalf.gameObject.SetActive(false);
                        Die2Helper.gameObject.SetActive(true);
                        Die2HelperHalf.gameObject.SetActive(false);
                        break;
                    case 1:
                        // With one entry left, removedMove identifies the die that was used. A
                        // distance that matches neither die marks the higher die as used.
                        if (removedMove == _die1Value)
                        {
                            Die1Helper.gameObject.SetActive(true);
                            Die1HelperHalf.gameObject.SetActive(false);
                            Die2Helper.gameObject.SetActive(false);
                            Die2HelperHalf.gameObject.SetActive(false);
                        }
                        else if (removedMove == _die2Value)
                        {
                            Die1Helper.gameObject.SetActive(false);
                            Die1HelperHalf.gameObject.SetActive(false);
                            Die2Helper.gameObject.SetActive(true);
                            Die2HelperHalf.gameObject.SetActive(false);
                        }
                        else if(_die1Value > _die2Value)
                        {
                            Die1Helper.gameObject.SetActive(true);
                            Die1HelperHalf.gameObject.SetActive(false);
                            Die2Helper.gameObject.SetActive(false);
                            Die2HelperHalf.gameObject.SetActive(false);
                        }
                        else
                        {
                            Die1Helper.gameObject.SetActive(false);
                            Die1HelperHalf.gameObject.SetActive(false); 
                            Die2Helper.gameObject.SetActive(true);
                            Die2HelperHalf.gameObject.SetActive(false);
                        }
                        break;
                }
            }
        }

        private void ClearDiceHelpers()
        {
            Die1Helper.gameObject.SetActive(false);
            Die1HelperHalf.gameObject.SetActive(false);
            Die2Helper.gameObject.SetActive(false);
            Die2HelperHalf.gameObject.SetActive(false);
        }

        public void RemoveMove(int move, bool isCollectLane)
        {
            // Spends the distance the user just played, then refreshes the dice markers and
            // rechecks the turn. isCollectLane marks a bear-off, where move can be smaller than
            // the die that pays for it.
            if (isCollectLane)
            {
                if (_isDouble)
                {
                    // Doubles drop one step, so [4, 8, 12, 16] becomes [4, 8, 12].
                    AvailableMoves = AvailableMoves.GetRange(0, AvailableMoves.Count - 1);
                }
                else
                {
                    // The sum at index 2 is removed first, so index i, which is 0 or 1, still
                    // points at the same die. The smallest die at least as large as move is spent.
                    // For example, [3, 5, 8] bearing off 4 spends the 5 and leaves [3]. If neither
                    // die reaches move, the list stays unchanged.
                    if (AvailableMoves.Count == 3)
                    {
                        for (var i = 0; i < 2; i++)
                        {
                            if (AvailableMoves[i] >= move)
                            {
                                AvailableMoves.RemoveAt(2);
                                AvailableMoves.RemoveAt(i);
                                break;
                            }
                        }
                    }
                    else
                    {
                        AvailableMoves.RemoveAt(0);
                    }
                }
            }
            else
            {
                var moveIndex = AvailableMoves.IndexOf(move);

                if (_isDouble)
                {
                    // Using the k-th multiple spends k steps. For example, [4, 8, 12, 16] with
                    // move 8 at index 1 keeps 4 - 2 = 2 entries, leaving [4, 8]. A move not in the
                    // list gives index -1 and keeps every entry.
                    AvailableMoves = AvailableMoves.GetRange(0, AvailableMoves.Count - (moveIndex + 1));
                }
                else
                {
                    // Playing the sum spends both dice, while playing one die removes the sum and
                    // that die. For example, [3, 5, 8] with move 5 leaves [3].
                    if (AvailableMoves.Count == 3)
                    {
                        if (move == AvailableMoves[2])
                        {
                            AvailableMoves.Clear();
                        }
                        else
                        {
                            AvailableMoves.RemoveAt(2);
                            AvailableMoves.RemoveAt(moveIndex);
                        }
                    }
                    else
                    {
                        AvailableMoves.RemoveAt(0);
                    }
                }
            }
            ShowDiceHelpers(move);
            CheckTurnEnded();
        }

        private void CheckTurnEnded()
        {
            // Checks run in a fixed order: the win, nothing left to play, a hit checker that must
            // enter, then any user lane with a playable move. Play keeps the turn open, while
            // WaitForOpponent sends the turn even if entries remain unused. With all 15 checkers
            // borne off, the win is reported through GameFinished before the screen changes.
            if (CollectLaneUser.transform.childCount == 15)
            {
                GameFinished(UnityJavaBridge.GameState.Win, JsonUtility.ToJson(MyTurnInfo));
                ChangeGameState(GameState.WinGame);
                return;
            }

            if (AvailableMoves.Count == 0)
            {
                ChangeGameState(GameState.WaitForOpponent);
                return;
            }

            // With a hit checker, only entering counts and the other checkers are not examined.
            if (HitLaneUser.transform.childCount > 0)
            {
                if (CheckAvailableMoveExists(-1))
                {
                    ChangeGameState(GameState.Play);
                    return;
                }
                ChangeGameState(GameState.WaitForOpponent);
                return;
            }

            // Lanes are tested by their LaneNo, and the turn stays open at the first user lane
            // with a playable move.
            foreach (Transform lane in Lanes.transform)
            {
                if (lane.childCount > 0 &&
                    lane.gameObject.GetComponent<LaneController>().LaneColor == UserColor)
                {
                    if (CheckAvailableMoveExists(lane.gameObject.GetComponent<LaneController>().LaneNo))
                    {
                        ChangeGameState(GameState.Play);
                        return;
                    }
                }
            }

            ChangeGameState(GameState.WaitForOpponent);
        }

        private bool CheckAvailableMoveExists(int checkerLaneNo)
        {
            // Applies the same target rules as ShowPossibleHelpers for one checker, but returns
            // true at the first playable target instead of marking lanes. CheckTurnEnded calls it
            // only with AvailableMoves non-empty, which matters because the double branches read
            // index 0.
            AvailableMoveChecker.Clear();
            var checkerCount = CollectLaneUser.transform.childCount;

            for (var i = 18; i < 24; i++)
            {
                if (Lanes.transform.GetChild(i).GetComponent<LaneController>().LaneColor == UserColor)
                {
                    checkerCount += Lanes.transform.GetChild(i).childCount;
                }
            }

            // In the bearing-off branch, landing exactly on 24 or an allowed overshoot returns
            // true at once. For doubles, an overshoot with a user checker behind returns false
            // without trying other targets.
            if (checkerCount == 15)
            {
                if (_isDouble)
                {
                    var target = AvailableMoves[0] + checkerLaneNo;
                    if (target < 24)
                    {
                        AvailableMoveChecker.Add(target);
                    }
                    else
                    {
                        if (target == 24)
                        {
                            return true;
                        }
                        else
                        {
                            for (var i = 18; i < checkerLaneNo; i++)
                            {
                                if (Lanes.transform.GetChild(i).GetComponent<LaneController>().LaneColor == UserColor &&
                                    Lanes.transform.GetChild(i).transform.childCount > 0)
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                    }
                }
                else
                {
                    for (var i = 0; i < 2; i++)
                    {
                        if (AvailableMoves.Count == 1 && i == 1)
                        {
                            break;
                        }
                        var target = AvailableMoves[i] + checkerLaneNo;
                        if (target > 24)
                        {
                            var checkerBehind = false;
                            for (var j = 18; j < checkerLaneNo; j++)
                            {
                                if (Lanes.transform.GetChild(j).GetComponent<LaneController>().LaneColor == UserColor &&
                                    Lanes.transform.GetChild(j).transform.childCount > 0)
                                {
                                    checkerBehind = true;
                                }
                            }
                            if (!checkerBehind)
                            {
                                return true;
                            }
                        }
                        else if (target < 24)
                        {
                            AvailableMoveChecker.Add(target);
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            else if (checkerLaneNo == -1)
            {
                // Entering uses the same single-die targets as in ShowPossibleHelpers, n - 1 for a
                // die of n.
                if (_isDouble)
                {
                    if (AvailableMoves.Count > 0)
                    {
                        AvailableMoveChecker.Add(AvailableMoves[0] + checkerLaneNo);
                    }
                }
                else
                {
                    var j = 0;
                    foreach (var availableMove in AvailableMoves)
                    {
                        if (j < 2)
                        {
                            AvailableMoveChecker.Add(availableMove + checkerLaneNo);
                            j++;
                        }
                    }
                }
            }
            else
            {
                // From the board, every entry below 24 is a candidate, sums and multiples
                // included.
                foreach (var availableMove in AvailableMoves)
                {
                    if (availableMove + checkerLaneNo < 24)
                    {
                        AvailableMoveChecker.Add(availableMove + checkerLaneNo);
                    }
                }
            }

            // Mirrors the blockedOnce rule in ShowPossibleHelpers: at most two blocked targets are
            // tried for a normal roll and one for doubles.
            var blockedOnce = false;
            foreach (var available in AvailableMoveChecker)
            {
                // An open lane or a blot makes the move playable. With doubles, the first blocked
                // multiple ends the search, because the larger multiples pass through it.
                if (Lanes.transform.GetChild(available).GetComponent<LaneController>().LaneColor.Equals(UserColor) ||
                    Lanes.transform.GetChild(available).GetComponent<LaneController>().LaneColor.Equals(GameColor.Gray))
                {
                    return true;
                }
                if (Lanes.transform.GetChild(available).childCount == 1)
                {
                    return true;
                }
                if (_isDouble)
                {
                    break;
                }
                if (!blockedOnce)
                {
                    blockedOnce = true;
                }
                else
                {
                    break;
                }
            }
            return false;
        }
    }
}
