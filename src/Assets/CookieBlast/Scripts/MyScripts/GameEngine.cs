/*
 * Drives one turn-based match on the board: it keeps the game state and the state to enter next,
 * and turns a saved move into board data. The Java bridge hands over a message and a data string
 * through InitGame or FinishGame. Empty data on the player's own turn starts live play, while any
 * other data sets REPLAYING and records the state to enter after the replay. LoadData parses the
 * string into lists and keys, and SetLoadedData pushes the keys and target counts onto the Board
 * and LevelLoader. PrepareData writes the same pipe-separated format, and ClearLoadedData resets
 * it between games.
 */
using System;
using System.Collections.Generic;
using Assets.Common.Scripts;

namespace Assets.CookieBlast.Scripts.MyScripts
{
    using SmartLocalization;
    using System.Text;
    
    public class GameEngine : BaseGameController
    {
        /// <summary>
        /// Singleton set in Awake; other scripts reach the running engine through it.
        /// </summary>
        public static GameEngine Instance = null;

        public Board Board;
        
        public PLAYER_COLOR PlayerColor;
        
        /// <summary>
        /// The state shown now; NextState is only recorded here and is the state to enter once a
        /// replay ends.
        /// </summary>
        public GAME_STATE GameState;
        public GAME_STATE NextState;
        /// <summary>
        /// Filled by appending in LoadData, unlike the other lists, which are replaced;
        /// ClearLoadedData resets it to an empty list.
        /// </summary>
        public List<string> WillRandomGeneratedItem;
        public List<string> LastBoardItemsData;
        public List<string> InitialBoardItemsData;
        public List<string> InitialWaffleLayerData;
        /// <summary>
        /// The move and target fields are kept as the raw text from the data string and parsed only
        /// in SetLoadedData.
        /// </summary>
        public string TouchedItemKey;
        public string SwappedItemKey;
        public string Target1Left;
        public string Target2Left;
        
        public bool SimulateOpponentMove;

        /// <summary>
        /// Set in Start once the board exists; InitGame applies loaded data at once only when this
        /// is true.
        /// </summary>
        public bool IsGameOpen;
        public bool IsDataLoaded;

        private UnityJavaBridge _unityJavaBridge;

        public bool StartFinished { get; set; }
        private void Awake()
        {
            // The first instance becomes the singleton, and any later copy destroys its own
            // GameObject.
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
            _unityJavaBridge = UnityEngine.GameObject.Find("UnityJavaBridge").GetComponent<UnityJavaBridge>();
            base.Awake();
        }

        private void Start()
        {
            base.Start();

            // The board is started before IsGameOpen is set, so the GetNode calls in SetLoadedData
            // find nodes. If InitGame ran before Start, its data was parsed but not applied, and
            // the replay check below applies it here.
            Board.StartBoard();
            IsGameOpen = true;
            if (Instance.GameState == GAME_STATE.REPLAYING)
            {
                SetLoadedData();
            }

            StartFinished = true;
        }
        
        public override void InitGame(string data, int turn, bool simulateMove, UnityJavaBridge.Message message)
        {
            // Creator 0 plays blue and 1 plays red; any other value leaves PlayerColor unchanged.
            switch (message.creator)
            {
                 case 0:
                    PlayerColor = PLAYER_COLOR.BLUE;
                     break;
                 case 1:
                     PlayerColor = PLAYER_COLOR.RED;
                     break;
                }
            
            // Empty data means no earlier move to show, so it is live play only when the message
            // gives this player the turn.
            if (data == string.Empty && message.turn == UnityJavaBridge.TAG_TURN_MY_TURN)
            {
                SetGameState(GAME_STATE.MY_TURN);
            }
            else if (data != string.Empty)
            {
                SetGameState(GAME_STATE.REPLAYING);
                // Opening a game replays the opponent's last move, then hands the turn to whoever
                // the message names.
                if (message.command.Equals(UnityJavaBridge.TAG_COMMAND_OPEN_GAME))
                {
                    switch (message.turn)
                    {
                        case UnityJavaBridge.TAG_TURN_OPPONENT_TURN:
                            SetNextGameState(GAME_STATE.OPPONENT_TURN);
                            break;
                        case UnityJavaBridge.TAG_TURN_MY_TURN:
                            SetNextGameState(GAME_STATE.MY_TURN);
                            break;
                    } 
                }
                else if (message.command.Equals(UnityJavaBridge.TAG_COMMAND_GAME_FINISHED))
                {
                    switch (message.game_state)
                    {
                        case "win":
                            SetNextGameState(GAME_STATE.WIN);
                            break;
                        case "lose":
                            SetNextGameState(GAME_STATE.LOSE);
                            break;
                        case "draw":
                            SetNextGameState(GAME_STATE.DRAW);
                            break;
                    }
                }
            }
            else
            {
                UnityEngine.Debug.Log(("Should not be here. It cannot be Turn=0 and data=null"));
            }

            if (data != string.Empty)
            {
                LoadData(data);
                
                if (IsGameOpen)
                {
                    // Simulation data is cleared before the new keys and targets are put on the
                    // board.
                    Board.ClearSimulationData();
                    SetLoadedData();
                }
            }
        }

        public void SetGameState(GAME_STATE state)
        {
            GameState = state;
            switch (state)
            {
                    case GAME_STATE.MY_TURN:
                        // Entering the player's own turn also calls Board.HelpWaffle, which no
                        // other state does.
                        Board.UITop.SetGameStateText(LanguageManager.Instance.GetTextValue("Blast cookies"));
                        Board.HelpWaffle();
                        break;
                    case GAME_STATE.OPPONENT_TURN:
                        var opponentName = _unityJavaBridgeScript.initMessage.opponent_name;
                        var translatedText = LanguageManager.Instance.GetTextValue("Waiting for :name's move!");
                        // The translated text carries a ":name" placeholder that is replaced with
                        // the opponent's name.
                        translatedText = translatedText.Replace(":name", opponentName);
                        Board.UITop.SetGameStateText(translatedText);
                        break;
                    case GAME_STATE.REPLAYING:
                        Board.UITop.SetGameStateText(LanguageManager.Instance.GetTextValue("Replaying..."));
                        break;
                    case GAME_STATE.WIN:
                    // All three end states clear the status text.
                    case GAME_STATE.LOSE:
                    case GAME_STATE.DRAW:
                        Board.UITop.SetGameStateText(string.Empty);
                        break;
            }
        }

        public void SetNextGameState(GAME_STATE state)
        {
            NextState = state;
        }

        /// <summary>
        /// Follows the same steps as InitGame, except that non-empty data always takes its next
        /// state from message.game_state, whatever the command.
        /// </summary>
        public override void FinishGame(UnityJavaBridge.GameState state, string data, UnityJavaBridge.Message message)
        {
            switch (message.creator)
            {
                 case 0:
                    PlayerColor = PLAYER_COLOR.BLUE;
                     break;
                 case 1:
                     PlayerColor = PLAYER_COLOR.RED;
                     break;
            }
            
            if (data == string.Empty && message.turn == UnityJavaBridge.TAG_TURN_MY_TURN)
            {
                SetGameState(GAME_STATE.MY_TURN);
            }
            else if (data != string.Empty)
            {
                SetGameState(GAME_STATE.REPLAYING);
                switch (message.game_state)
                {
                    case "win":
                        SetNextGameState(GAME_STATE.WIN);
                        break;
                    case "lose":
                        SetNextGameState(GAME_STATE.LOSE);
                        break;
                    case "draw":
                        SetNextGameState(GAME_STATE.DRAW);
                        break;
                }
            }
            else
            {
                UnityEngine.Debug.Log(("Should not be here. It cannot be Turn=0 and data=null"));
            }
            if (data != string.Empty)
            {
                LoadData(data);
                
                if (IsGameOpen)
                {
                    Board.ClearSimulationData();
                    SetLoadedData();
                }
            }
        }

        /// <summary>
        /// Needs LoadData to have set all four strings to integer text, and the two keys must be
        /// valid board node keys. Both targets go to the Board and to LevelLoader, so the two stay
        /// in step.
        /// </summary>
        private void SetLoadedData()
        {
            Board.touchedItem = Board.GetNode(int.Parse(TouchedItemKey)).item;
            Board.swappedItem = Board.GetNode(int.Parse(SwappedItemKey)).item;
            Board.target1Left = Int32.Parse(Target1Left);
            Board.target2Left = Int32.Parse(Target2Left);
            LevelLoader.instance.target1Amount = Int32.Parse(Target1Left);
            LevelLoader.instance.target2Amount = Int32.Parse(Target2Left);
        }

        public void ClearLoadedData()
        {
            
            // Fresh empty lists are used rather than null, so the next LoadData can append to
            // WillRandomGeneratedItem.
            InitialBoardItemsData = new List<string>();
            LastBoardItemsData = new List<string>();
            InitialWaffleLayerData = new List<string>();
            WillRandomGeneratedItem = new List<string>();
            TouchedItemKey = null;
            SwappedItemKey = null;
            Target1Left = null;
            Target2Left = null;
            IsDataLoaded = false;
        }

        private void LoadData(string data)
        {
            // Layout: field 0 holds the tag count N, fields 1..N hold tag names, and fields
            // N+1..2N hold their values in the same order.
            var fields = data.Split('|');

            var numberOfTags = int.Parse(fields[0]);
            for (int i = 1; i <= numberOfTags; i++)
            {
                // The value sits N places after its tag. For N = 8, tag "ibd" at fields[1] reads
                // fields[9], and "t2l" at fields[8] reads fields[16].
                var values = fields[i + numberOfTags];
                // Unknown tags are skipped, and tags that are absent leave the old value in place.
                switch (fields[i])
                {
                    case "ibd":
                        InitialBoardItemsData = new List<string>(values.Split(','));
                        break;
                    case "lbd":
                        LastBoardItemsData = new List<string>(values.Split(','));
                        break;
                    case "iwd":
                        InitialWaffleLayerData = new List<string>(values.Split(','));
                        break;
                    case "rgid":
                        WillRandomGeneratedItem.AddRange(values.Split(','));
                        break;
                    case "tik":
                        TouchedItemKey = values;
                        break;
                    case "sik":
                        SwappedItemKey = values;
                        break;
                    case "t1l":
                        Target1Left = values;
                        break;
                    case "t2l":
                        Target2Left = values;
                        break;
                }

            }

            IsDataLoaded = true;
        }

        public string PrepareData(string initialBoardData, string lastBoardData, string initialWaffleLayerData, string randomGeneratedItemsData, int touchedItemKey, int swappedItemKey, int initTarget1Left, int initTarget2Left)
        {
            var data = new StringBuilder();
            
            // The 8 must equal the number of tags appended below, and the values must follow in
            // the same order, for LoadData to pair them. Values must not contain '|', and the list
            // strings are expected to be comma-joined, because LoadData splits them on ','.
            data.Append(8);
            data.Append("|");
            data.Append("ibd");
            data.Append("|");
            data.Append("lbd");
            data.Append("|");
            data.Append("iwd");
            data.Append("|");
            data.Append("rgid");
            data.Append("|");
            data.Append("tik");
            data.Append("|");
            data.Append("sik");
            data.Append("|");
            data.Append("t1l");
            data.Append("|");
            data.Append("t2l");
            data.Append("|");
            data.Append(initialBoardData); 
            data.Append("|");
            data.Append(lastBoardData);
            data.Append("|");
            data.Append(initialWaffleLayerData);
            data.Append("|");
            data.Append(randomGeneratedItemsData);
            data.Append("|");
            data.Append(touchedItemKey);
            data.Append("|");
            data.Append(swappedItemKey);
            data.Append("|");
            data.Append(initTarget1Left);
            data.Append("|");
            data.Append(initTarget2Left);

            return data.ToString();
        }
        
        public override void OpponentMessage(string message)
        {
        }

        public override void PlayerMessage(string message)
        {
        }
    }
    }
