/*
 * Runs whole bowling games through the test host and checks what the player sees and what gets
 * sent. Each test opens the game with command-line options and, where needed, with a saved turn
 * built by Row and Data. It then throws with Swipe or Bowl and advances frames with TestGame.Run.
 * Assertions read engine state, objects found by scene path, the data file written for the other
 * player, and the host log. The Jobs region follows one turn from the throw to the end of the
 * game; the Rules region checks frame scores and how a swipe becomes a throw force.
 */
using System.Globalization;
using System.Linq;
using Assets.Bowling.Scripts;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Bowling through the host: a throw is a swipe up the screen from the ball; a knocked pin is
    /// one that `place` tips over, as physics would.
    /// </summary>
    public class BowlingTests
    {
        /// <summary>
        /// The default game: the local player is the creator, it is their turn, and no saved data
        /// is loaded.
        /// </summary>
        private const string NewGame = "--game bowling --creator 1 --turn 1 --data empty";

        #region Helpers
        private static GameEngine Game
        {
            get { return GameEngine.Instance; }
        }

        /// <summary>
        /// Swipes from the ball's screen point up by `pixels` in `frames` frames.
        /// </summary>
        private static void Swipe(float pixels, int frames)
        {
            // The swipe starts on the ball's projected screen position, so the press lands on the
            // ball wherever the camera is.
            Vector3 ball = Camera.main.WorldToScreenPoint(Game.Ball.transform.position);
            // The press is held for `frames` frames before the pointer moves, so a smaller frame
            // count gives a faster swipe over the same distance.
            TestGame.Run(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", ball.x, ball.y), "down", "frames " + frames,
                string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", ball.x, ball.y + pixels), "up", "frames 1");
        }

        /// <summary>
        /// A throw down the lane that tips the given pins, then waits until the pins are counted
        /// and the next throw or turn has begun. Returns the banner that slid in from the left, if any.
        /// </summary>
        private static string Bowl(params int[] knocked)
        {
            // A 300-pixel swipe over 10 frames is expected to be accepted as a throw, which the
            // next line checks.
            Swipe(300, 10);
            Assert.Equal(GameState.Recording, Game.State);
            foreach (int pin in knocked)
            {
                Vector3 p = Engine.Find("Pins/Pin" + pin).transform.position;
                // The pin is moved to its own position with a 90-degree rotation about x, so it
                // lies on its side where it stood.
                TestGame.Run(string.Format(CultureInfo.InvariantCulture, "place Pins/Pin{0} {1} {2} {3} 90 0 0", pin, p.x, p.y, p.z));
            }
            string banner = null;
            // Runs 300 single frames and checks both banners after each one. A later match
            // overwrites an earlier one, so the banner seen last is returned; if neither banner
            // crosses x < 0, the result is null.
            for (int i = 0; i < 300; i++)
            {
                TestGame.Run("frames 1");
                foreach (string name in new[] { "SpareImage", "StrikeImage" })
                    if (Engine.Find("Canvas/" + name).transform.localPosition.x < 0)
                        banner = name;
            }
            return banner;
        }

        private static int[] Pins(int count)
        {
            // Pin indices 0 to count-1; for example, Pins(3) gives 0, 1 and 2.
            return Enumerable.Range(0, count).ToArray();
        }

        private static FrameController Frame(string row, int index)
        {
            // Looks up the frame's FrameController by its scene path; row is "CreatorFrames" or
            // "OpponentFrames".
            return Engine.Find("Canvas/Scores/" + row + "/Frame" + index).GetComponent<FrameController>();
        }

        /// <summary>
        /// A row of five frames from "a b c" throws; missing frames and throws are -1.
        /// </summary>
        private static TurnInfo.Frame[] Row(params string[] frames)
        {
            var row = new TurnInfo.Frame[5];
            for (int i = 0; i < 5; i++)
            {
                // Throws are split on single spaces, so "10" fills only FirstThrow and "7 2" fills
                // two throws. Frames past the fifth are ignored.
                int[] t = i < frames.Length ? frames[i].Split(' ').Select(int.Parse).ToArray() : new int[0];
                row[i] = new TurnInfo.Frame
                {
                    FirstThrow = t.Length > 0 ? t[0] : -1,
                    SecondThrow = t.Length > 1 ? t[1] : -1,
                    ThirdThrow = t.Length > 2 ? t[2] : -1
                };
            }
            return row;
        }

        /// <summary>
        /// Builds the saved-turn JSON: both score rows, plus an optional recorded shot in slot 0.
        /// </summary>
        private static string Data(TurnInfo.Frame[] creator, TurnInfo.Frame[] opponent, TurnInfo.Shot shot = null)
        {
            var turnInfo = new TurnInfo();
            turnInfo.LastStates.CreatorFrames = creator;
            turnInfo.LastStates.OpponentFrames = opponent;
            turnInfo.Shots[0] = shot;
            return JsonUtility.ToJson(turnInfo);
        }

        private static string[] Scores(string row)
        {
            // The score texts of frames 0 to 4, in order; a frame that has no total shows an empty
            // string.
            return Enumerable.Range(0, 5).Select(i => Frame(row, i).ScoreText.text).ToArray();
        }
        #endregion

        #region Jobs
        [Fact]
        public void Throw_RecordsTheBallEveryStepAndThePinsFromTheFirstTouch()
        {
            TestGame.Open(NewGame);
            Assert.Equal(GameState.MyTurn, Game.State);
            // Three pins fall on the first throw and none on the second, so the frame ends and the
            // turn is sent.
            Bowl(Pins(3));
            Bowl();

            TurnInfo sent = JsonUtility.FromJson<TurnInfo>(TestGame.DataFile);
            var steps = sent.Shots[0].Movement.Steps;
            // The shot holds a ball step for every recorded step, but pin steps only appear once
            // the ball reaches the pins. The first step has none and the last has all 10.
            Assert.True(steps.Count > 50);
            Assert.Empty(steps[0].PinSteps);
            Assert.Equal(10, steps[steps.Count - 1].PinSteps.Length);
            Assert.True(steps[steps.Count - 1].BallStep.BallPosition.Z > 17);
            // Pin 0 was knocked by the first throw, so the second shot starts with it switched
            // off.
            Assert.False(sent.Shots[1].InitialState.PinSteps[0].IsActive);
        }

        [Fact]
        public void Count_KnockedPinsGoIntoTheFrameAndTheirIndicesSwitchOff()
        {
            TestGame.Open(NewGame);
            // Five pins are knocked, so the first throw scores 5.
            Bowl(0, 2, 4, 5, 8);

            FrameController frame = Frame("CreatorFrames", 0);
            Assert.Equal(5, frame.FirstThrow);
            Assert.Equal("5", frame.FirstThrowText.text);
            // The index markers for knocked pins are hidden while the others stay visible, and
            // knocked pin objects are deactivated.
            Assert.False(Engine.Find("Canvas/PinIndex/4").activeSelf);
            Assert.True(Engine.Find("Canvas/PinIndex/1").activeSelf);
            Assert.False(Engine.Find("Pins/Pin8").activeSelf);
            // The first throw of the frame is done, so the next throw is the second (index 1) and
            // the turn stays with this player.
            Assert.Equal(1, Game.ShootIndex);
            Assert.Equal(GameState.MyTurn, Game.State);
        }

        [Fact]
        public void LastFrame_StrikeGivesAFullRackAndAThirdThrow()
        {
            TestGame.Open("--game bowling --creator 1 --turn 1 --data file",
                Data(Row("1 1", "1 1", "1 1", "1 1"), Row("2 2", "2 2", "2 2", "2 2")));
            // Four frames are already filled, so play starts in the fifth frame, index 4.
            Assert.Equal(4, Game.CurrentFrame);
            Bowl(Pins(10));
            Assert.Equal(1, Game.ShootIndex);
            // A strike in the last frame puts up all ten pins again, so pin 3 is standing.
            Assert.True(Engine.Find("Pins/Pin3").activeSelf);
            Bowl(3);
            Assert.Equal(2, Game.ShootIndex);
            // Pin 3 was knocked on the second throw and stays down for the third.
            Assert.False(Engine.Find("Pins/Pin3").activeSelf);
            Bowl();

            FrameController frame = Frame("CreatorFrames", 4);
            Assert.Equal("X1-", frame.FirstThrowText.text + frame.SecondThrowText.text + frame.ThirdThrowText.text);
            // The four earlier frames give 4 x 2 = 8, and 8 + 10 + 1 + 0 = 19.
            Assert.Equal("19", frame.ScoreText.text);
        }

        [Fact]
        public void LastFrame_TenIsAStrikeOnlyOnAFullRack()
        {
            string lastFrame = Data(Row("1 1", "1 1", "1 1", "1 1"), Row("2 2", "2 2", "2 2", "2 2"));
            TestGame.Open("--game bowling --creator 1 --turn 1 --data file", lastFrame);
            // A throw that knocks nothing shows no banner. Ten pins then fall on the second throw
            // of the frame, which counts as a spare.
            Assert.Null(Bowl());
            Assert.Equal("SpareImage", Bowl(Pins(10)));

            TestGame.Open("--game bowling --creator 1 --turn 1 --data file", lastFrame);
            // After a strike the rack is full again, so a second ten is also a strike.
            Assert.Equal("StrikeImage", Bowl(Pins(10)));
            Assert.Equal("StrikeImage", Bowl(Pins(10)));
        }

        [Fact]
        public void TurnEnd_TheFinishedFrameIsSentWithBothRows()
        {
            TestGame.Open(NewGame);
            Bowl(Pins(3));
            Bowl(5, 6);

            TurnInfo sent = JsonUtility.FromJson<TurnInfo>(TestGame.DataFile);
            // Throws of 3 and then 2 (pins 5 and 6) fill the creator's first frame, and the
            // missing third throw stays -1.
            Assert.Equal(new[] { 3, 2, -1 }, new[] { sent.LastStates.CreatorFrames[0].FirstThrow, sent.LastStates.CreatorFrames[0].SecondThrow, sent.LastStates.CreatorFrames[0].ThirdThrow });
            Assert.Equal(-1, sent.LastStates.OpponentFrames[0].FirstThrow);
            Assert.Contains("player_move", TestGame.Log);
            Assert.Equal(GameState.WaitForOpponent, Game.State);
            // Once the turn has been sent, a further swipe does not start a throw.
            Swipe(300, 10);
            Assert.Equal(GameState.WaitForOpponent, Game.State);
        }

        [Fact]
        public void OpponentTurn_RestoresBothRowsReplaysTheShotsThenItIsMyTurn()
        {
            var shot = new TurnInfo.Shot();
            // Twenty steps move the ball one unit along z per step, from z 0 to 19.
            for (int i = 0; i < 20; i++)
            {
                var step = new TurnInfo.Step();
                step.BallStep.BallPosition = new TurnInfo.Data(0, 0.11, i);
                step.BallStep.BallRotation = new TurnInfo.Data(0, 0, 0, 1);
                shot.Movement.Steps.Add(step);
            }
            // With creator 2, the local player bowls into the opponent row, while the saved
            // creator row (7 + 2 = 9) is shown.
            TestGame.Open("--game bowling --creator 2 --turn 1 --data file", Data(Row("7 2"), Row(), shot));

            Assert.Equal(GameState.MyReplay, Game.State);
            Assert.True(Engine.Find("ReplayCamera").activeSelf);
            Assert.Equal("9", Frame("CreatorFrames", 0).ScoreText.text);
            TestGame.Run("frames 10");
            // Ten frames into the replay the ball is at z 10, so one recorded step is played per
            // frame.
            Assert.Equal(10f, Game.Ball.transform.position.z, 3);
            TestGame.Run("wait 1");
            Assert.Equal(GameState.MyTurn, Game.State);
            Assert.False(Engine.Find("ReplayCamera").activeSelf);
            // After the replay, the ball is back at the start of the lane for the player's own
            // throw.
            Assert.Equal(0f, Game.Ball.transform.position.z, 3);
            Bowl(Pins(10));
            Assert.True(Frame("OpponentFrames", 0).IsStrike);
        }

        [Fact]
        public void End_TheLastFrameSendsTheResultByTheTotals()
        {
            TestGame.Open("--game bowling --creator 2 --turn 1 --data file",
                Data(Row("3 3", "3 3", "3 3", "3 3", "3 3"), Row("3 3", "3 3", "3 3", "3 3")));
            Bowl(Pins(3));
            // Throws of 3 and then 3 (pins 3, 4, 5) give the opponent 30 as well, so the game is a
            // draw.
            Bowl(3, 4, 5);

            Assert.Equal(GameState.Draw, Game.State);
            Assert.Contains("\"command\":\"game_finished\"", TestGame.Log);
            Assert.Contains("\"game_state\":\"draw\"", TestGame.Log);
            Assert.True(Engine.Find("Canvas/WinLosePanel/DrawPanel").activeSelf);
            Assert.Equal("30 - 30", Engine.Find("Canvas/WinLosePanel/DrawPanel/Score").GetComponent<UnityEngine.UI.Text>().text);
            // CurrentFrame ends one past the last frame index.
            Assert.Equal(10, Game.CurrentFrame);
        }

        [Fact]
        public void GameFinishedMessage_ShowsTheResultAndPlayAgainStartsAFreshFirstTurn()
        {
            TestGame.Open("--game bowling --creator 1 --turn 0 --command GAME_FINISHED --state LOSE --data file",
                Data(Row("1 1", "1 1", "1 1", "1 1", "1 1"), Row("10", "1 1", "1 1", "1 1", "1 1")));
            TestGame.Run("frames 2");
            Assert.Equal(GameState.Lose, Game.State);
            Assert.Equal("10 - 20", Engine.Find("Canvas/WinLosePanel/LosePanel/Score").GetComponent<UnityEngine.UI.Text>().text);

            TestGame.Run("click Canvas/WinLosePanel/PlayAgainButton", "frames 5");
            Assert.Equal(GameState.MyTurn, Game.State);
            Assert.False(Engine.Find("Canvas/WinLosePanel").activeSelf);
            // Play again clears both rows, so the opponent's old second throw text is gone.
            Assert.Equal(string.Empty, Frame("OpponentFrames", 0).SecondThrowText.text);
            Bowl(Pins(4));
            Bowl(4);
            // The first turn after play again is sent as play_again, with the 4-pin first throw in
            // the creator row.
            Assert.Contains("\"command\":\"play_again\"", TestGame.Log);
            Assert.Equal(4, JsonUtility.FromJson<TurnInfo>(TestGame.DataFile).LastStates.CreatorFrames[0].FirstThrow);
        }
        #endregion

        #region Rules
        [Theory]
        [InlineData(new[] { "10", "10", "7 2" }, new[] { "27", "46", "55", "", "" })]
        [InlineData(new[] { "10", "10", "10", "10", "10 10 10" }, new[] { "30", "60", "90", "120", "150" })]
        [InlineData(new[] { "6 4", "4 0", "0 10", "10", "3 7 5" }, new[] { "14", "18", "38", "58", "73" })]
        [InlineData(new[] { "1 1", "1 1", "1 1", "10", "10 0" }, new[] { "2", "4", "6", "26", "" })]
        [InlineData(new[] { "1 1", "1 1", "1 1", "1 1", "0 0" }, new[] { "2", "4", "6", "8", "8" })]
        public void FrameScoring(string[] throws, string[] scores)
        {
            TestGame.Open("--game bowling --creator 1 --turn 0 --data file", Data(Row(throws), Row()));
            // Two frames let the restored rows be drawn before the texts are read.
            TestGame.Run("frames 2");
            Assert.Equal(scores, Scores("CreatorFrames"));
        }

        [Theory]
        [InlineData(600, 5, 6.3f)]
        [InlineData(100, 20, 5f)]
        public void ThrowForceIsClampedBetweenForceMinAndForceMax(float pixels, int frames, float force)
        {
            TestGame.Open(NewGame);
            Swipe(pixels, frames);
            var thrower = Game.Ball.GetComponent<BallThrower>();
            var body = Game.Ball.GetComponent<Rigidbody>();
            // The expected speed is the clamped force scaled by the thrower's Factor and the fixed
            // time step, divided by the ball's mass, compared to two decimal places.
            Assert.Equal(force * thrower.Factor * Time.fixedDeltaTime / body.mass, body.velocity.z, 2);
        }

        [Theory]
        [InlineData(100, 50)]
        [InlineData(0, 10)]
        public void TooSlowOrFlatSwipeIsIgnored(float pixels, int frames)
        {
            TestGame.Open(NewGame);
            Swipe(pixels, frames);
            Assert.Equal(GameState.MyTurn, Game.State);
            Assert.Equal(0f, Game.Ball.GetComponent<Rigidbody>().velocity.z);
        }
        #endregion
    }
}
