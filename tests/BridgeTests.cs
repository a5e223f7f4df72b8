/*
 * Checks how the phone app's messages reach a running backgammon game and how the game's own
 * messages get back to it. Messages at startup come from the options given to TestGame.Open.
 * Messages sent while the game runs are written to comingdata.txt and flagged on JavaEmulator by
 * PhoneSends. The board is checked by counting checkers across all lanes: 30 for the opening
 * layout, 2 for the turn that OpponentTurn builds.
 */
using System.IO;
using System.Linq;
using Assets.Backgammon.Scripts;
using Assets.Common.Scripts;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class BridgeTests
    {
        private static string OpponentTurn()
        {
            // A single lane with two white checkers, so a board restored from this turn has
            // exactly 2 checkers.
            TurnInfo turn = new TurnInfo { Dice = new[] { 3, 5 } };
            turn.Lanes.Add(new TurnInfo.LaneInfo { LaneNo = 3, LaneColor = GameColor.White, CheckerCount = 2 });
            return JsonUtility.ToJson(turn);
        }

        /// <summary>
        /// The phone app's stand-in sends a message while the game runs, as its real-time mode does.
        /// </summary>
        private static void PhoneSends(JavaEmulator.CommandEnum command, JavaEmulator.GameStateEnum state, string data)
        {
            // The data is written to the file before the command and state are set, so it is
            // already in place when the message is picked up.
            File.WriteAllText(Path.Combine(TestGame.Dir, "comingdata.txt"), data);
            JavaEmulator.Instance.EnableRealTimeData = true;
            JavaEmulator.Instance.Command = command;
            JavaEmulator.Instance.GameState = state;
            // The press and release run one frame each.
            TestGame.Run("down", "frames 1", "up", "frames 1");
        }

        private static int CheckersOnBoard()
        {
            // Adds up the children of every lane under "Lanes"; each child is counted as one
            // checker.
            return Engine.Find("Lanes").transform.Cast<Transform>().Sum(lane => lane.childCount);
        }

        [Fact]
        public void OpeningMessageOpensItsGameAndReachesInitGameBeforeStart()
        {
            TestGame.Open("--game backgammon --creator 1 --turn 1 --data file", OpponentTurn());
            TestGame.Run("wait 1");

            Assert.NotNull(GameEngine.Instance);
            // Start restored the board that InitGame had stored, instead of the opening layout.
            Assert.Equal(2, CheckersOnBoard());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GameFinishedMessageReachesTheRunningGame(bool withLastTurn)
        {
            TestGame.Open("--game backgammon --creator 1 --turn 1 --data empty");
            // With no data, the game starts from the opening layout of 30 checkers.
            Assert.Equal(30, CheckersOnBoard());

            // Runs once with a final turn attached and once with empty data; the lose panel is
            // expected in both cases.
            PhoneSends(JavaEmulator.CommandEnum.GAME_FINISHED, JavaEmulator.GameStateEnum.LOSE, withLastTurn ? OpponentTurn() : "");
            TestGame.Run("wait 1.5");

            Assert.True(Engine.Find("Canvas/WinLosePanel/LosePanel").activeInHierarchy);
            Assert.False(Engine.Find("Canvas/WinLosePanel/WinPanel").activeInHierarchy);
        }

        [Fact]
        public void TurnWithNoDataPutsTheRunningBoardBackToTheOpeningLayout()
        {
            TestGame.Open("--game backgammon --creator 1 --turn 1 --data file", OpponentTurn());
            TestGame.Run("wait 1");
            Assert.Equal(2, CheckersOnBoard());

            // OPEN_GAME with empty data, sent while a restored board is showing, puts the board
            // back to the opening layout.
            PhoneSends(JavaEmulator.CommandEnum.OPEN_GAME, JavaEmulator.GameStateEnum.WIN, "");
            TestGame.Run("wait 1");

            Assert.Equal(30, CheckersOnBoard());
            Assert.Equal(GameState.MyTurn, GameEngine.Instance.GetGameState());
            Assert.True(GameEngine.Instance.RollButtonDice.activeInHierarchy);
        }

        [Fact]
        public void MovesReachTheDataFileAndTheFirstAfterARestartGoesAsANewGame()
        {
            TestGame.Open("--game backgammon --creator 1 --turn 1 --data empty");

            // PlayerMove writes its text to the data file unchanged and logs a player_move
            // command.
            GameEngine.Instance.PlayerMove("first move");
            Assert.Equal("first move", TestGame.DataFile);
            Assert.Contains("\"command\":\"player_move\"", TestGame.Log);

            // With PlayAgainPressed set, the next move is sent as play_again, and the flag is
            // cleared so that later moves go out as player_move.
            UnityJavaBridge.Instance.PlayAgainPressed = true;
            GameEngine.Instance.PlayerMove("new game");
            Assert.Equal("new game", TestGame.DataFile);
            Assert.Contains("\"command\":\"play_again\"", TestGame.Log);
            Assert.False(UnityJavaBridge.Instance.PlayAgainPressed);
        }

        [Fact]
        public void QuitButtonAsksThePhoneAppToCloseTheGame()
        {
            TestGame.Open("--game backgammon --creator 1 --turn 1 --data empty");

            // Run returns false once the program has stopped running.
            bool running = TestGame.Run("click Canvas/QuitButton", "wait 0.2");

            Assert.False(running);
            Assert.True(Engine.QuitRequested);
            Assert.Contains("\"command\":\"quit_game\"", TestGame.Log);
        }

        [Fact]
        public void MissingDataFileIsLoggedAndOpensNothing()
        {
            // "--data file" with no data given leaves nothing for the game to read.
            TestGame.Open("--game backgammon --creator 1 --turn 0 --data file");

            Assert.Contains("error occurred while reading the config file", TestGame.Log);
            Assert.Null(Engine.Find("Canvas"));
            // Compared with == rather than Assert.Null.
            Assert.True(GameEngine.Instance == null);
        }
    }
}
