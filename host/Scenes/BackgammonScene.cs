/*
 * Builds the Backgammon scene in code: a camera, and a canvas with its texts, banners and win/lose
 * panels. Then come the 24 points with their helpers, the hit and collect lanes, four dice and the
 * roll button, and inactive checker templates. Last, a GameEngine is handed every one of these.
 * Positions follow the layout in the class comment, with LanePosition as the one formula for the
 * points. Container fixes the scale that Checker divides by, so the two must change together.
 */
using System.Collections.Generic;
using Assets.Backgammon.Scripts;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// The Backgammon scene: what its scripts look up or bind. An orthographic camera sees the
    /// board whole (1 unit = 100 pixels, screen centre = world origin). Each point is 0.8 x 5
    /// units; the user moves from point 0 to 23 and bears off onto the collect lane below:
    ///   points 0-11 along the top, x = -4.4 + 0.8 i, y = 3.5: screen (100 + 80 i, 1310);
    ///   points 12-23 along the bottom, x = 4.4 - 0.8 (i - 12), y = -3.5: screen (1940 - 80 i, 610);
    ///   the user's collect lane at (0, -7.5): screen (540, 210); the opponent's at (0, 7.5);
    ///   the user's hit lane at (-1.2, 0), the opponent's at (1.2, 0), in the middle strip;
    ///   the roll button at (3.1, 0): screen (850, 960), beside the dice under DiceHolder.
    /// Every holder of checkers has only checkers as children: helpers live beside them.
    /// </summary>
    public static class BackgammonScene
    {
        /// <summary>
        /// World scale of each point; Checker divides by it so a checker stacked under a point
        /// comes out 0.7 units wide in world space.
        /// </summary>
        private static readonly Vector3 ContainerScale = new Vector3(0.8f, 5f, 1f);

        public static void Build()
        {
            // The class comment's screen figures put the screen centre at pixel (540, 960), so 9.6
            // units at 100 pixels a unit is half the 1920-pixel height.
            SceneKit.MainCamera(new Vector3(0f, 0f, -10f), 9.6f);

            #region Canvas
            GameObject canvas = SceneKit.Object("Canvas", null, typeof(RectTransform));
            UIController ui = canvas.AddComponent<UIController>();
            GameObject banner = SceneKit.Object("GameStateImage", canvas, typeof(RectTransform), typeof(Image));
            SceneKit.Set(ui, "_gameStateTextImage", banner.GetComponent<Image>());
            SceneKit.Set(ui, "_gameStateText", SceneKit.Text("GameStateText", canvas));
            SceneKit.Set(ui, "_opponentHitCountText", SceneKit.Text("OpponentHitCountText", canvas));
            SceneKit.Set(ui, "_userHitCountText", SceneKit.Text("UserHitCountText", canvas));
            Text rollText = SceneKit.Text("RollText", canvas);
            // Kept in a local because GameEngine also gets this text's GameObject at the end.
            SceneKit.Set(ui, "_rollDiceText", rollText);

            GameObject winLose = SceneKit.Object("WinLosePanel", canvas, typeof(RectTransform));
            GameObject winPanel = Panel("WinPanel", winLose, "You Won!");
            GameObject losePanel = Panel("LosePanel", winLose, "You Lost!");
            SceneKit.Set(ui, "_winLosePanel", winLose);
            SceneKit.Set(ui, "_winPanel", winPanel);
            SceneKit.Set(ui, "_losePanel", losePanel);
            // One ShareButton under each result panel, handed over as a two-element array.
            SceneKit.Set(ui, "_shareButtons", new[]
            {
                SceneKit.Object("ShareButton", winPanel, typeof(RectTransform)),
                SceneKit.Object("ShareButton", losePanel, typeof(RectTransform))
            });

            AnimatedButton playAgain = SceneKit.Button("PlayAgainButton", winLose);
            // PlayAgain lives on the button's own object, and its RestartGame becomes the click
            // listener.
            playAgain.onClick.AddListener(playAgain.gameObject.AddComponent<PlayAgain>().RestartGame);
            // Hidden only after its panels and button exist, so the whole result area starts off.
            winLose.SetActive(false);

            SceneKit.QuitButton(canvas);
            #endregion

            #region Board
            // These two lane-state sprites are shared by all 24 points and both collect lanes.
            Sprite possible = Engine.CreateSprite("LanePossible", Vector2.one);
            Sprite done = Engine.CreateSprite("LaneDone", Vector2.one);
            GameObject lanes = SceneKit.Object("Lanes");
            GameObject laneHelpers = SceneKit.Object("LaneHelpers");
            for (int i = 0; i < 24; i++)
            {
                // Worked example: point 5 sits at (-0.4, 3.5) and point 17 at (0.4, -3.5).
                GameObject lane = Container("Lane" + i, lanes, LanePosition(i));
                LaneController laneController = lane.AddComponent<LaneController>();
                laneController.LaneNo = i;
                // The helper goes under the separate LaneHelpers root, given the point's position
                // as its local position and left active, so the point's own children stay checkers
                // only.
                laneController.LaneHelper = Helper("Lane" + i + "Helper", laneHelpers, LanePosition(i), true);
                laneController.LanePossibleSprite = possible;
                laneController.LaneDoneSprite = done;
            }

            // Only the user's hit lane gets a tag. A checker stacked under a hit lane keeps its
            // point-sized local scale, so it shows 0.875 x 0.8 = 0.7 wide but 0.14 x 1.8 = 0.252
            // tall.
            GameObject hitLaneUser = Container("HitLaneUser", null, new Vector3(-1.2f, 0f, 0f), new Vector3(0.8f, 1.8f, 1f));
            hitLaneUser.tag = "HitLaneUser";
            hitLaneUser.AddComponent<HitLaneController>();
            GameObject hitLaneOpponent = Container("HitLaneOpponent", null, new Vector3(1.2f, 0f, 0f), new Vector3(0.8f, 1.8f, 1f));
            hitLaneOpponent.AddComponent<HitLaneController>();
            // With no parent the local position is the world position; this helper starts
            // inactive, at the user's hit lane x and at z -20.
            GameObject hitLaneHelper = Helper("HitLaneHelper", null, new Vector3(-1.2f, 0f, -20f));

            // With height 3 the collect lanes span y 6 to 9 and -6 to -9, just past the points,
            // which span 1 to 6 and -1 to -6.
            GameObject collectLaneUser = CollectLane("CollectLaneUser", new Vector3(0f, -7.5f, 0f), possible, done);
            GameObject collectLaneOpponent = CollectLane("CollectLaneOpponent", new Vector3(0f, 7.5f, 0f), possible, done);
            #endregion

            #region Dice
            Sprite[] faces = new Sprite[6];
            for (int i = 0; i < 6; i++)
                faces[i] = Engine.CreateSprite("Die" + (i + 1), Vector2.one);
            GameObject diceHolder = SceneKit.Object("DiceHolder");
            // The user's dice at x 2.7 and 3.5 flank the roll button at 3.1; the opponent's mirror
            // them on the left.
            GameObject die1 = Die("Die1", 1, new Vector3(2.7f, 0f, 0f), faces, diceHolder);
            GameObject die2 = Die("Die2", 2, new Vector3(3.5f, 0f, 0f), faces, diceHolder);
            GameObject opponentDie1 = Die("OpponentDie1", 1, new Vector3(-3.5f, 0f, 0f), faces, diceHolder);
            GameObject opponentDie2 = Die("OpponentDie2", 2, new Vector3(-2.7f, 0f, 0f), faces, diceHolder);

            GameObject rollButton = SceneKit.Object("RollButton", null, typeof(BoxCollider2D));
            // z -5 puts the button nearer the camera, at z -10, than the dice at z 0.
            rollButton.transform.position = new Vector3(3.1f, 0f, -5f);
            RollButtonScript rollButtonScript = rollButton.AddComponent<RollButtonScript>();
            // The button drives only the user's two dice.
            rollButtonScript.Die1Roller = die1.GetComponent<DieRoller>();
            rollButtonScript.Die2Roller = die2.GetComponent<DieRoller>();

            GameObject audioManager = SceneKit.Object("AudioManager", null, typeof(AudioSource));
            audioManager.AddComponent<AudioManagerBackgammon>();
            #endregion

            #region Prefabs
            GameObject prefabs = SceneKit.Object("Prefabs");
            // Deactivated before the two checker templates are added under it.
            prefabs.SetActive(false);
            GameObject blackChecker = Checker("BlackChecker", "Black Checker", GameColor.Black, prefabs);
            GameObject whiteChecker = Checker("WhiteChecker", "White Checker", GameColor.White, prefabs);
            #endregion

            GameEngine gameEngine = SceneKit.Object("GameEngine").AddComponent<GameEngine>();
            // The move lists start empty rather than null.
            gameEngine.AvailableMoves = new List<int>();
            gameEngine.PossibleLanes = new List<int>();
            gameEngine.AvailableMoveChecker = new List<int>();
            gameEngine.MyTurnInfo = new TurnInfo();
            gameEngine.Lanes = lanes;
            gameEngine.HitLaneUser = hitLaneUser;
            gameEngine.HitLaneOpponent = hitLaneOpponent;
            gameEngine.CollectLaneUser = collectLaneUser;
            gameEngine.CollectLaneOpponent = collectLaneOpponent;
            gameEngine.HitLaneHelper = hitLaneHelper;
            gameEngine.Die1 = die1;
            gameEngine.Die2 = die2;
            gameEngine.OpponentDie1 = opponentDie1;
            gameEngine.OpponentDie2 = opponentDie2;
            // Each die gets inactive helper children at its centre; only the user's dice also get
            // a HelperHalf.
            gameEngine.Die1Helper = Helper("Helper", die1, Vector3.zero);
            gameEngine.Die1HelperHalf = Helper("HelperHalf", die1, Vector3.zero);
            gameEngine.Die2Helper = Helper("Helper", die2, Vector3.zero);
            gameEngine.Die2HelperHalf = Helper("HelperHalf", die2, Vector3.zero);
            gameEngine.Die1HelperOpponent = Helper("Helper", opponentDie1, Vector3.zero);
            gameEngine.Die2HelperOpponent = Helper("Helper", opponentDie2, Vector3.zero);
            // The roll button's three helpers are likewise inactive children at its centre.
            gameEngine.RollButtonBackground = Helper("Background", rollButton, Vector3.zero);
            gameEngine.RollButtonDice = Helper("Dice", rollButton, Vector3.zero);
            gameEngine.RollButtonUserDice = Helper("UserDice", rollButton, Vector3.zero);
            gameEngine.RollText = rollText.gameObject;
            gameEngine.BlackCheckerPrefab = blackChecker;
            gameEngine.WhiteCheckerPrefab = whiteChecker;
        }

        /// <summary>
        /// The world centre of point i: 0-11 along the top from the left, 12-23 back along the
        /// bottom from the right.
        /// </summary>
        public static Vector3 LanePosition(int i)
        {
            // Worked values: i = 0 gives (-4.4, 3.5), i = 11 gives (4.4, 3.5), i = 12 gives (4.4,
            // -3.5) and i = 23 gives (-4.4, -3.5), so the path turns at the right edge.
            return i < 12 ? new Vector3(-4.4f + 0.8f * i, 3.5f, 0f) : new Vector3(4.4f - 0.8f * (i - 12), -3.5f, 0f);
        }

        /// <summary>
        /// A holder of checkers with a sprite of its size: the points stack their checkers in
        /// local units of that size.
        /// </summary>
        private static GameObject Container(string name, GameObject parent, Vector3 position, Vector3? scale = null)
        {
            GameObject go = SceneKit.Object(name, parent, typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite();
            go.transform.position = position;
            // Only the hit and collect lanes pass their own scale; every point uses
            // ContainerScale.
            go.transform.localScale = scale ?? ContainerScale;
            return go;
        }

        private static GameObject Helper(string name, GameObject parent, Vector3 localPosition, bool active = false)
        {
            GameObject go = SceneKit.Object(name, parent, typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite();
            // Local position: with a null parent this is the world position, and with a die or the
            // roll button it is an offset from that object.
            go.transform.localPosition = localPosition;
            // Inactive unless the caller asks otherwise; only the helpers of points and collect
            // lanes are built active.
            go.SetActive(active);
            return go;
        }

        private static GameObject CollectLane(string name, Vector3 position, Sprite possible, Sprite done)
        {
            GameObject lane = Container(name, null, position, new Vector3(0.8f, 3f, 1f));
            CollectLaneController controller = lane.AddComponent<CollectLaneController>();
            // The helper sits at the lane's x and y but z -20, at root level beside the lane
            // rather than under it, and takes the lane's scale.
            GameObject helper = Helper(name + "Helper", null, new Vector3(position.x, position.y, -20f), true);
            helper.transform.localScale = new Vector3(0.8f, 3f, 1f);
            controller.LaneHelper = helper;
            controller.LanePossibleSprite = possible;
            controller.LaneDoneSprite = done;
            return lane;
        }

        private static GameObject Die(string name, int dieNo, Vector3 position, Sprite[] faces, GameObject holder)
        {
            GameObject die = SceneKit.Object(name, holder, typeof(SpriteRenderer));
            die.transform.position = position;
            die.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            DieRoller roller = die.AddComponent<DieRoller>();
            roller.DieNo = dieNo;
            roller.SpriteRenderer = die.GetComponent<SpriteRenderer>();
            // Every die starts showing faces[0].
            roller.SpriteRenderer.sprite = faces[0];
            roller.DiceSprites = faces;
            return die;
        }

        /// <summary>
        /// A checker 0.7 units wide, in the local units of a point, with the collider that takes
        /// the user's touch.
        /// </summary>
        private static GameObject Checker(string name, string tag, GameColor color, GameObject holder)
        {
            GameObject checker = SceneKit.Object(name, holder, typeof(SpriteRenderer), typeof(CircleCollider2D));
            checker.tag = tag;
            checker.GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite();
            checker.GetComponent<SpriteRenderer>().color = color == GameColor.White ? Color.white : Color.black;
            // Divides out the point's scale: 0.7 / 0.8 = 0.875 and 0.7 / 5 = 0.14 locally, which
            // under a point give 0.7 by 0.7 world units.
            checker.transform.localScale = new Vector3(0.7f / ContainerScale.x, 0.7f / ContainerScale.y, 1f);
            checker.AddComponent<CheckerController>().Color = color;
            return checker;
        }

        private static GameObject Panel(string name, GameObject parent, string key)
        {
            GameObject panel = SceneKit.Object(name, parent, typeof(RectTransform));
            // The panel's Text child gets a LocalizedText keyed by the given English string, and
            // the panel starts inactive.
            SceneKit.Object("Text", panel, typeof(Text)).AddComponent<LocalizedText>().localizedKey = key;
            panel.SetActive(false);
            return panel;
        }
    }
}
