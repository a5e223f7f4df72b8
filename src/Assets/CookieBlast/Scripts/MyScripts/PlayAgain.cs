using System;
using Assets.Common.Scripts;
using Assets.CookieBlast.Scripts.Utils;
using UnityEngine;

namespace Assets.CookieBlast.Scripts.MyScripts {
    public class PlayAgain : MonoBehaviour
    {
        public SceneTransition toReloadScene;
        
        /// <summary>
        /// Resets the host message to an opening with no data, turn 1 and creator 1, so the next
        /// InitGame starts on this player's turn as red.
        /// </summary>
        public void RestartGame()
        {
            var _unityJavaBridge = UnityEngine.GameObject.Find("UnityJavaBridge").GetComponent<UnityJavaBridge>();
            _unityJavaBridge.initMessage.data = String.Empty;
            _unityJavaBridge.initMessage.boolean_extra = false;
            _unityJavaBridge.initMessage.command = UnityJavaBridge.TAG_COMMAND_OPEN_GAME;
            _unityJavaBridge.initMessage.creator = 1;
            _unityJavaBridge.initMessage.turn = 1;
            _unityJavaBridge.PlayAgainPressed = true;
            AudioManager.instance.ButtonClickAudio();
            toReloadScene.PerformTransition();

            var _board = GameObject.Find("Board").GetComponent<Board>();
            // Clears simulation and loaded data so the reloaded level holds nothing from the
            // previous match.
            _board.ClearSimulationData();
            GameEngine.Instance.ClearLoadedData();
            LevelLoader.instance.LoadLevel(true);

        }
    }
}
