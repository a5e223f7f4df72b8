using System.Collections;
using Assets.Common.Scripts;
using UnityEngine;

namespace Assets.Bowling.Scripts
{
    /// <summary>
    /// Lane controller for one game session: restores both players' frames from the received turn,
    /// replays the received shots, records the user's throws, counts the knocked pins into the
    /// current frame and reports each finished frame to the host through the base controller.
    /// A turn is one frame of up to three throws; each player bowls five frames.
    /// </summary>
    public class GameEngine : BaseGameController
    {
        #region Publics
        //References
        public GameObject Ball;
        /// <summary>
        /// The ten pins, in PinNo order.
        /// </summary>
        public GameObject[] Pins;
        /// <summary>
        /// The creator's and the other player's rows of five frames, in Index order.
        /// </summary>
        public GameObject[] CreatorFrames;
        public GameObject[] OpponentFrames;
        public PinIndexManager PinIndexManager;
        public GameObject FollowCamera;
        public GameObject ReplayCameraObject;
        /// <summary>
        /// The frame rows' holder, which BallThrower hides through UiController.HideScore.
        /// </summary>
        public GameObject Scores;
        public UiControllerBowling UiController;

        /// <summary>
        /// A ball further down the lane than this has passed the pins.
        /// </summary>
        public float PinDeckEndZ = 18.5f;
        /// <summary>
        /// Seconds the pins are given to fall after the ball is done, before they are counted.
        /// </summary>
        public float PinSettleTime = 2f;
        /// <summary>
        /// A pin leaning further than this many degrees from upright is knocked down.
        /// </summary>
        public float KnockedAngle = 30f;

        /// <summary>
        /// True while the ball isn't in the user's hand: from the throw until the next throw, and
        /// whenever it isn't the user's turn, so BallThrower ignores presses and releases then.
        /// </summary>
        [HideInInspector]
        public bool Shoot = true;
        [HideInInspector]
        public bool BallFellDown;
        [HideInInspector]
        public bool RecordPins;
        [HideInInspector]
        public bool CameraFollow;
        /// <summary>
        /// Index of the user's frame being thrown, 0 to 4; 10 once the user has no more throws.
        /// </summary>
        [HideInInspector]
        public int CurrentFrame;
        /// <summary>
        /// Throw within the current frame: 0, 1, or 2 for the last frame's third throw.
        /// </summary>
        [HideInInspector]
        public int ShootIndex;
        #endregion

        #region Privates
        private GameState _gameState;
        private Rigidbody _ballRigidbody;
        private Vector3 _ballStartPosition;
        private Quaternion _ballStartRotation;
        private Vector3[] _pinStartPositions;
        private Quaternion[] _pinStartRotations;

        //Buffer vars
        private TurnInfo _myTurnInfo;
        private TurnInfo _receivedTurnInfo;

        private bool _turnMine;
        private bool _isCreator;
        /// <summary>
        /// Set in Start. Turns that arrive before the scene has started are only stored, and Start
        /// opens them once every frame has run its own Start.
        /// </summary>
        private bool _gameOpened;
        private bool _gameFinished;
        private UnityJavaBridge.GameState _gameFinishedState;
        /// <summary>
        /// Makes the frame sent after Restart go through PlayAgain instead of PlayerMove; cleared
        /// after that one send.
        /// </summary>
        private bool _shouldPlayAgain;
        private bool _shotEnding;
        private float _shotTime;
        /// <summary>
        /// Set when the last frame's rack was reset after a strike or spare for the coming throw.
        /// </summary>
        private bool _rackReset;
        #endregion

        public static GameEngine Instance { get; private set; }

        public GameState State
        {
            get { return _gameState; }
        }

        /// <summary>
        /// The user's own row: the creator's when the user created the game.
        /// </summary>
        private GameObject[] MyFrames
        {
            get { return _isCreator ? CreatorFrames : OpponentFrames; }
        }

        private GameObject[] OtherFrames
        {
            get { return _isCreator ? OpponentFrames : CreatorFrames; }
        }

        #region UnityCallbacks
        /// <summary>
        /// Instance and the references are set before the base Awake hands over the opening message
        /// through InitGame.
        /// </summary>
        public override void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            UiController = GameObject.Find("Canvas").GetComponent<UiControllerBowling>();
            _ballRigidbody = Ball.GetComponent<Rigidbody>();
            _ballStartPosition = Ball.transform.position;
            _ballStartRotation = Ball.transform.rotation;
            _pinStartPositions = new Vector3[Pins.Length];
            _pinStartRotations = new Quaternion[Pins.Length];
            for (var i = 0; i < Pins.Length; i++)
            {
                _pinStartPositions[i] = Pins[i].transform.position;
                _pinStartRotations[i] = Pins[i].transform.rotation;
            }

            base.Awake();
        }

        void Start()
        {
            _gameOpened = true;
            StartCoroutine(OpenGame());
        }

        void FixedUpdate()
        {
            if (_gameState == GameState.Recording && Shoot)
            {
                RecordStep();
            }
        }

        void Update()
        {
            if (_gameState == GameState.Recording && Shoot && !_shotEnding && IsShotOver())
            {
                StartCoroutine(EndShot());
            }
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
        #endregion

        #region BaseGameController
        /// <summary>
        /// Entry point for a turn pushed by the host. Empty data means a new game: both rows start
        /// blank.
        /// </summary>
        public override void InitGame(string data, int turn, bool simulateMove, UnityJavaBridge.Message message)
        {
            _turnMine = turn == UnityJavaBridge.TAG_TURN_MY_TURN;
            _isCreator = message.creator == 1;

            if (message.command == UnityJavaBridge.TAG_COMMAND_GAME_FINISHED)
            {
                FinishGame(message.game_state == "win" ? UnityJavaBridge.GameState.Win : (message.game_state == "lose" ? UnityJavaBridge.GameState.Lose : UnityJavaBridge.GameState.Draw), data, message);
                return;
            }

            _receivedTurnInfo = string.IsNullOrEmpty(data) ? null : JsonUtility.FromJson<TurnInfo>(data);
            _gameFinished = false;

            // Before Start has run, the data is only stored here; Start picks it up.
            if (_gameOpened)
            {
                StopAllCoroutines();
                StartCoroutine(OpenGame());
            }
        }

        /// <summary>
        /// Records the result and the last turn; the last turn's shots are replayed and then the
        /// result is shown.
        /// </summary>
        public override void FinishGame(UnityJavaBridge.GameState state, string data, UnityJavaBridge.Message message)
        {
            _receivedTurnInfo = string.IsNullOrEmpty(data) ? null : JsonUtility.FromJson<TurnInfo>(data);
            _gameFinished = true;
            _gameFinishedState = state;
            if (_gameOpened)
            {
                StopAllCoroutines();
                StartCoroutine(OpenGame());
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fresh local game: the user is the creator and throws first, and the first finished
        /// frame is sent as a new game through PlayAgain.
        /// </summary>
        public void Restart()
        {
            StopAllCoroutines();
            Shoot = true;
            _turnMine = true;
            _isCreator = true;
            _shouldPlayAgain = true;
            _gameFinished = false;
            _shotEnding = false;
            _receivedTurnInfo = null;
            UiController.SetActiveWinLosePanel(false);
            UiController.InactivateAllScreens();
            StartCoroutine(OpenGame());
        }

        /// <summary>
        /// Waits one frame so every FrameController has run its Start, then lays out both rows from
        /// the received turn, replays its shots, and hands the lane to whoever is next.
        /// </summary>
        private IEnumerator OpenGame()
        {
            yield return null;

            Shoot = true;
            CameraFollow = false;
            ShootIndex = 0;
            ResetPins();
            ResetBall();
            RestoreFrames(CreatorFrames, _receivedTurnInfo == null ? null : _receivedTurnInfo.LastStates.CreatorFrames);
            RestoreFrames(OpponentFrames, _receivedTurnInfo == null ? null : _receivedTurnInfo.LastStates.OpponentFrames);
            CurrentFrame = 10;
            for (var i = 0; i < MyFrames.Length; i++)
            {
                if (!MyFrames[i].GetComponent<FrameController>().Done)
                {
                    CurrentFrame = i;
                    break;
                }
            }

            if (_receivedTurnInfo != null)
            {
                ChangeGameState(_turnMine ? GameState.MyReplay : GameState.OpponentReplay);
                yield return StartCoroutine(ReplayShots(_receivedTurnInfo));
            }

            if (_gameFinished)
            {
                CurrentFrame = 10;
                ChangeGameState(_gameFinishedState == UnityJavaBridge.GameState.Win ? GameState.Win : (_gameFinishedState == UnityJavaBridge.GameState.Lose ? GameState.Lose : GameState.Draw));
            }
            else
            {
                ChangeGameState(_turnMine ? GameState.MyTurn : GameState.WaitForOpponent);
            }
        }

        /// <summary>
        /// Shows each thrown shot again from its recorded steps, one step per fixed step, through
        /// the replay camera.
        /// </summary>
        private IEnumerator ReplayShots(TurnInfo turnInfo)
        {
            FollowCamera.SetActive(false);
            ReplayCameraObject.SetActive(true);
            _ballRigidbody.isKinematic = true;
            SetPinsKinematic(true);
            CameraFollow = true;

            foreach (var shot in turnInfo.Shots)
            {
                // Unthrown shots are left null, or empty once they went through the serializer.
                if (shot == null || shot.Movement == null || shot.Movement.Steps == null || shot.Movement.Steps.Count == 0)
                {
                    continue;
                }
                SetPins(shot.InitialState.PinSteps);
                foreach (var step in shot.Movement.Steps)
                {
                    SetTransform(Ball.transform, step.BallStep.BallPosition, step.BallStep.BallRotation);
                    SetPins(step.PinSteps);
                    yield return new WaitForFixedUpdate();
                }
                yield return new WaitForSeconds(0.5f);
            }

            CameraFollow = false;
            ReplayCameraObject.SetActive(false);
            FollowCamera.SetActive(true);
            SetPinsKinematic(false);
            ResetPins();
            ResetBall();
        }

        /// <summary>
        /// Central state switch: each state shows its own text and helpers. Leaving either replay
        /// state notifies the base controller.
        /// </summary>
        public void ChangeGameState(GameState gameState)
        {
            switch (gameState)
            {
                case GameState.MyTurn:
                    // A new frame starts a new TurnInfo; every throw gets its own shot with the
                    // pins as they stand before it.
                    if (ShootIndex == 0)
                    {
                        _myTurnInfo = new TurnInfo();
                    }
                    _myTurnInfo.Shots[ShootIndex] = new TurnInfo.Shot();
                    _myTurnInfo.Shots[ShootIndex].InitialState.PinSteps = GetPinSteps();
                    ResetBall();
                    Shoot = false;
                    FollowCamera.GetComponent<SmoothCamera>().SetDeltaInitial();
                    FollowCamera.GetComponent<SmoothCamera>().Reset();
                    CameraFollow = false;
                    Scores.transform.localScale = Vector3.one;
                    UiController.FadeInAdjustHelper(.5f);
                    UiController.UpdateGameStateText("Throw the ball!");
                    BlinkCurrentFrame(true);
                    break;
                case GameState.Recording:
                    _shotTime = Time.time;
                    BallFellDown = false;
                    RecordPins = false;
                    CameraFollow = true;
                    FollowCamera.GetComponent<SmoothCamera>().SetDeltaFollow();
                    UiController.UpdateGameStateText(string.Empty);
                    // The tilt hint shows only on the very first throw of the game, like the
                    // throw hint.
                    if (CurrentFrame == 0 && ShootIndex == 0)
                    {
                        UiController.FadeInTiltHelper(.5f);
                    }
                    break;
                case GameState.ReplayIdle:
                    Scores.transform.localScale = Vector3.one;
                    break;
                case GameState.WaitForOpponent:
                    Scores.transform.localScale = Vector3.one;
                    UiController.UpdateGameStateText("Wait for opponent");
                    break;
                case GameState.MyReplay:
                case GameState.OpponentReplay:
                    UiController.UpdateGameStateText("Replaying...");
                    break;
                case GameState.Win:
                    ShowResult();
                    UiController.SetActiveWinScreen(true);
                    UiController.UpdateGameStateText("You Won!");
                    break;
                case GameState.Lose:
                    ShowResult();
                    UiController.SetActiveLoseScreen(true);
                    UiController.UpdateGameStateText("You Lost!");
                    break;
                case GameState.Draw:
                    ShowResult();
                    UiController.SetActiveDrawScreen(true);
                    UiController.UpdateGameStateText("Draw!");
                    break;
            }
            if (_gameState == GameState.MyReplay || _gameState == GameState.OpponentReplay)
            {
                ReplayFinished();
            }
            _gameState = gameState;
        }

        /// <summary>
        /// The score shown is the user's total, then the opponent's.
        /// </summary>
        private void ShowResult()
        {
            Scores.transform.localScale = Vector3.one;
            UiController.SetActiveWinLosePanel(true);
            UiController.UpdateScoreText(TotalScore(MyFrames) + " - " + TotalScore(OtherFrames));
        }

        private static int TotalScore(GameObject[] frames)
        {
            var total = 0;
            foreach (var frame in frames)
            {
                var frameController = frame.GetComponent<FrameController>();
                if (frameController.ScoreAvailable)
                {
                    total = frameController.Score;
                }
            }
            return total;
        }

        /// <summary>
        /// Out of range (no more throws) does nothing.
        /// </summary>
        public void BlinkCurrentFrame(bool blink)
        {
            if (CurrentFrame < 0 || CurrentFrame >= MyFrames.Length)
            {
                return;
            }
            var frame = MyFrames[CurrentFrame].GetComponent<FrameController>();
            if (blink)
            {
                frame.StartBlinking();
            }
            else
            {
                frame.StopBlinking();
            }
        }

        /// <summary>
        /// The shot is over when the ball is in the pit, has passed the pins, or rests after the
        /// force had time to act.
        /// </summary>
        private bool IsShotOver()
        {
            if (BallFellDown || Ball.transform.position.z > PinDeckEndZ)
            {
                return true;
            }
            return Time.time - _shotTime > 0.5f && _ballRigidbody.velocity.magnitude < 0.05f;
        }

        /// <summary>
        /// Keeps recording while the pins settle, then counts the knocked pins into the current
        /// frame and moves on to the next throw or ends the turn.
        /// </summary>
        private IEnumerator EndShot()
        {
            _shotEnding = true;
            yield return new WaitForSeconds(PinSettleTime);

            CameraFollow = false;
            _ballRigidbody.velocity = Vector3.zero;
            _ballRigidbody.angularVelocity = Vector3.zero;
            ChangeGameState(GameState.ReplayIdle);

            var frames = MyFrames;
            var frame = frames[CurrentFrame].GetComponent<FrameController>();
            var downPins = CountKnockedPins();
            var done = frame.AddPins(downPins);
            // Ten in one throw is a strike when the rack was full for it: the first throw, or a last
            // frame's throw after the rack was reset. Otherwise ten down is a spare.
            if (downPins == 10 && (ShootIndex == 0 || _rackReset))
            {
                UiController.MoveInStrike();
            }
            else if (downPins > 0 && StandingPinCount() == 0)
            {
                UiController.MoveInSpare();
            }
            foreach (var frameObject in frames)
            {
                frameObject.GetComponent<FrameController>().UpdateFrameScore(frames);
            }

            yield return new WaitForSeconds(1.5f);
            _shotEnding = false;

            if (done)
            {
                EndTurn();
            }
            else
            {
                ShootIndex++;
                // The last frame's extra throws after a strike or spare get a full rack again.
                _rackReset = StandingPinCount() == 0;
                if (_rackReset)
                {
                    ResetPins();
                }
                ChangeGameState(GameState.MyTurn);
            }
        }

        /// <summary>
        /// Sends the finished frame with both rows. The frame that completes both players' five
        /// frames ends the game with the result by the totals.
        /// </summary>
        private void EndTurn()
        {
            _myTurnInfo.LastStates.CreatorFrames = SaveFrames(CreatorFrames);
            _myTurnInfo.LastStates.OpponentFrames = SaveFrames(OpponentFrames);
            var data = JsonUtility.ToJson(_myTurnInfo);

            CurrentFrame++;
            if (CurrentFrame >= MyFrames.Length)
            {
                CurrentFrame = 10;
            }
            ShootIndex = 0;

            if (MyFrames[MyFrames.Length - 1].GetComponent<FrameController>().Done &&
                OtherFrames[OtherFrames.Length - 1].GetComponent<FrameController>().Done)
            {
                var myScore = TotalScore(MyFrames);
                var otherScore = TotalScore(OtherFrames);
                var state = myScore > otherScore ? UnityJavaBridge.GameState.Win : (myScore < otherScore ? UnityJavaBridge.GameState.Lose : UnityJavaBridge.GameState.Draw);
                GameFinished(state, data);
                ChangeGameState(state == UnityJavaBridge.GameState.Win ? GameState.Win : (state == UnityJavaBridge.GameState.Lose ? GameState.Lose : GameState.Draw));
                return;
            }

            if (_shouldPlayAgain)
            {
                _shouldPlayAgain = false;
                PlayAgain(data);
            }
            else
            {
                PlayerMove(data);
            }
            ChangeGameState(GameState.WaitForOpponent);
        }

        /// <summary>
        /// Counts the standing pins that are now down; each is taken off the lane and its index is
        /// switched off.
        /// </summary>
        private int CountKnockedPins()
        {
            var count = 0;
            foreach (var pin in Pins)
            {
                if (!pin.activeSelf)
                {
                    continue;
                }
                var pinNo = pin.GetComponent<PinManager>().PinNo;
                // Leaning over, or fallen off the deck into the pit.
                if (Vector3.Angle(pin.transform.up, Vector3.up) > KnockedAngle ||
                    pin.transform.position.y < _pinStartPositions[pinNo].y - 0.5f)
                {
                    pin.SetActive(false);
                    PinIndexManager.DisablePinIndex(pinNo);
                    count++;
                }
            }
            return count;
        }

        private int StandingPinCount()
        {
            var count = 0;
            foreach (var pin in Pins)
            {
                if (pin.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }

        private void RecordStep()
        {
            var step = new TurnInfo.Step();
            step.BallStep.BallPosition = ToData(Ball.transform.position);
            step.BallStep.BallRotation = ToData(Ball.transform.rotation);
            // Pins stay still until the ball reaches them, so they are recorded only from then.
            if (RecordPins)
            {
                step.PinSteps = GetPinSteps();
            }
            _myTurnInfo.Shots[ShootIndex].Movement.Steps.Add(step);
        }

        private TurnInfo.PinStep[] GetPinSteps()
        {
            var pinSteps = new TurnInfo.PinStep[Pins.Length];
            foreach (var pin in Pins)
            {
                var pinStep = new TurnInfo.PinStep(pin.activeSelf);
                pinStep.PinPosition = ToData(pin.transform.position);
                pinStep.PinRotation = ToData(pin.transform.rotation);
                pinSteps[pin.GetComponent<PinManager>().PinNo] = pinStep;
            }
            return pinSteps;
        }

        private void SetPins(TurnInfo.PinStep[] pinSteps)
        {
            if (pinSteps == null)
            {
                return;
            }
            foreach (var pin in Pins)
            {
                var pinNo = pin.GetComponent<PinManager>().PinNo;
                if (pinNo >= pinSteps.Length || pinSteps[pinNo] == null || pinSteps[pinNo].PinPosition == null)
                {
                    continue;
                }
                pin.SetActive(pinSteps[pinNo].IsActive);
                SetTransform(pin.transform, pinSteps[pinNo].PinPosition, pinSteps[pinNo].PinRotation);
            }
        }

        /// <summary>
        /// Every pin stands again at its place, and every pin index shows.
        /// </summary>
        private void ResetPins()
        {
            for (var i = 0; i < Pins.Length; i++)
            {
                var pinNo = Pins[i].GetComponent<PinManager>().PinNo;
                Pins[i].SetActive(true);
                Pins[i].transform.position = _pinStartPositions[i];
                Pins[i].transform.rotation = _pinStartRotations[i];
                var pinRigidbody = Pins[i].GetComponent<Rigidbody>();
                if (pinRigidbody != null && !pinRigidbody.isKinematic)
                {
                    pinRigidbody.velocity = Vector3.zero;
                    pinRigidbody.angularVelocity = Vector3.zero;
                }
            }
            PinIndexManager.Reset();
        }

        private void SetPinsKinematic(bool isKinematic)
        {
            foreach (var pin in Pins)
            {
                var pinRigidbody = pin.GetComponent<Rigidbody>();
                if (pinRigidbody != null)
                {
                    pinRigidbody.isKinematic = isKinematic;
                }
            }
        }

        private void ResetBall()
        {
            _ballRigidbody.isKinematic = false;
            _ballRigidbody.velocity = Vector3.zero;
            _ballRigidbody.angularVelocity = Vector3.zero;
            Ball.transform.position = _ballStartPosition;
            Ball.transform.rotation = _ballStartRotation;
        }

        /// <summary>
        /// Blank row, then each saved throw is added again so the marks, flags and scores come
        /// back as they were thrown.
        /// </summary>
        private static void RestoreFrames(GameObject[] frames, TurnInfo.Frame[] savedFrames)
        {
            for (var i = 0; i < frames.Length; i++)
            {
                var frameController = frames[i].GetComponent<FrameController>();
                frameController.StopBlinking();
                frameController.Reset();
                if (savedFrames == null || i >= savedFrames.Length || savedFrames[i] == null)
                {
                    continue;
                }
                if (savedFrames[i].FirstThrow != -1)
                {
                    frameController.AddPins(savedFrames[i].FirstThrow);
                }
                if (savedFrames[i].SecondThrow != -1)
                {
                    frameController.AddPins(savedFrames[i].SecondThrow);
                }
                if (savedFrames[i].ThirdThrow != -1)
                {
                    frameController.AddPins(savedFrames[i].ThirdThrow);
                }
            }
            foreach (var frame in frames)
            {
                frame.GetComponent<FrameController>().UpdateFrameScore(frames);
            }
        }

        private static TurnInfo.Frame[] SaveFrames(GameObject[] frames)
        {
            var savedFrames = new TurnInfo.Frame[frames.Length];
            for (var i = 0; i < frames.Length; i++)
            {
                var frameController = frames[i].GetComponent<FrameController>();
                savedFrames[i] = new TurnInfo.Frame
                {
                    FirstThrow = frameController.FirstThrow,
                    SecondThrow = frameController.SecondThrow,
                    ThirdThrow = frameController.ThirdThrow
                };
            }
            return savedFrames;
        }

        private static TurnInfo.Data ToData(Vector3 vector)
        {
            return new TurnInfo.Data(vector.x, vector.y, vector.z);
        }

        private static TurnInfo.Data ToData(Quaternion quaternion)
        {
            return new TurnInfo.Data(quaternion.x, quaternion.y, quaternion.z, quaternion.w);
        }

        private static void SetTransform(Transform target, TurnInfo.Data position, TurnInfo.Data rotation)
        {
            if (position != null)
            {
                target.position = new Vector3((float)position.X, (float)position.Y, (float)position.Z);
            }
            if (rotation != null)
            {
                target.rotation = new Quaternion((float)rotation.X, (float)rotation.Y, (float)rotation.Z, (float)rotation.W);
            }
        }
        #endregion
    }
}
