/*
 * Restarts curling as a new local game from the result panel. It resets GameController, clears the
 * bridge's incoming move data, makes this player the creator with the first turn, sets both base
 * scores to zero, starts the game and hides the win/lose panel.
 */
using Assets.Curling.Scripts.Controllers;
using UnityEngine;

namespace Assets.Curling.Scripts
{
    public class PlayAgain : MonoBehaviour
    {
        private GameController _gameControllerScript;
        private Common.Scripts.UnityJavaBridge _unityJavaBridgeScript;
        private UIController _uiControllerScript;

        void Start()
        {
            _gameControllerScript = GameObject.Find("GameController").GetComponent<GameController>();
            _unityJavaBridgeScript = GameObject.Find("UnityJavaBridge").GetComponent<Common.Scripts.UnityJavaBridge>();
            _uiControllerScript = GameObject.Find("Canvas").GetComponent<UIController>();
        }

        void Update()
        {

        }

        public void RestartGame()
        {
            _gameControllerScript.Restart();
            // With data null and creator 1, any later read of the init message finds no opponent
            // moves and this side as creator.
            _unityJavaBridgeScript.initMessage.data = null;
            _unityJavaBridgeScript.initMessage.creator = 1;
            _gameControllerScript.isMyTurn = true;
            _gameControllerScript.ShouldPlayAgain = true;
            _gameControllerScript.ChangeGameState(GameState.MyTurn);
            _gameControllerScript.BaseScoreGreen = 0;
            _gameControllerScript.BaseScoreYellow = 0;
            _gameControllerScript.startGame();
            _uiControllerScript.SetActiveWinLosePanel(false);
        }
    }
}
