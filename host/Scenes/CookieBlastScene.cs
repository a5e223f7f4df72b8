using System.Collections.Generic;
using Assets.CookieBlast.Scripts;
using Assets.CookieBlast.Scripts.MyScripts;
using Assets.CookieBlast.Scripts.PlayScene;
using Assets.CookieBlast.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// The CookieBlast scene: what its scripts look up or bind. The level is a 7 x 7 board with
    /// two targets of 20; the Board builds its nodes Board/Node0 .. Board/Node48 (row n / 7,
    /// column n % 7), each holding an Item that takes the player's touch.
    /// </summary>
    public static class CookieBlastScene
    {
        public const string Name = "cookieblast";

        public static void Build()
        {
            LevelLoader level = SceneKit.Object("LevelLoader").AddComponent<LevelLoader>();
            level.width = 7;
            level.height = 7;
            level.target1 = 20;
            level.target2 = 20;
            SceneKit.Object("AudioManager", null, typeof(AudioManager));
            SceneKit.Object("Tutorial").AddComponent<PrintHere>().message = "CookieBlast";

            #region Canvas
            GameObject canvas = SceneKit.Object("Canvas", null, typeof(RectTransform));

            UITop top = SceneKit.Object("UITop", canvas, typeof(RectTransform)).AddComponent<UITop>();
            top.stateText = SceneKit.Text("StateText", top.gameObject);
            top.leftTargetText = SceneKit.Text("LeftTargetText", top.gameObject);
            top.rightTargetText = SceneKit.Text("RightTargetText", top.gameObject);

            UITargetPopup popup = SceneKit.Object("UITargetPopup", canvas, typeof(RectTransform)).AddComponent<UITargetPopup>();
            popup.TargetTitle = SceneKit.Text("TargetTitle", popup.gameObject);
            popup.Target1 = Target("Target1", popup.gameObject);
            popup.Target2 = Target("Target2", popup.gameObject);
            popup.Target3 = Target("Target3", popup.gameObject);
            popup.Target4 = Target("Target4", popup.gameObject);

            AnimatedButton playAgainButton = SceneKit.Button("PlayAgainButton", canvas);
            SceneTransition transition = playAgainButton.gameObject.AddComponent<SceneTransition>();
            transition.scene = Name;
            PlayAgain playAgain = playAgainButton.gameObject.AddComponent<PlayAgain>();
            playAgain.toReloadScene = transition;
            playAgainButton.onClick.AddListener(playAgain.RestartGame);

            SceneKit.QuitButton(canvas);
            #endregion

            Board board = SceneKit.Object("Board").AddComponent<Board>();
            board.UITop = top;

            GameEngine engine = SceneKit.Object("GameEngine").AddComponent<GameEngine>();
            engine.Board = board;
            // Unity's serializer leaves a serialized list empty, never null.
            engine.WillRandomGeneratedItem = new List<string>();
            engine.LastBoardItemsData = new List<string>();
            engine.InitialBoardItemsData = new List<string>();
            engine.InitialWaffleLayerData = new List<string>();
        }

        /// <summary>
        /// A target of the popup: the cookie the player collects.
        /// </summary>
        private static GameObject Target(string name, GameObject popup)
        {
            GameObject target = SceneKit.Object(name, popup, typeof(RectTransform), typeof(Image));
            target.GetComponent<Image>().sprite = SceneKit.Sprite();
            return target;
        }
    }
}
