/*
 * Resets the Java bridge's start message to a new game with empty data where this player has the
 * turn, and marks that Play Again was pressed. It then reloads the scene, clears the board's
 * simulation data and the engine's loaded data, and loads the level again.
 */
using System;
using Assets.Common.Scripts;
using Assets.CookieBlast.Scripts.Utils;
using UnityEngine;

namespace Assets.CookieBlast.Scripts.MyScripts {
    public class PlayAgain : MonoBehaviour
    {
        public SceneTransition toReloadScene;
        
        public void RestartGame()
        {
            var unityJavaBridge = UnityEngine.GameObject.Find("UnityJavaBridge").GetComponent<UnityJavaBridge>();
            // Empty data together with TAG_TURN_MY_TURN makes InitGame enter MY_TURN with no
            // replay, and creator 1 makes the player red.
            unityJavaBridge.initMessage.data = String.Empty;
            unityJavaBridge.initMessage.boolean_extra = false;
            unityJavaBridge.initMessage.command = UnityJavaBridge.TAG_COMMAND_OPEN_GAME;
            unityJavaBridge.initMessage.creator = 1;
            unityJavaBridge.initMessage.turn = UnityJavaBridge.TAG_TURN_MY_TURN;
            unityJavaBridge.PlayAgainPressed = true;
            AudioManager.instance.ButtonClickAudio();
            toReloadScene.PerformTransition();

            var board = GameObject.Find("Board").GetComponent<Board>();
            // Clears the board's simulation data and the engine's stored data before
            // LoadLevel(true), so nothing from the last match carries into the new level.
            board.ClearSimulationData();
            GameEngine.Instance.ClearLoadedData();
            LevelLoader.instance.LoadLevel(true);

        }
    }
}
