/*
 * Plays CookieBlast turns through the host and checks how a move is packed into data and replayed
 * from it. OpponentMove builds the pipe-separated data a move travels in: a tag count, the tag
 * names, then one value per tag in the same order, so the engine can be fed a known board. Tests
 * open the scene with that data or with none, click board items by node path, and push host
 * messages through Send. They then read back the board with BoardTypes, GameEngine state, UI
 * texts, the log and the data file the engine writes.
 */
using System.Linq;
using Assets.Common.Scripts;
using Assets.CookieBlast.Scripts.MyScripts;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Item = Assets.CookieBlast.Scripts.Item;
using LevelLoader = Assets.CookieBlast.Scripts.LevelLoader;

namespace Tests
{
    /// <summary>
    /// CookieBlast through the host: the 7 x 7 board of the scene, nodes Board/Node0 .. Node48.
    /// </summary>
    public class CookieBlastTests
    {
        /// <summary>
        /// Nodes Node0 to Node48 of the 7 x 7 board.
        /// </summary>
        private const int Cells = 49;

        /// <summary>
        /// A packed move on a board of plain cookies, COOKIE_1 (3) everywhere but node 0 with
        /// COOKIE_2 (7): the opponent swapped nodes 0 and 1 and has 12 and 4 targets left.
        /// </summary>
        private static string OpponentMove(string rgid = "", string extraTag = null)
        {
            // before holds 3 on every node except node 0, which holds 7. after moves the 7 to node
            // 1, as a swap of nodes 0 and 1 would leave it.
            string[] before = Enumerable.Repeat("3", Cells).ToArray();
            before[0] = "7";
            string[] after = (string[])before.Clone();
            after[0] = "3";
            after[1] = "7";
            // One zero per cell fills the third board-sized value.
            string waffles = string.Join(",", Enumerable.Repeat("0", Cells));
            string tags = "ibd|lbd|iwd|rgid|tik|sik|t1l|t2l";
            // Values follow tag order: board before, board after, zeros, the rgid text, then 0, 1,
            // 12 and 4. The tests find these last four in TouchedItemKey, SwappedItemKey,
            // Target1Left and Target2Left.
            string values = string.Join(",", before) + "|" + string.Join(",", after) + "|" + waffles + "|" + rgid + "|0|1|12|4";
            // With extraTag the count becomes 9, the extra tag is listed first and its value junk
            // comes first among the values. The known fields must still be read by name past it.
            return extraTag == null ? "8|" + tags + "|" + values : "9|" + extraTag + "|" + tags + "|junk|" + values;
        }

        private static string Text(string path)
        {
            return Engine.Find(path).GetComponent<Text>().text;
        }

        private static int[] BoardTypes()
        {
            // Reads each node's Item type as an int, in node order, so it can be compared with a
            // packed board string.
            return Enumerable.Range(0, Cells).Select(i => (int)Engine.Find("Board/Node" + i + "/Item").GetComponent<Item>().type).ToArray();
        }

        private static void Send(string command, string data, string gameState = "win", int turn = 0)
        {
            // Builds the message the platform side would send and hands it to FromJava as JSON,
            // the same entry point a real host message uses; creator 0 and opponent Ann are fixed.
            UnityJavaBridge.Message message = new UnityJavaBridge.Message
            {
                command = command, game = "cookieblast", game_state = gameState, opponent_name = "Ann",
                data = data, creator = 0, turn = turn
            };
            UnityJavaBridge.Instance.FromJava(JsonUtility.ToJson(message));
        }

        #region Jobs
        /// <summary>
        /// Creator 0 plays blue and sees only Target1. Creator 1 plays red and sees only Target2,
        /// and the You/Opponent labels swap sides.
        /// </summary>
        [Theory]
        [InlineData(0, PLAYER_COLOR.BLUE, "You", "Opponent", "Canvas/UITargetPopup/Target1")]
        [InlineData(1, PLAYER_COLOR.RED, "Opponent", "You", "Canvas/UITargetPopup/Target2")]
        public void OpenNewGame(int creator, PLAYER_COLOR color, string left, string right, string shownTarget)
        {
            TestGame.Open("--game cookieblast --creator " + creator + " --turn 1 --data empty");

            Assert.Equal(color, GameEngine.Instance.PlayerColor);
            Assert.Equal(GAME_STATE.MY_TURN, GameEngine.Instance.GameState);
            Assert.Equal("Blast cookies", Text("Canvas/UITop/StateText"));
            Assert.Equal(left, Text("Canvas/UITop/LeftTargetText"));
            Assert.Equal(right, Text("Canvas/UITop/RightTargetText"));
            Assert.Equal("Target", Text("Canvas/UITargetPopup/TargetTitle"));
            string[] shown = Enumerable.Range(1, 4).Select(i => "Canvas/UITargetPopup/Target" + i)
                .Where(p => Engine.Find(p).activeSelf).ToArray();
            Assert.Equal(new[] { shownTarget }, shown);
        }

        [Fact]
        public void PlayerMoveIsPackedIntoTheDataFile()
        {
            TestGame.Open("--game cookieblast --creator 0 --turn 1 --opponent Ann --data empty");
            int[] before = BoardTypes();

            // Nodes 8 and 15 are one row apart on the 7-wide board, so two clicks swap their
            // items.
            TestGame.Run("click Board/Node8/Item", "click Board/Node15/Item");

            int[] after = (int[])before.Clone();
            after[8] = before[15];
            after[15] = before[8];
            Assert.Equal(after, BoardTypes());
            // The expected file holds the tag header, both boards, the zeros, an empty rgid,
            // touched 8, swapped 15 and both targets still at 20.
            Assert.Equal("8|ibd|lbd|iwd|rgid|tik|sik|t1l|t2l|" + string.Join(",", before) + "|" + string.Join(",", after) + "|"
                + string.Join(",", Enumerable.Repeat(0, Cells)) + "||8|15|20|20", TestGame.DataFile);
            Assert.Contains("\"command\":\"player_move\"", TestGame.Log);
            Assert.Equal("Waiting for Ann's move!", Text("Canvas/UITop/StateText"));
        }

        [Fact]
        public void OpponentMoveIsReplayed()
        {
            // Creator 1 on turn 0 with a stored move: the replay starts as soon as the scene
            // opens.
            TestGame.Open("--game cookieblast --creator 1 --turn 0 --opponent Ann --data file", OpponentMove());
            GameEngine engine = GameEngine.Instance;

            Assert.Equal("Replaying...", Text("Canvas/UITop/StateText"));
            Assert.Equal(Cells, engine.InitialBoardItemsData.Count);
            Assert.Equal("7", engine.LastBoardItemsData[1]);
            Assert.Equal(new[] { "0", "1", "12", "4" }, new[] { engine.TouchedItemKey, engine.SwappedItemKey, engine.Target1Left, engine.Target2Left });
            Assert.Same(engine.Board.GetNode(0).item, engine.Board.touchedItem);
            Assert.Same(engine.Board.GetNode(1).item, engine.Board.swappedItem);
            // The loaded targets, 12 and 4, are copied both to the board and to the level loader's
            // amounts.
            Assert.Equal(new[] { 12, 4, 12, 4 }, new[] { engine.Board.target1Left, engine.Board.target2Left,
                LevelLoader.instance.target1Amount, LevelLoader.instance.target2Amount });

            TestGame.Run("wait 2");

            Assert.Equal(GAME_STATE.OPPONENT_TURN, engine.GameState);
            Assert.Equal("Waiting for Ann's move!", Text("Canvas/UITop/StateText"));
            // After 2 s the replay has finished and the board matches the loaded after-board.
            Assert.Equal(engine.LastBoardItemsData.Select(int.Parse), BoardTypes());
        }

        [Theory]
        [InlineData("WIN", GAME_STATE.WIN)]
        [InlineData("LOSE", GAME_STATE.LOSE)]
        [InlineData("DRAW", GAME_STATE.DRAW)]
        public void FinishedGameReplaysToItsResult(string state, GAME_STATE result)
        {
            // For GAME_FINISHED the move is replayed first; the state passed in then sets the
            // final GAME_STATE and clears the status text.
            TestGame.Open("--game cookieblast --creator 0 --turn 0 --command GAME_FINISHED --state " + state + " --data file", OpponentMove());
            Assert.Equal(GAME_STATE.REPLAYING, GameEngine.Instance.GameState);

            TestGame.Run("wait 2");

            Assert.Equal(result, GameEngine.Instance.GameState);
            Assert.Equal("", Text("Canvas/UITop/StateText"));
            // Node 1 holds the 7 that the replayed swap moved there.
            Assert.Equal(7, BoardTypes()[1]);
        }

        [Fact]
        public void PlayAgainRestartsAndSendsAPlayAgainMove()
        {
            TestGame.Open("--game cookieblast --creator 0 --turn 0 --data file", OpponentMove("5,6"));
            TestGame.Run("wait 2");
            GameEngine previous = GameEngine.Instance;
            // Play again clears the old engine's loaded data and random items. It resets the
            // bridge's init message to a new game with creator 1, turn 1 and no data, so the new
            // engine plays red with both targets at 20.
            TestGame.Run("click Canvas/PlayAgainButton", "wait 1");

            Assert.False(previous.IsDataLoaded);
            Assert.Empty(previous.WillRandomGeneratedItem);

            UnityJavaBridge.Message message = UnityJavaBridge.Instance.initMessage;
            Assert.Equal(new object[] { 1, 1, "", UnityJavaBridge.TAG_COMMAND_OPEN_GAME },
                new object[] { message.creator, message.turn, message.data, message.command });
            GameEngine engine = GameEngine.Instance;
            Assert.NotSame(previous, engine);
            Assert.Equal(PLAYER_COLOR.RED, engine.PlayerColor);
            Assert.Equal("Blast cookies", Text("Canvas/UITop/StateText"));
            Assert.Equal(new[] { 20, 20 }, new[] { engine.Board.target1Left, engine.Board.target2Left });

            // The first move of the fresh game goes out with command play_again, carries touched
            // 0, swapped 1 and full targets, and clears the PlayAgainPressed flag.
            TestGame.Run("click Board/Node0/Item", "click Board/Node1/Item");

            Assert.Contains("\"command\":\"play_again\"", TestGame.Log);
            Assert.EndsWith("|0|1|20|20", TestGame.DataFile);
            Assert.False(UnityJavaBridge.Instance.PlayAgainPressed);
        }
        #endregion

        #region Rules
        [Fact]
        public void LoadDataSkipsUnknownTagsAndAppendsRandomItemsUntilCleared()
        {
            // Even with the extra tag xyz, the known fields are still filled from their own
            // values.
            TestGame.Open("--game cookieblast --creator 0 --turn 0 --data file", OpponentMove("5,6", "xyz"));
            GameEngine engine = GameEngine.Instance;
            Assert.Equal("0", engine.TouchedItemKey);
            Assert.Equal("12", engine.Target1Left);

            // A second OPEN_GAME message with rgid 9 adds to the random item list rather than
            // replacing it: 5, 6, then 9.
            Send(UnityJavaBridge.TAG_COMMAND_OPEN_GAME, OpponentMove("9"));
            Assert.Equal(new[] { "5", "6", "9" }, engine.WillRandomGeneratedItem);

            engine.ClearLoadedData();
            Assert.Empty(engine.WillRandomGeneratedItem);
            Assert.Null(engine.TouchedItemKey);
            Assert.False(engine.IsDataLoaded);
        }

        [Fact]
        public void EmptyDataOnTheOpponentsTurnChangesNoState()
        {
            // On turn 0 with no data the engine logs the case and leaves the state, the loaded
            // flag and the touched item unset.
            TestGame.Open("--game cookieblast --creator 0 --turn 0 --data empty");

            Assert.Contains("Should not be here", TestGame.Log);
            Assert.NotEqual("Blast cookies", Text("Canvas/UITop/StateText"));
            Assert.False(GameEngine.Instance.IsDataLoaded);
            Assert.Null(GameEngine.Instance.Board.touchedItem);
        }

        [Fact]
        public void FinishWhileOpenReplaysOnTheOpenBoard()
        {
            TestGame.Open("--game cookieblast --creator 0 --turn 1 --data empty");
            // A half-made move: one item is touched on the live board.
            TestGame.Run("click Board/Node3/Item");
            Assert.NotNull(GameEngine.Instance.Board.touchedItem);

            // GAME_FINISHED arriving mid-turn replaces the touched item with node 0 of the
            // replayed move, and the replay runs on the board already open before ending in LOSE.
            Send(UnityJavaBridge.TAG_COMMAND_GAME_FINISHED, OpponentMove(), "lose");
            Assert.Equal(GAME_STATE.REPLAYING, GameEngine.Instance.GameState);
            Assert.Same(GameEngine.Instance.Board.GetNode(0).item, GameEngine.Instance.Board.touchedItem);

            TestGame.Run("wait 2");
            Assert.Equal(GAME_STATE.LOSE, GameEngine.Instance.GameState);
        }
        #endregion
    }
}
