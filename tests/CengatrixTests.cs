/*
 * Drives the block-stacking game through the test host: the turn start, touch controls, landing,
 * losing, replays, and the saved replay speed. A tap in Pause spawns a falling block that the
 * player steers; once it lands, the tower is checked and then the move is sent. Opening with data,
 * or receiving a new move, first replays the recorded blocks and then moves to the state set by
 * the options. Restart runs the program again in the same folder, so values saved to cookie.dat
 * carry over to the next start.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Cengatrix.Scripts;
using Assets.Common.Scripts;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CengatrixTests
    {
        /// <summary>
        /// The opponent name given here appears in the waiting text.
        /// </summary>
        private const string MyTurn = "--game jengatrix --turn 1 --opponent Bob --data empty";

        // One O block (type 3) recorded falling from y 8 down to y -6.5 at x 1, one sample a frame.
        private static readonly string Record = "1:" + string.Join(";", Enumerable.Range(0, 30)
            .Select(i => FormattableString.Invariant($"1,{8f - i * 0.5f:0.##},0,1,{100 + i},3")));

        private static string TextOf(string path)
        {
            GameObject go = Engine.Find(path);
            // Returns null both when the object is missing and when it is inactive, so a hidden
            // label reads as null.
            return go != null && go.activeInHierarchy ? go.GetComponent<Text>().text : null;
        }

        private static GameState State
        {
            get { return GameEngine.Instance.GameState; }
        }

        private static Block ActiveBlock
        {
            get { return BlockSpawner.Instance.ActiveBlock.GetComponent<Block>(); }
        }

        /// <summary>
        /// My turn, tapped: the first block is falling from the top.
        /// </summary>
        private static void OpenAndTap()
        {
            // Seeding Random first makes the spawned block repeat from run to run.
            UnityEngine.Random.InitState(7);
            TestGame.Open(MyTurn);
            // Pressing Return, then two frames, takes the game from Pause to a falling block.
            TestGame.Run("key Return", "frames 2");
        }

        /// <summary>
        /// Starts the program again in the same folder, as the next start of the app.
        /// </summary>
        private static void Restart(string options)
        {
            Program.Start(options.Split(' '));
            // Two frames let the new start read its options and saved settings before the test
            // checks them.
            Engine.Frames(2);
        }

        private static int FramesUntilStateLeaves(GameState state, int max = 500)
        {
            int frames = 0;
            // Stops at max frames if the state never changes, so the caller gets max and its own
            // assertion fails instead of the test hanging.
            while (State == state && frames < max)
            {
                Engine.Frame();
                frames++;
            }
            return frames;
        }

        [Fact]
        public void MyTurnTapSpawnsABlockPushedDownAndLocksTheUser()
        {
            TestGame.Open(MyTurn);
            Assert.Equal("Tap to continue!", TextOf("Canvas/TapText/Text"));
            Assert.Null(BlockSpawner.Instance.ActiveBlock);

            // A single tap leaves the tap screen and starts play-and-record.
            TestGame.Run("down", "frames 1", "up", "frames 2");

            Assert.Equal(GameState.PlayNRecord, State);
            Assert.Null(TextOf("Canvas/TapText/Text"));
            Assert.True(ActiveBlock.GetComponent<Rigidbody2D>().velocity.y < 0f);
            Assert.True(ActiveBlock.transform.position.y > 8f);
            // The player is locked while the move is played.
            Assert.Contains("lock_user", TestGame.Log);
        }

        [Fact]
        public void SwipeStepsSidewaysDragPushesDownTapRotates()
        {
            OpenAndTap();
            Transform block = ActiveBlock.transform;

            // Dragging 150 px sideways moves the block one step, to x 1.
            TestGame.Run("mouse 540 960", "down", "frames 6", "mouse 690 960", "frames 10", "up", "frames 1");
            Assert.Equal(1f, block.position.x, 3);

            float y = block.position.y;
            TestGame.Run("mouse 540 960", "down", "frames 6", "mouse 540 760", "frames 10", "up", "frames 1");
            // Falling alone covers 17 frames x 0.1; the drag adds 0.1 a frame.
            Assert.True(block.position.y < y - 2.2f, "pushed down: " + block.position.y);

            // A tap without movement rotates the block to 270 degrees about z and leaves its x
            // unchanged.
            TestGame.Run("down", "frames 1", "up", "frames 1");
            Assert.Equal(270f, block.rotation.eulerAngles.z, 1);
            Assert.Equal(1f, block.position.x, 3);
        }

        [Fact]
        public void LandedBlockShowsEffectAndStableTowerSendsTheMove()
        {
            OpenAndTap();
            Block block = ActiveBlock;

            // After 3.5 s the block has landed and the tower is being checked; no move has been
            // sent yet.
            TestGame.Run("wait 3.5");
            Assert.False(block.IsActive());
            Assert.Equal(GameState.CheckThresholds, State);
            Assert.Contains(Engine.Roots, go => go.name.EndsWith("Effect(Clone)"));
            Assert.Null(TestGame.DataFile);

            // Two more seconds with a stable tower send the move and switch to waiting.
            TestGame.Run("wait 2");
            Assert.Equal(GameState.WaitForOpponent, State);
            Assert.Equal("Waiting for \nBob's move!", TextOf("Canvas/BlueBg/Text"));
            Assert.Contains("player_move", TestGame.Log);
            // The last sample is where the block came to rest.
            BlockData last = BlockData.fromString(TestGame.DataFile.Split(';').Last());
            Assert.Equal(block.transform.position.y, last.Y, 1);
            Assert.Equal(block.BlockType, last.BlockType);
        }

        [Fact]
        public void ActiveBlockFallingIntoHellLosesTheGame()
        {
            OpenAndTap();

            // A long swipe right steps the block off the floor (x -3..3).
            TestGame.Run("mouse 540 960", "down", "frames 6", "mouse 1200 960", "frames 40", "up", "wait 5");

            Assert.Equal(GameState.LostGame, State);
            Assert.Equal("You Lost!", TextOf("Canvas/RedBg/Text"));
            Assert.Contains("\"command\":\"game_finished\"", TestGame.Log);
            Assert.Contains("\"game_state\":\"lose\"", TestGame.Log);
            Assert.StartsWith("1:", TestGame.DataFile);
        }

        [Fact]
        public void AnyBlockFallingIntoHellWhileTheTowerIsCheckedLoses()
        {
            OpenAndTap();
            TestGame.Run("wait 3.5");
            Assert.Equal(GameState.CheckThresholds, State);

            GameObject landed = Engine.Roots.First(go => go.GetComponent<Block>() != null);
            // Moves the landed block well below the floor while the tower is checked; the next
            // frames destroy it and end the game as lost.
            TestGame.Run("place " + landed.name + " 0 -12 0", "frames 2");

            Assert.Equal(GameState.LostGame, State);
            Assert.True(landed == null);
        }

        [Theory]
        [InlineData("--turn 1 --extra", GameState.Pause)]
        [InlineData("--turn 0", GameState.WaitForOpponent)]
        public void OpeningWithDataReplaysThenTurnsOrWaits(string turn, GameState after)
        {
            TestGame.Open("--game jengatrix --data file " + turn, Record);
            Assert.Equal(GameState.Replay, State);
            Assert.Equal("Replaying...", TextOf("Canvas/TapText/Text"));

            FramesUntilStateLeaves(GameState.Replay);
            // The state after the replay is read two frames later.
            TestGame.Run("frames 2");

            Assert.Equal(after, State);
            Assert.Contains("replay_finished", TestGame.Log);
            Block block = Engine.Roots.Select(go => go.GetComponent<Block>()).Single(b => b != null);
            // The replayed block is held at its last sample, y -6.5.
            Assert.True(block.Hold);
            Assert.Equal(-6.5f, block.transform.position.y, 2);
        }

        [Fact]
        public void ABlockLostAfterItsReplayLeavesTheOthersReplaying()
        {
            // Before the O block's 30 samples, an I block (type 0) is replayed in 3.
            TestGame.Open("--game jengatrix --turn 0 --data file", "2:-2,-6.5,0,1,100,0;-2,-6.5,0,1,101,0;-2,-6.5,0,1,102,0|" + Record);
            TestGame.Run("frames 6");
            // The test expects exactly one block to exist six frames in.
            GameObject done = Engine.Roots.Single(go => go.GetComponent<Block>() != null);

            TestGame.Run("place " + done.name + " 0 -12 0", "frames 2");

            // The lost block is destroyed, but the replay keeps going and the O block still ends
            // at its last sample.
            Assert.True(done == null);
            Assert.Equal(GameState.Replay, State);
            FramesUntilStateLeaves(GameState.Replay);
            Assert.Equal(-6.5f, Engine.Roots.Single(go => go.GetComponent<Block>() != null).transform.position.y, 2);
        }

        [Fact]
        public void NewMoveWhileWaitingReplaysAndGivesMyTurn()
        {
            TestGame.Open("--game jengatrix --turn 0 --data empty");
            TestGame.Run("frames 3");
            Assert.Equal(GameState.WaitForOpponent, State);

            // An open_game message with turn 1 and recorded data starts the replay right away.
            UnityJavaBridge.Instance.FromJava("{\"command\":\"open_game\",\"game\":\"jengatrix\",\"turn\":1,\"data\":\"" + Record + "\"}");
            Assert.Equal(GameState.Replay, State);

            FramesUntilStateLeaves(GameState.Replay);
            TestGame.Run("frames 2");
            Assert.Equal(GameState.Pause, State);
            Assert.Equal("Tap to continue!", TextOf("Canvas/TapText/Text"));
        }

        [Theory]
        [InlineData("WIN", GameState.WinGame, "Canvas/GreenBg/Text", "You Won!")]
        [InlineData("LOSE", GameState.LostGame, "Canvas/RedBg/Text", "You Lost!")]
        public void GameFinishedReplaysAndShowsTheResult(string state, GameState after, string text, string shown)
        {
            // A finished game with recorded data replays first, then shows the result screen for
            // the given state.
            TestGame.Open("--game jengatrix --command GAME_FINISHED --state " + state + " --data file", Record);
            Assert.Equal(GameState.Replay, State);

            FramesUntilStateLeaves(GameState.Replay);

            Assert.Equal(after, State);
            Assert.Equal(shown, TextOf(text));
        }

        [Fact]
        public void ReplaySpeedControlIsSavedAndReadAtTheNextStart()
        {
            string options = "--game jengatrix --turn 0 --data file";
            TestGame.Open(options, Record);
            Assert.Equal("x1", TextOf("Canvas/ReplaySpeed/Text"));

            TestGame.Run("click Canvas/ReplaySpeed", "frames 6");
            Assert.Equal("x2", TextOf("Canvas/ReplaySpeed/Text"));
            // The stored factor is one less than the shown multiplier: factor 0 shows x1 and
            // factor 1 shows x2.
            Assert.Equal("{\"replay_speed_factor\":1}", File.ReadAllText(Path.Combine(TestGame.Dir, "cookie.dat")));

            Restart(options);
            Assert.Equal(1, PlaybackHandler.Instance.ReplaySpeedFactor);
            Assert.Equal("x2", TextOf("Canvas/ReplaySpeed/Text"));
        }

        [Fact]
        public void PlayAgainClearsTheGameAndSendsTheFirstMoveAsPlayAgain()
        {
            OpenAndTap();
            // The same long right swipe as in the losing test, to reach the lose screen.
            TestGame.Run("mouse 540 960", "down", "frames 6", "mouse 1200 960", "frames 40", "up", "wait 5");
            Assert.Equal(GameState.LostGame, State);

            TestGame.Run("click Canvas/RedBg/PlayAgainButton", "frames 6");
            Assert.Equal(GameState.Pause, State);
            Assert.DoesNotContain(Engine.Roots, go => go.GetComponent<Block>() != null);

            TestGame.Run("key Return", "frames 2");
            // The first block after play again has id 1.
            Assert.Equal(1, ActiveBlock.BlockId);
            TestGame.Run("wait 6");

            Assert.Equal(GameState.WaitForOpponent, State);
            Assert.Contains("play_again", TestGame.Log);
            Assert.DoesNotContain("player_move", TestGame.Log);
            Assert.StartsWith("1:", TestGame.DataFile);
        }

        [Fact]
        public void BlockDataWritesWholeNumbersShortAndReadsItBack()
        {
            const string payload = "1,2.50,0,0.71,42,5";
            // 1.004 is written as "1" and 0.70710677 as "0.71": whole values are written without
            // decimals, other values with two.
            Assert.Equal(payload, new BlockData(1.004f, 2.5f, 0f, 0.70710677f, 42, BlockType.TBlock).toString());

            // Reading the payload back gives the rounded values, and writing them again gives the
            // same text.
            BlockData read = BlockData.fromString(payload);
            Assert.Equal(1f, read.X);
            Assert.Equal(2.5f, read.Y);
            Assert.Equal(0.71f, read.W);
            Assert.Equal(42, read.FrameCount);
            Assert.Equal(BlockType.TBlock, read.BlockType);
            Assert.Equal(payload, read.toString());
        }

        [Theory]
        [InlineData(3f, 4.2f)]
        [InlineData(-2f, 0f)]
        public void CameraFollowsTheTowerTopWithAMarginAboveItsBase(float top, float expected)
        {
            TestGame.Open("--game jengatrix --turn 0 --data file", Record);
            FramesUntilStateLeaves(GameState.Replay);
            GameObject block = Engine.Roots.First(go => go.GetComponent<Block>() != null);

            // The value is formatted with invariant culture so the place command always gets '.'
            // as the decimal point.
            TestGame.Run("place " + block.name + " 1 " + top.ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0", "frames 1");
            Assert.Equal(expected, GameEngine.Instance.TopPosition, 4);

            TestGame.Run("wait 5");
            // After five seconds the camera has settled at the tower top, to one decimal place.
            Assert.Equal(expected, Camera.main.transform.position.y, 1);
        }

        [Theory]
        [InlineData(0, 29, 31)]
        [InlineData(2, 9, 12)]
        public void HigherReplaySpeedSkipsSamples(int factor, int minFrames, int maxFrames)
        {
            string options = "--game jengatrix --turn 0 --data file";
            TestGame.Open(options, Record);
            // The cookie is written after the first open and then read by Restart, so the replay
            // timed below runs at the given factor.
            File.WriteAllText(Path.Combine(TestGame.Dir, "cookie.dat"), "{\"replay_speed_factor\":" + factor + "}");
            Restart(options);

            int frames = FramesUntilStateLeaves(GameState.Replay);

            Assert.InRange(frames, minFrames, maxFrames);
            Assert.Equal(GameState.WaitForOpponent, State);
        }
    }
}
