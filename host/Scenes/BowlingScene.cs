using Assets.Bowling.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// The Bowling scene: what its scripts look up or bind. The lane runs along +z from the ball
    /// at (0, 0.11, 0); the ten pins stand in the usual triangle from z 17 (pin 0) to z 17.79
    /// (pins 6-9), and the pit (tag "box") lies behind them from z 18.1. The follow camera looks
    /// down the lane from behind the ball, tilted down, and shows the ball at screen (540, 638)
    /// before each throw; the replay camera waits, inactive, past the pins. The Canvas holds the
    /// two rows of frames (creator's, then the other player's), the pin indices, the helpers, the
    /// banners and the result panels.
    /// </summary>
    public static class BowlingScene
    {
        /// <summary>
        /// Pin x and z offsets from the head pin, 12 inches apart, in PinNo order.
        /// </summary>
        private static readonly Vector2[] PinSpots =
        {
            new Vector2(0f, 0f),
            new Vector2(-0.1524f, 0.2639f), new Vector2(0.1524f, 0.2639f),
            new Vector2(-0.3048f, 0.5278f), new Vector2(0f, 0.5278f), new Vector2(0.3048f, 0.5278f),
            new Vector2(-0.4572f, 0.7917f), new Vector2(-0.1524f, 0.7917f), new Vector2(0.1524f, 0.7917f), new Vector2(0.4572f, 0.7917f)
        };

        public static void Build()
        {
            #region Lane
            GameObject ball = SceneKit.Object("Ball");
            ball.transform.position = new Vector3(0f, 0.11f, 0f);
            ball.AddComponent<SphereCollider>().radius = 0.11f;
            Rigidbody ballBody = ball.AddComponent<Rigidbody>();
            ballBody.mass = 7f;
            ball.AddComponent<BallThrower>();

            GameObject pinDeck = SceneKit.Object("Pins");
            pinDeck.transform.position = new Vector3(0f, 0f, 17f);
            GameObject[] pins = new GameObject[PinSpots.Length];
            for (int i = 0; i < pins.Length; i++)
            {
                GameObject pin = SceneKit.Object("Pin" + i, pinDeck);
                pin.transform.position = new Vector3(PinSpots[i].x, 0.19f, 17f + PinSpots[i].y);
                pin.AddComponent<BoxCollider>().size = new Vector3(0.12f, 0.38f, 0.12f);
                pin.AddComponent<Rigidbody>().mass = 1.5f;
                pin.AddComponent<PinManager>().PinNo = i;
                pins[i] = pin;
            }

            GameObject pit = SceneKit.Object("Pit");
            pit.tag = "box";
            pit.transform.position = new Vector3(0f, 0f, 18.6f);
            pit.AddComponent<BoxCollider>().size = new Vector3(3f, 1f, 1f);
            #endregion

            #region Cameras
            GameObject followCamera = SceneKit.MainCamera(ball.transform.position + new Vector3(0f, 1.8f, -1.7f), 3f);
            SmoothCamera smoothCamera = followCamera.AddComponent<SmoothCamera>();
            smoothCamera.Target = ball.transform;
            smoothCamera.FollowCameraObject = pinDeck;

            GameObject replayCamera = SceneKit.Object("ReplayCamera", null, typeof(Camera));
            replayCamera.transform.position = new Vector3(0f, 2f, 20f);
            replayCamera.AddComponent<ReplayCamera>();
            replayCamera.SetActive(false);
            #endregion

            #region Canvas
            GameObject canvas = SceneKit.Object("Canvas", null, typeof(RectTransform));
            UiControllerBowling ui = canvas.AddComponent<UiControllerBowling>();
            SceneKit.Set(ui, "_gameStateText", SceneKit.Text("GameStateText", canvas));
            ui.AdjustHelper = UiImage("AdjustHelper", canvas);
            ui.AdjustHelper.gameObject.AddComponent<BackAndForth>().MyMovement = BackAndForth.Movement.Horizontal;
            ui.AdjustHelperLane = UiImage("AdjustHelperLane", canvas);
            ui.ThrowHelper = UiImage("ThrowHelper", canvas);
            ui.ThrowHelper.gameObject.AddComponent<BackAndForth>().MyMovement = BackAndForth.Movement.Vertical;
            ui.TiltHelper = UiImage("TiltHelper", canvas);
            BackAndForth tilt = ui.TiltHelper.gameObject.AddComponent<BackAndForth>();
            tilt.MyMovement = BackAndForth.Movement.Rotate;
            tilt.Delta = 0.1f;
            ui.SpareImage = UiImage("SpareImage", canvas);
            ui.StrikeImage = UiImage("StrikeImage", canvas);

            GameObject scores = SceneKit.Object("Scores", canvas, typeof(RectTransform));
            SceneKit.Set(ui, "_scores", scores);
            GameObject[] creatorFrames = Frames("CreatorFrames", scores);
            GameObject[] opponentFrames = Frames("OpponentFrames", scores);

            GameObject pinIndex = SceneKit.Object("PinIndex", canvas, typeof(RectTransform));
            for (int i = 0; i < pins.Length; i++)
                UiImage(i.ToString(), pinIndex);
            PinIndexManager pinIndexManager = pinIndex.AddComponent<PinIndexManager>();

            GameObject winLose = SceneKit.ResultPanel(canvas, ui, "_winScoreText", "_loseScoreText", "_drawScoreText");

            AnimatedButton playAgain = SceneKit.Button("PlayAgainButton", winLose);
            playAgain.onClick.AddListener(playAgain.gameObject.AddComponent<PlayAgainBowling>().RestartGame);
            winLose.SetActive(false);

            SceneKit.QuitButton(canvas);
            #endregion

            GameEngine engine = SceneKit.Object("GameEngine").AddComponent<GameEngine>();
            engine.Ball = ball;
            engine.Pins = pins;
            engine.CreatorFrames = creatorFrames;
            engine.OpponentFrames = opponentFrames;
            engine.PinIndexManager = pinIndexManager;
            engine.FollowCamera = followCamera;
            engine.ReplayCameraObject = replayCamera;
            engine.Scores = scores;
        }

        private static Image UiImage(string name, GameObject parent)
        {
            Image image = SceneKit.Object(name, parent, typeof(RectTransform)).AddComponent<Image>();
            image.sprite = SceneKit.Sprite();
            return image;
        }

        /// <summary>
        /// A row of five frames, Frame0 to Frame4; only the last has a third throw box.
        /// </summary>
        private static GameObject[] Frames(string name, GameObject parent)
        {
            GameObject row = SceneKit.Object(name, parent, typeof(RectTransform));
            GameObject[] frames = new GameObject[5];
            for (int i = 0; i < frames.Length; i++)
            {
                GameObject frame = SceneKit.Object("Frame" + i, row, typeof(RectTransform));
                FrameController controller = frame.AddComponent<FrameController>();
                controller.Index = i;
                controller.Image = frame.AddComponent<Image>();
                controller.Image.sprite = SceneKit.Sprite();
                controller.FirstThrowText = SceneKit.Text("FirstThrow", frame);
                controller.SecondThrowText = SceneKit.Text("SecondThrow", frame);
                if (i == frames.Length - 1)
                    controller.ThirdThrowText = SceneKit.Text("ThirdThrow", frame);
                controller.ScoreText = SceneKit.Text("Score", frame);
                frames[i] = frame;
            }
            return frames;
        }
    }
}
