/*
 * Runs a turn-based match between green and yellow stones, each side drawing sizes from a
 * five-entry queue. startGame either replays a received move string in the Playing state, spawning
 * one stone per record, or spawns the local player's next stone through switchTurn. Stones report
 * through OnBallStopped, which, once every stone is still, ends the turn by serializing all
 * recorders in endRecord, or ends the game when both queues are empty. Scores are the per-frame
 * count of IsPoint stones plus base scores carried in the move string, and results go out through
 * PlayerMove, PlayAgain and GameFinished.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Common.Scripts;
using UnityEngine;

namespace Assets.Curling.Scripts.Controllers {
    public class GameController : BaseGameController {
        public GameObject yellowPrefab;
        public GameObject greenPrefab;
        public Vector3 yellowStartPosition = new Vector3(0f, 5.5f, 0f);
        public Vector3 greenStartPosition = new Vector3(0f, -5.5f, 0f);

        /// <summary>
        /// Sizes in throw order for each colour; initBalls copies them into the queues, which the
        /// replay header and switchTurn consume from the front.
        /// </summary>
        public float[] yellowBallScales = { 1f, 0.6f, 1.4f, 2f, 0.8f };
        public float[] greenBallScales = { 1f, 0.6f, 1.4f, 2f, 0.8f };

        private List<float> yellowBallsQueue;
        private List<float> greenBallsQueue;
        /// <summary>
        /// Every stone spawned by newBall; BallController removes its own entry on destroy, and
        /// endRecord serializes the stones in this order.
        /// </summary>
        private List<GameObject> ballsInScreen;
        /// <summary>
        /// Move string from the platform or the test config; startGame clears it after replaying.
        /// </summary>
        private string data;
        private bool simulateMove;
        [HideInInspector]
        public bool isMyTurn;
        /// <summary>
        /// Counts stones placed this game and becomes the next stone's id.
        /// </summary>
        private int currentTurn;
        private UIController _uiControllerScript;
        private PlayState _playState;
        /// <summary>
        /// Colour of the next stone switchTurn spawns; it flips after each spawned or replayed
        /// stone.
        /// </summary>
        public PlayerTurn _playerTurn;

        private bool controllerInitialized;
        private bool _isGameOpen;
        public TestConfig testConfig;
        private GameState _gameState;
        /// <summary>
        /// Result state held back until the replayed stones stop; Restart resets it to
        /// OpponentTurn, which OnBallStopped does not treat as a result.
        /// </summary>
        private GameState _nextState;
        private int _greenPoints;
        private int _yellowPoints;
        /// <summary>
        /// Cleared by startGame and set by CollectItemAnim; while set, the New scores are added to
        /// the displayed totals.
        /// </summary>
        private bool _addBaseScores;


        public bool ShouldPlayAgain {
            get;
            set;
        }

        /// <summary>
        /// Base scores come from the move header; the New values come from a six-field header or
        /// from IncreaseBaseScore, until CollectItemAnim merges them into the base.
        /// </summary>
        public int BaseScoreGreen {
            get;
            set;
        }
        public int BaseScoreYellow {
            get;
            set;
        }
        public int NewBaseScoreGreen {
            get;
            set;
        }
        public int NewBaseScoreYellow {
            get;
            set;
        }

        /// <summary>
        /// Queues and UI are built before the init message is read. In a non-Live test config the
        /// test string replaces platform data and the player always has the turn.
        /// controllerInitialized lets later InitGame calls start the game directly.
        /// </summary>
        void Start() {
            base.Start();
            initBalls();
            _uiControllerScript = GameObject.Find("Canvas").GetComponent<UIController>();
            _uiControllerScript.updateBalls(yellowBallsQueue, greenBallsQueue);
            setPlayState(PlayState.Idle);
            if (testConfig.state != TestConfig.TestState.Live) {
                data = testConfig.getTestData();
                isMyTurn = true;
            }
            controllerInitialized = true;

            // Handle state
            var turn = _unityJavaBridgeScript.initMessage.turn;
            var command = _unityJavaBridgeScript.initMessage.command;
            // For an open game, the turn flag picks the starting state, which startGame's first
            // ChangeGameState replaces. For a finished game, the result is stored in both
            // _gameState and _nextState before FinishGame replays the final board.
            if (command.Equals(UnityJavaBridge.TAG_COMMAND_OPEN_GAME)) {
                if (turn == UnityJavaBridge.TAG_TURN_MY_TURN) {
                    _gameState = GameState.MyTurn;
                }
                else {
                    _gameState = GameState.OpponentTurn;
                }
                startGame();
            }
            else if (command.Equals(UnityJavaBridge.TAG_COMMAND_GAME_FINISHED)) {
                if (_unityJavaBridgeScript.initMessage.game_state.Equals("win")) {
                    _gameState = GameState.WinGame;
                    _nextState = _gameState;
                    FinishGame(UnityJavaBridge.GameState.Win, _unityJavaBridgeScript.initMessage.data,
                               _unityJavaBridgeScript.initMessage);
                }
                else if (_unityJavaBridgeScript.initMessage.game_state.Equals("lose")) {
                    _gameState = GameState.LostGame;
                    _nextState = _gameState;
                    FinishGame(UnityJavaBridge.GameState.Lose, _unityJavaBridgeScript.initMessage.data,
                               _unityJavaBridgeScript.initMessage);

                }
                else if (_unityJavaBridgeScript.initMessage.game_state.Equals("draw")) {
                    _gameState = GameState.DrawGame;
                    _nextState = _gameState;
                    FinishGame(UnityJavaBridge.GameState.Draw, _unityJavaBridgeScript.initMessage.data,
                               _unityJavaBridgeScript.initMessage);
                }
            }

        }


        /// <summary>
        /// With data, replays it: parses the header, trims the queues, spawns one recorded stone
        /// per record and switches to Replay. Without data and with the turn, it spawns the
        /// player's stone. In both cases the camera follows the creator value.
        /// </summary>
        public void startGame() {
            _addBaseScores = false;
            _isGameOpen = true;
            currentTurn = 0;
            if (data != null && data.Length > 0) {
                setPlayState(PlayState.Playing);
                ChangeGameState(GameState.Replay);


                // The header before the first '*' has four fields, base green, base yellow and
                // stones left per colour, or six fields that add the New scores. For example
                // 1,0,2,1,3,4 gives base green 1, base yellow 2, new yellow 1, and three green and
                // four yellow stones left. Any other count leaves the scores as they were and five
                // stones each.
                var baseData = data.Split(new[]{'*'})[0].Split(new[]{','});
                int greenBallsLeft = 5;
                int yellowBallsLeft = 5;
                if (baseData.Length == 4) {
                    // First Turn
                    BaseScoreGreen = int.Parse(baseData[0]);
                    BaseScoreYellow = int.Parse(baseData[1]);
                    greenBallsLeft = int.Parse(baseData[2]);
                    yellowBallsLeft = int.Parse(baseData[3]);
                }
                else if (baseData.Length == 6) {
                    // Next turn
                    BaseScoreGreen = int.Parse(baseData[0]);
                    NewBaseScoreGreen = int.Parse(baseData[1]);
                    BaseScoreYellow = int.Parse(baseData[2]);
                    NewBaseScoreYellow = int.Parse(baseData[3]);
                    greenBallsLeft = int.Parse(baseData[4]);
                    yellowBallsLeft = int.Parse(baseData[5]);
                }
           
                // Drops thrown sizes from the front, so with three green left the green queue
                // becomes 1.4, 2, 0.8.
                for (int i = 0; i < 5-greenBallsLeft; i++) {
                    greenBallsQueue.RemoveAt(0);
                }
                for (int i = 0; i < 5 - yellowBallsLeft; i++) {
                    yellowBallsQueue.RemoveAt(0);
                }

                // Ball records are split by '%', each in the form "id,color,scale|recording"; a
                // record with no balls ends at '*'. A header with no '*' fails here.
                string[] ballsDatas = data.Split(new[] {'*'})[1].Split(new[] {'%'}, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (string ballData in ballsDatas) {
                    var splittedData = ballData.Split(new[] {'|'});
                    int id = int.Parse(splittedData[0].Split(new[] {','})[0]);
                    BallController.BallType color = (BallController.BallType) int.Parse(splittedData[0].Split(new[] {','})[1]);
                    float scale = float.Parse(splittedData[0].Split(new[] {','})[2], System.Globalization.CultureInfo.InvariantCulture);
                    string ballRecorder = splittedData[1];
                    // _playerTurn is set to the record's colour and then flipped, so after the
                    // loop it names the colour opposite the last replayed stone, which switchTurn
                    // spawns next.
                    if (color == BallController.BallType.Green) {
                        _playerTurn = PlayerTurn.Green;
                    }
                    else {
                        _playerTurn = PlayerTurn.Yellow;
                    }
                    // A non-empty recording makes newBall create a replayed, non-main stone.
                    newBall(id, ballRecorder, color, scale);
                    _playerTurn = _playerTurn == PlayerTurn.Green ? PlayerTurn.Yellow : PlayerTurn.Green;
                    currentTurn++;
                }
                // With no ball to replay, nothing stops: the replay ends here, and the turn goes to
                // the colour that has thrown fewer balls (green on a tie, as green starts).
                if (ballsDatas.Length == 0) {
                    _playerTurn = greenBallsQueue.Count < yellowBallsQueue.Count ? PlayerTurn.Yellow : PlayerTurn.Green;
                    OnBallStopped(null);
                }
                // With data cleared, a later startGame that gets no new data takes the live-turn
                // branch.
                data = null;
            }
            else if (isMyTurn) {
                ChangeGameState(GameState.MyTurn);
                switchTurn();
            }
            _uiControllerScript.SwitchCameraTo(_unityJavaBridgeScript.initMessage.creator);
        }

        /// <summary>
        /// Recounted every frame from the IsPoint flags, so a stone that leaves its own ground
        /// loses its point at once.
        /// </summary>
        void Update() {
            _greenPoints = 0;
            _yellowPoints = 0;
            foreach (GameObject obj in ballsInScreen) {
                BallController script = obj.GetComponent<BallController>();
                if (script.IsPoint) {
                    if (script.tag == BallController.TAG_BALL_GREEN) {
                        _greenPoints++;
                    }
                    else if (script.tag == BallController.TAG_BALL_YELLOW) {
                        _yellowPoints++;
                    }
                }
            }
            // Only the shown total takes them: _greenPoints and _yellowPoints stay the live points,
            // as the totals at the end add the new base scores themselves.
            int shownGreen = _greenPoints + BaseScoreGreen;
            int shownYellow = _yellowPoints + BaseScoreYellow;
            if (_addBaseScores) {
                shownGreen += NewBaseScoreGreen;
                shownYellow += NewBaseScoreYellow;
            }
            _uiControllerScript.UpdateScores(shownGreen, shownYellow);
        }

        /// <summary>
        /// Called from BallController.OnDestroy; stones that are no longer in the list, such as
        /// those destroyed by Restart, are ignored.
        /// </summary>
        public void RemoveBallFromScreen(GameObject ball) {
            if (ballsInScreen.Contains(ball)) {
                ballsInScreen.Remove(ball);
            }
        }

        /// <summary>
        /// Only the exact strings yellow and green count; the new point reaches the displayed total
        /// once _addBaseScores is set.
        /// </summary>
        public void IncreaseBaseScore(string player) {
            if (player.Equals("yellow")) {
                NewBaseScoreYellow++;
            } else if (player.Equals("green")) {
                NewBaseScoreGreen++;
            }
        }

        /// <summary>
        /// Also used by Restart to give a new game full queues and an empty stone list.
        /// </summary>
        void initBalls() {
            yellowBallsQueue = new List<float>();
            yellowBallsQueue.AddRange(yellowBallScales);
            greenBallsQueue = new List<float>();
            greenBallsQueue.AddRange(greenBallScales);
            ballsInScreen = new List<GameObject>();
        }

        /// <summary>
        /// Acts only when no stone still moves, judged by BallController in Recording and by
        /// RecorderController in Playing; in Idle no stone counts as moving. A pending result from
        /// FinishGame comes first, empty queues end the game, and anything else ends the turn. ball
        /// is null when startGame calls this after a replay with no stones.
        /// </summary>
        public void OnBallStopped(Transform ball) {
            bool allStopped = true;
            foreach (GameObject obj in ballsInScreen) {
                if ((_playState == PlayState.Recording && obj.GetComponent<BallController>().isMoving())
                || _playState == PlayState.Playing && obj.GetComponent<RecorderController>().isMoving()) {
                    allStopped = false;
                    break;
                }
            }
            if (allStopped && (_nextState == GameState.DrawGame || _nextState == GameState.WinGame || _nextState == GameState.LostGame)) {
                ChangeGameState(_nextState);
            }
            else if (allStopped) {

                if (greenBallsQueue.Count == 0 && yellowBallsQueue.Count == 0) {
                    // Totals are live points plus both base scores, and creator 1 plays green:
                    // green 2+1+1 = 4 against yellow 3 is a Win for creator 1 and a Lose for any
                    // other creator.
                    var greenWon = _greenPoints+BaseScoreGreen+NewBaseScoreGreen > _yellowPoints+BaseScoreYellow+NewBaseScoreYellow;
                    var yellowWon = _greenPoints + BaseScoreGreen + NewBaseScoreGreen < _yellowPoints + BaseScoreYellow + NewBaseScoreYellow;
                    UnityJavaBridge.GameState state;
                    if (_unityJavaBridgeScript.initMessage.creator == 1) {
                        if (greenWon) {
                            state = UnityJavaBridge.GameState.Win;
                        }
                        else if (yellowWon) {
                            state = UnityJavaBridge.GameState.Lose;
                        }
                        else {
                            state = UnityJavaBridge.GameState.Draw;
                        }
                    }
                    else {
                        if (greenWon) {
                            state = UnityJavaBridge.GameState.Lose;
                        }
                        else if (yellowWon) {
                            state = UnityJavaBridge.GameState.Win;
                        }
                        else {
                            state = UnityJavaBridge.GameState.Draw;
                        }
                    }

                    // EndGame sends the final record before the result screen opens.
                    EndGame(state);
                    if (state == UnityJavaBridge.GameState.Win) {
                        ChangeGameState(GameState.WinGame);
                    }
                    else if (state == UnityJavaBridge.GameState.Lose) {
                        ChangeGameState(GameState.LostGame);
                    }
                    else {
                        ChangeGameState(GameState.DrawGame);
                    }
                } else {
                    endTurn();
                }
            }
            // A stone hidden during playback is destroyed here, once it reports its own stop.
            if (ball != null && ball.gameObject.GetComponent<RecorderController>().WillBeDeleted) {
                ball.gameObject.GetComponent<RecorderController>().DestroySelf();
            }
        }

        /// <summary>
        /// In Recording, the board is serialized and sent once, as PlayAgain when ShouldPlayAgain
        /// is set, which then clears the flag, or else as PlayerMove; the opponent's turn follows.
        /// In Playing, the replay ends and the local player gets a fresh stone if the turn is
        /// theirs.
        /// </summary>
        void endTurn() {
            if (_playState == PlayState.Recording) {
                string data = endRecord();
                if (!ShouldPlayAgain) {
                    PlayerMove(data);
                }
                else {
                    ShouldPlayAgain = false;
                    this.PlayAgain(data);
                }
                ChangeGameState(GameState.OpponentTurn);
            }
            else if (_playState == PlayState.Playing) {
                endPlayBack();
                if (isMyTurn) {
                    ChangeGameState(GameState.MyTurn);
                    switchTurn();
                }
                else {
                    ChangeGameState(GameState.OpponentTurn);
                }
            }
            updateScore();
        }

        /// <summary>
        /// Only a recorded final shot sends GameFinished; a replayed ending just stops playback.
        /// </summary>
        void EndGame(UnityJavaBridge.GameState gameState) {
            if (_playState == PlayState.Recording) {
                var data = endRecord();
                this.GameFinished(gameState, data);
            }
            else if (_playState == PlayState.Playing) {
                endPlayBack();
            }
            updateScore();
        }

        /// <summary>
        /// Writes the six-field header that startGame reads, e.g. 1,0,2,1,3,4*, then each
        /// recorder's string separated by '%', dropping the trailing '%'. Recorders are cleared as
        /// they are written, so each call holds only motion since the last clear. With no stones
        /// the string ends at '*'.
        /// </summary>
        string endRecord() {
            var builder = new System.Text.StringBuilder();

            var rec = BaseScoreGreen + "," + NewBaseScoreGreen + "," + BaseScoreYellow + "," +
                      NewBaseScoreYellow + "," + greenBallsQueue.Count + "," + yellowBallsQueue.Count + "*";
            builder.Append(rec);

            foreach (GameObject ball in ballsInScreen) {
                RecorderController script = ball.GetComponent<RecorderController>();
                builder.Append(script.ToString()).Append("%");
                script.ClearAllPos();
            }
            if (ballsInScreen.Count > 0) {
                builder.Remove(builder.Length - 1, 1);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Called when a main stone is grabbed, so every recorder starts the new shot empty.
        /// </summary>
        public void ClearAllPos() {
            foreach (GameObject ball in ballsInScreen) {
                RecorderController script = ball.GetComponent<RecorderController>();
                script.ClearAllPos();
            }
        }

        void endPlayBack() {
            foreach (GameObject ball in ballsInScreen) {
                RecorderController script = ball.GetComponent<RecorderController>();
                script.ClearAllPos();
            }
        }

        void updateScore() {
        }

        /// <summary>
        /// A stone with no recording is the local player's main stone; one with data is replayed.
        /// Scale and MainBall are set after Instantiate returns but before the stone's Start reads
        /// them. The UI shows the queues as the caller has already trimmed them.
        /// </summary>
        void newBall(int id, string data, BallController.BallType type, float ballScale) {
            GameObject prefab = type == BallController.BallType.Yellow ? yellowPrefab : greenPrefab;
            Vector3 startPos = type == BallController.BallType.Yellow ? yellowStartPosition : greenStartPosition;
            GameObject ball = Instantiate(prefab, startPos, Quaternion.identity);
            BallController script = ball.GetComponent<BallController>();
            RecorderController recScript = ball.GetComponent<RecorderController>();

            script.Id = id;
            script.Scale = ballScale;
            bool mainBall = !(data != null && data.Length > 0);
            script.MainBall = mainBall;
            script.BType = type;

            recScript.setData(data);
            ballsInScreen.Add(ball);

            _uiControllerScript.updateBalls(yellowBallsQueue, greenBallsQueue);
        }
        
        /// <summary>
        /// Needs a non-empty queue for _playerTurn: the front size is removed and spawned as a main
        /// stone with id currentTurn, then the turn flips.
        /// </summary>
        void switchTurn() {
            List<float> queue = _playerTurn == PlayerTurn.Green ? greenBallsQueue : yellowBallsQueue;
            float scale = queue[0];
            queue.RemoveAt(0);
            newBall(currentTurn, null, _playerTurn == PlayerTurn.Green ? BallController.BallType.Green : BallController.BallType.Yellow, scale);
            setPlayState(PlayState.Idle);
            _playerTurn = (_playerTurn == PlayerTurn.Green ? PlayerTurn.Yellow : PlayerTurn.Green);
            currentTurn++;
        }

        public enum PlayState { Idle, Playing, Recording };
        public PlayState getPlayState() {
            return _playState;
        }

        public void setPlayState(PlayState state) {
            _playState = state;
        }

        public enum PlayerTurn { Green, Yellow };

        public override void OpponentMessage(string message) {
        }

        public override void PlayerMessage(string message) {
        }

        /// <summary>
        /// Before Start has run, the values are only stored; afterwards an open game is torn down
        /// by Restart and the new data is started.
        /// </summary>
        public override void InitGame(string data, int turn, bool simulateMove, UnityJavaBridge.Message message) {
            this.data = data;
            this.simulateMove = simulateMove;
            this.isMyTurn = turn == UnityJavaBridge.TAG_TURN_MY_TURN;
            if(controllerInitialized) {
                if (_isGameOpen) {
                    Restart();
                }
                startGame();
            }
        }

        public override void FinishGame(UnityJavaBridge.GameState state, string data, UnityJavaBridge.Message message) {
            this.data = data;
            // Restart resets _nextState, so the result below must be assigned after it.
            if (_isGameOpen) {
                Restart();
            }
            // The result is shown once the replayed balls stop.
            _nextState = state == UnityJavaBridge.GameState.Win ? GameState.WinGame
                : (state == UnityJavaBridge.GameState.Lose ? GameState.LostGame : GameState.DrawGame);
            startGame();
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so the old stones' OnDestroy calls reach
        /// RemoveBallFromScreen after initBalls has made a new list, and find nothing to remove.
        /// The turn returns to green.
        /// </summary>
        public void Restart() {
            _nextState = GameState.OpponentTurn;
            _playerTurn = PlayerTurn.Green;
            foreach (var o in ballsInScreen) {
                Destroy(o);
            }
            initBalls();
            _uiControllerScript.updateBalls(yellowBallsQueue, greenBallsQueue);
            setPlayState(PlayState.Idle);
        }

        /// <summary>
        /// Updates the status text; result states also open the win/lose panel with the final
        /// totals. Leaving Replay calls ReplayFinished before _gameState takes the new value.
        /// </summary>
        public GameState ChangeGameState(GameState state) {
            if (state == GameState.Replay) {
                _uiControllerScript.UpdateGameStateText(SmartLocalization.LanguageManager.Instance.GetTextValue("Replaying"));
            } else if (state == GameState.OpponentTurn) {
                string text = SmartLocalization.LanguageManager.Instance.GetTextValue("Waiting for :name's move!");
                text = text.Replace(":name", "\n" + _unityJavaBridgeScript.initMessage.opponent_name);
                _uiControllerScript.UpdateGameStateText(text);
            }
            else if (state == GameState.MyTurn) {
                _uiControllerScript.UpdateGameStateText(SmartLocalization.LanguageManager.Instance.GetTextValue("Shot the ball!"));
            }
            else if (state == GameState.LostGame) {
                _uiControllerScript.UpdateGameStateText(SmartLocalization.LanguageManager.Instance.GetTextValue("You Lost!"));
                _uiControllerScript.SetActiveWinLosePanel(true);
                _uiControllerScript.SetActiveLoseScreen(true);
                _uiControllerScript.SetScore(_greenPoints + BaseScoreGreen + NewBaseScoreGreen, _yellowPoints + BaseScoreYellow + NewBaseScoreYellow, _unityJavaBridgeScript.initMessage.creator);
            } else if (state == GameState.WinGame) {
                _uiControllerScript.UpdateGameStateText(SmartLocalization.LanguageManager.Instance.GetTextValue("You Won!"));
                _uiControllerScript.SetActiveWinLosePanel(true);
                _uiControllerScript.SetActiveWinScreen(true);
                _uiControllerScript.SetScore(_greenPoints + BaseScoreGreen + NewBaseScoreGreen, _yellowPoints + BaseScoreYellow + NewBaseScoreYellow, _unityJavaBridgeScript.initMessage.creator);
            } else if (state == GameState.DrawGame) {
                _uiControllerScript.UpdateGameStateText(SmartLocalization.LanguageManager.Instance.GetTextValue("Draw!"));
                _uiControllerScript.SetActiveWinLosePanel(true);
                _uiControllerScript.SetActiveDrawScreen(true);
                _uiControllerScript.SetScore(_greenPoints + BaseScoreGreen + NewBaseScoreGreen, _yellowPoints + BaseScoreYellow + NewBaseScoreYellow, _unityJavaBridgeScript.initMessage.creator);
            }
            // When replay finished
            if (_gameState == GameState.Replay) {
                ReplayFinished();
            }
            _gameState = state;
            return _gameState;
        }

        /// <summary>
        /// Makes a sprite-only copy of the stone's prefab look at the stone's position and given
        /// scale, then flies it to a score marker; order 1 marks yellow and 2 marks green. The copy
        /// has no parent, so its local position equals its world position, which CollectItemAnim
        /// mixes.
        /// </summary>
        public void CollectBall(BallController ballController, Vector3 ballScale) {
            GameObject flyingItem = null;
            var order = 0;
            if (ballController.BType == BallController.BallType.Yellow) {
                flyingItem = new GameObject();
                order = 1;
            } else if (ballController.BType == BallController.BallType.Green) {
                flyingItem = new GameObject();
                order = 2;
            }
            if (flyingItem != null) {
                flyingItem.transform.position = ballController.transform.position;
                flyingItem.name = "Flying Circle";
            
                flyingItem.layer = LayerMask.NameToLayer("Default");

                var iconImage = flyingItem.AddComponent<SpriteRenderer>();

                GameObject objectToBeCloned = null;
                switch (ballController.BType) {
                    case BallController.BallType.Green:
                        objectToBeCloned = greenPrefab;
                        break;

                    case BallController.BallType.Yellow:
                        objectToBeCloned = yellowPrefab;
                        break;
                }
                if (objectToBeCloned != null) {
                    iconImage.sprite = objectToBeCloned.GetComponent<SpriteRenderer>().sprite;
                    iconImage.color = objectToBeCloned.GetComponent<SpriteRenderer>().color;
                    flyingItem.transform.localScale = ballScale;
                }
                StartCoroutine(CollectItemAnim(flyingItem, order));
            }
        }

        /// <summary>
        /// Yellow flies to B_ScoreGreen when creator is 1 and to B_ScoreYellow otherwise, and green
        /// the reverse. Each curve runs from the start at time 0, through a random offset at 0.2,
        /// to the target at 0.4.
        /// </summary>
        IEnumerator CollectItemAnim(GameObject item, int order) {
            yield return new WaitForFixedUpdate();
            {
                GameObject target = null;
                switch (order) {
                    case 1:
                        target = _unityJavaBridgeScript.initMessage.creator == 1 ? GameObject.FindGameObjectWithTag("B_ScoreGreen") : GameObject.FindGameObjectWithTag("B_ScoreYellow");
                        break;
                    case 2:
                        target = _unityJavaBridgeScript.initMessage.creator == 1 ? GameObject.FindGameObjectWithTag("B_ScoreYellow") : GameObject.FindGameObjectWithTag("B_ScoreGreen");
                        break;
                }
                AnimationCurve curveX = new AnimationCurve(new Keyframe(0f, item.transform.localPosition.x),
                    new Keyframe(0.4f, target.transform.position.x));
                AnimationCurve curveY = new AnimationCurve(new Keyframe(0f, item.transform.localPosition.y),
                    new Keyframe(0.4f, target.transform.position.y));
                curveX.AddKey(0.2f, item.transform.localPosition.x + Random.Range(-2f, 2f));
                curveY.AddKey(0.2f, item.transform.localPosition.y + Random.Range(-1f, 0));

                float startTime = Time.time;
                // The curve time reaches 0.4 after about 0.9 seconds.
                float speed = 2.25f;
                float distCovered = 0.0f;
                while (distCovered < 0.4f) {
                    distCovered = (Time.time - startTime) / speed;
                    item.transform.localPosition = new Vector3(curveX.Evaluate(distCovered), curveY.Evaluate(distCovered), 0);
                    yield return new WaitForFixedUpdate();
                }
            }
            // After the flight, the New scores merge into the base and reset. _addBaseScores stays
            // true, so points added later by IncreaseBaseScore show at once.
            Destroy(item);
            _addBaseScores = true;
            BaseScoreGreen += NewBaseScoreGreen;
            BaseScoreYellow += NewBaseScoreYellow;
            NewBaseScoreGreen = 0;
            NewBaseScoreYellow = 0;
        }
    }
}
