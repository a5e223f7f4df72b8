using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Common.Scripts
{
    /// <summary>
    /// The link to the phone app: takes its messages, opens the game that a message names or
    /// hands the message to the running game, and sends the games' moves and results back.
    /// </summary>
    public class UnityJavaBridge : MonoBehaviour
    {
        #region Constants
        public const string TAG_COMMAND_OPEN_GAME = "open_game";
        public const string TAG_COMMAND_GAME_FINISHED = "game_finished";
        public const int TAG_TURN_MY_TURN = 1;
        public const int TAG_TURN_OPPONENT_TURN = 0;

        private const string TAG_COMMAND_PLAYER_MOVE = "player_move";
        private const string TAG_COMMAND_PLAY_AGAIN = "play_again";
        private const string TAG_COMMAND_REPLAY_FINISHED = "replay_finished";
        private const string TAG_COMMAND_LOCK_USER = "lock_user";
        private const string TAG_COMMAND_QUIT_GAME = "quit_game";
        #endregion

        public enum GameState
        {
            Win,
            Lose,
            Draw
        }

        /// <summary>
        /// A message of the phone app, or one sent to it.
        /// </summary>
        [Serializable]
        public class Message
        {
            public bool boolean_extra;
            public string command;
            public string game;
            public string game_state;
            public string opponent_name;
            public string data;
            public int creator;
            public int turn;
            public bool switch_game;
            public bool share_active;
        }

        public static UnityJavaBridge Instance;

        /// <summary>
        /// The last message received; the games read it when their scene opens.
        /// </summary>
        public Message initMessage;

        /// <summary>
        /// Set by a restart that reloads its scene: the next move is sent as a new game.
        /// </summary>
        public bool PlayAgainPressed;

        #region Privates
        private BaseGameController _gameController;
        private string _openGame;
        #endregion

        #region UnityCallbacks
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }
        #endregion

        #region FromJava
        /// <summary>
        /// Opens the game that the message names, or hands the message to that game's controller
        /// when it is already running and the message doesn't ask for a switch.
        /// </summary>
        public void FromJava(string json)
        {
            Debug.Log("From Java: " + json);
            initMessage = JsonUtility.FromJson<Message>(json);

            if (_gameController != null && _openGame == initMessage.game && !initMessage.switch_game)
            {
                if (initMessage.command == TAG_COMMAND_GAME_FINISHED)
                    FinishGame(ToGameState(initMessage.game_state), initMessage.data, initMessage);
                else
                    _gameController.InitGame(initMessage.data, initMessage.turn, initMessage.boolean_extra, initMessage);
                return;
            }

            _gameController = null;
            _openGame = initMessage.game;
            SceneManager.LoadScene(initMessage.game);
        }

        /// <summary>
        /// Called by each game's controller when its scene opens.
        /// </summary>
        public void RegisterGameController(BaseGameController gameController)
        {
            _gameController = gameController;
        }

        public void FinishGame(GameState state, string data, Message message)
        {
            _gameController.FinishGame(state, data, message);
        }

        private static GameState ToGameState(string gameState)
        {
            return gameState == "win" ? GameState.Win : (gameState == "lose" ? GameState.Lose : GameState.Draw);
        }
        #endregion

        #region ToJava
        public void PlayerMove(string data)
        {
            SendToJava(TAG_COMMAND_PLAYER_MOVE, data, null);
        }

        public void PlayAgain(string data)
        {
            PlayAgainPressed = false;
            SendToJava(TAG_COMMAND_PLAY_AGAIN, data, null);
        }

        public void GameFinished(GameState state, string data)
        {
            SendToJava(TAG_COMMAND_GAME_FINISHED, data, state.ToString().ToLower());
        }

        public void ReplayFinished()
        {
            SendToJava(TAG_COMMAND_REPLAY_FINISHED, null, null);
        }

        public void LockUser()
        {
            SendToJava(TAG_COMMAND_LOCK_USER, null, null);
        }

        public void QuitGame()
        {
            SendToJava(TAG_COMMAND_QUIT_GAME, null, null);
            Application.Quit();
        }

        /// <summary>
        /// Sends a message to the phone app, here its stand-in: a move's data goes to its data base.
        /// </summary>
        private void SendToJava(string command, string data, string gameState)
        {
            Message message = new Message
            {
                command = command,
                game = initMessage != null ? initMessage.game : null,
                game_state = gameState,
                data = data
            };
            Debug.Log("To Java: " + JsonUtility.ToJson(message));

            if (data != null)
                JavaEmulator.Instance.WriteDataToDB(data);
        }
        #endregion
    }
}
