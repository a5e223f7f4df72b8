using System;
using Assets.Curling.Scripts;
using Assets.Curling.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// The Curling scene: what its scripts look up or bind. The sheet is seen whole by an
    /// orthographic camera (1 unit = 100 pixels, screen centre = world origin). Green throws from
    /// (0, -5.5) up the sheet and scores on GroundGreen (y 1..4); yellow throws from (0, 5.5) down
    /// and scores on GroundYellow (y -4..-1). Each colour's OpponentZone is at its own end
    /// (y 4..8 yellow, -8..-4 green) and collects the other colour's balls that stop there, so the
    /// floors tile the sheet from its ends to the grounds. The inside checker holds the sheet
    /// (y -8..8).
    /// </summary>
    public static class CurlingScene
    {
        /// <summary>
        /// Names the environment variable that may hold GameController's TestConfig as JSON, as
        /// the Inspector would set it, e.g. {"state":0,"dataPath":"./","dataIndex":3} plays back
        /// ./3.txt. Unset, the game is Live.
        /// </summary>
        public const string TestConfigVariable = "CURLING_TEST_CONFIG";

        public static void Build()
        {
            // The same camera as Backgammon: 19.2 units tall.
            SceneKit.MainCamera(new Vector3(0f, 0f, -10f), 9.6f);

            #region Sheet
            // 16 high at the origin: y -8 to 8, the whole sheet.
            Box("InsideChecker", "B_InsideChecker", new Vector3(0f, 0f, 0f), new Vector2(10f, 16f));
            // Height 3 around y 2.5 gives y 1 to 4. The yellow ground mirrors it at -4 to -1.
            Box("GroundGreen", BallController.TAG_GROUND_GREEN, new Vector3(0f, 2.5f, 0f), new Vector2(10f, 3f));
            Box("GroundYellow", BallController.TAG_GROUND_YELLOW, new Vector3(0f, -2.5f, 0f), new Vector2(10f, 3f));
            // Each zone is 4 high, so -6 gives y -8 to -4 and 6 gives 4 to 8. Nothing covers y -1
            // to 1.
            Zone("GreenZone", OpponentZone.EZoneType.Green, new Vector3(0f, -6f, 0f));
            Zone("YellowZone", OpponentZone.EZoneType.Yellow, new Vector3(0f, 6f, 0f));
            #endregion

            #region Prefabs
            GameObject prefabs = SceneKit.Object("Prefabs");
            // Kept inactive so the templates take no part in play; GameController gets them as
            // prefabs.
            prefabs.SetActive(false);
            // Radius 0.5 makes each ball one unit wide, or 100 pixels.
            GameObject greenBall = Ball("BallGreen", BallController.TAG_BALL_GREEN, new Color(0.2f, 0.8f, 0.2f, 1f), prefabs);
            GameObject yellowBall = Ball("BallYellow", BallController.TAG_BALL_YELLOW, new Color(1f, 0.9f, 0.1f, 1f), prefabs);
            GameObject greenIcon = SceneKit.Object("GreenBallIcon", prefabs, typeof(RectTransform), typeof(Image));
            GameObject yellowIcon = SceneKit.Object("YellowBallIcon", prefabs, typeof(RectTransform), typeof(Image));
            greenIcon.GetComponent<Image>().sprite = SceneKit.Sprite();
            yellowIcon.GetComponent<Image>().sprite = SceneKit.Sprite();
            #endregion

            GameController controller = SceneKit.Object("GameController").AddComponent<GameController>();
            controller.greenPrefab = greenBall;
            controller.yellowPrefab = yellowBall;
            // Read each time the scene is built, so a change to the variable counts at the next
            // build.
            controller.testConfig = TestConfigFromEnvironment();

            #region Canvas
            GameObject canvas = SceneKit.Object("Canvas", null, typeof(RectTransform));
            UIController ui = canvas.AddComponent<UIController>();
            // The corners sit 100 short of the half-size 540 x 960 on each side.
            ui.TopLeft = Corner("TopLeft", canvas, new Vector3(-440f, 860f, 0f));
            ui.TopRight = Corner("TopRight", canvas, new Vector3(440f, 860f, 0f));
            ui.BottomLeft = Corner("BottomLeft", canvas, new Vector3(-440f, -860f, 0f));
            ui.BottomRight = Corner("BottomRight", canvas, new Vector3(440f, -860f, 0f));
            ui.greenUISlot = SceneKit.Object("GreenSlot", canvas, typeof(RectTransform)).GetComponent<RectTransform>();
            ui.yellowUISlot = SceneKit.Object("YellowSlot", canvas, typeof(RectTransform)).GetComponent<RectTransform>();
            ui.greenUIElement = greenIcon;
            ui.yellowUIElement = yellowIcon;
            ui.GreenText = SceneKit.Text("GreenText", canvas);
            // These tags are the only mark on the score texts besides their names.
            ui.GreenText.gameObject.tag = "B_ScoreGreen";
            ui.YellowText = SceneKit.Text("YellowText", canvas);
            ui.YellowText.gameObject.tag = "B_ScoreYellow";
            SceneKit.Set(ui, "_gameStateText", SceneKit.Text("GameStateText", canvas));

            // The three field names must match UIController's own names exactly.
            GameObject winLose = SceneKit.ResultPanel(canvas, ui, "_winScore", "_lostScore", "_drawScore");

            AnimatedButton playAgain = SceneKit.Button("PlayAgainButton", winLose);
            playAgain.onClick.AddListener(playAgain.gameObject.AddComponent<PlayAgain>().RestartGame);
            winLose.SetActive(false);

            SceneKit.QuitButton(canvas);
            #endregion
        }

        private static TestConfig TestConfigFromEnvironment()
        {
            string json = Environment.GetEnvironmentVariable(TestConfigVariable);
            // An empty variable counts as unset and gives a default TestConfig. Fields missing
            // from the JSON keep their defaults.
            return string.IsNullOrEmpty(json) ? new TestConfig() : JsonUtility.FromJson<TestConfig>(json);
        }

        private static BoxCollider2D Box(string name, string tag, Vector3 position, Vector2 size)
        {
            GameObject go = SceneKit.Object(name);
            go.tag = tag;
            go.transform.position = position;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            // All floors are triggers, so they sense the balls without stopping them.
            box.isTrigger = true;
            return box;
        }

        private static void Zone(string name, OpponentZone.EZoneType type, Vector3 position)
        {
            // Zones stay untagged; their OpponentZone component is what marks them.
            GameObject go = Box(name, "Untagged", position, new Vector2(10f, 4f)).gameObject;
            GameObject danger = SceneKit.Object("DangerZone", go, typeof(SpriteRenderer));
            SpriteRenderer sprite = danger.GetComponent<SpriteRenderer>();
            sprite.sprite = SceneKit.Sprite();
            // Starts fully transparent; FadeInAndOut fades it with a one-second Duration.
            sprite.color = new Color(1f, 0f, 0f, 0f);
            danger.AddComponent<FadeInAndOut>().Duration = 1f;
            OpponentZone zone = go.AddComponent<OpponentZone>();
            zone.ZoneType = type;
            zone.DangerZone = danger;
        }

        private static GameObject Ball(string name, string tag, Color color, GameObject holder)
        {
            GameObject ball = SceneKit.Object(name, holder);
            ball.tag = tag;
            SpriteRenderer sprite = ball.AddComponent<SpriteRenderer>();
            sprite.sprite = SceneKit.Sprite();
            sprite.color = color;
            Rigidbody2D body = ball.AddComponent<Rigidbody2D>();
            // The sheet is seen from above, so balls must not fall. Drag 2 slows them to a stop.
            body.gravityScale = 0f;
            body.drag = 2f;
            ball.AddComponent<CircleCollider2D>().radius = 0.5f;
            ball.AddComponent<BallController>();
            ball.AddComponent<RecorderController>();
            // A child with an Animator, found by its name "Glove".
            SceneKit.Object("Glove", ball, typeof(Animator));
            return ball;
        }

        private static GameObject Corner(string name, GameObject canvas, Vector3 position)
        {
            GameObject corner = SceneKit.Object(name, canvas, typeof(RectTransform));
            corner.transform.localPosition = position;
            return corner;
        }
    }
}
