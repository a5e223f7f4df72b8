using UnityEngine;

namespace Assets.Common.Scripts
{
    /// <summary>
    /// Base of every game's controller: registers with the bridge, takes the message that opened
    /// the scene and sends the game's moves and results to the phone app.
    /// </summary>
    public abstract class BaseGameController : MonoBehaviour
    {
        protected UnityJavaBridge _unityJavaBridgeScript;

        #region UnityCallbacks
        /// <summary>
        /// Hands the opening message to InitGame, so that it runs before the controller's Start.
        /// </summary>
        public virtual void Awake()
        {
            GameObject go = GameObject.Find("UnityJavaBridge");
            if (go == null)
                return;

            _unityJavaBridgeScript = go.GetComponent<UnityJavaBridge>();
            _unityJavaBridgeScript.RegisterGameController(this);

            UnityJavaBridge.Message message = _unityJavaBridgeScript.initMessage;
            InitGame(message.data, message.turn, message.boolean_extra, message);
        }

        protected virtual void Start()
        {
        }
        #endregion

        #region FromJava
        public abstract void InitGame(string data, int turn, bool simulateMove, UnityJavaBridge.Message message);

        public abstract void FinishGame(UnityJavaBridge.GameState state, string data, UnityJavaBridge.Message message);

        public virtual void OpponentMessage(string message)
        {
        }

        public virtual void PlayerMessage(string message)
        {
        }
        #endregion

        #region ToJava
        /// <summary>
        /// A finished turn; the first one after a scene-reloading restart goes as a new game.
        /// </summary>
        public void PlayerMove(string data)
        {
            if (_unityJavaBridgeScript.PlayAgainPressed)
                PlayAgain(data);
            else
                _unityJavaBridgeScript.PlayerMove(data);
        }

        public void PlayAgain(string data)
        {
            _unityJavaBridgeScript.PlayAgain(data);
        }

        public void GameFinished(UnityJavaBridge.GameState state, string data)
        {
            _unityJavaBridgeScript.GameFinished(state, data);
        }

        public void ReplayFinished()
        {
            _unityJavaBridgeScript.ReplayFinished();
        }

        public void LockUser()
        {
            _unityJavaBridgeScript.LockUser();
        }
        #endregion
    }
}
