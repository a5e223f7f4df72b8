/*
 * Restarts a game from the UI. RestartGame resets the shared bridge's init message (data cleared,
 * creator 1, the user's turn) and then calls the engine's Restart. The bridge is looked up in
 * Start, so RestartGame must not run before Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.Common.Scripts;
using SmartLocalization;

namespace Assets.Backgammon.Scripts
{
    public class PlayAgain : MonoBehaviour
    {
        #region Privates
        private UnityJavaBridge _unityJavaBridgeScript;
        #endregion

        #region UnityCallbacks
        private void Start()
        {
            _unityJavaBridgeScript = GameObject.Find("UnityJavaBridge").GetComponent<UnityJavaBridge>();
        }

        private void Update()
        {
            
        }
        #endregion
        
        public void RestartGame()
        {
            _unityJavaBridgeScript.initMessage.data = null;
            _unityJavaBridgeScript.initMessage.creator = 1;
            _unityJavaBridgeScript.initMessage.turn = UnityJavaBridge.TAG_TURN_MY_TURN;
            GameEngine.Instance.Restart();
        }
    }
}
