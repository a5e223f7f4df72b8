/*
 * Plays curling turns through the host and checks shooting, scoring, turn records, replays and end
 * results, plus the parsing rules under them. Balls reads GameController's ballsInScreen field by
 * reflection, and MainBall picks the one flagged main; one test also invokes a private
 * BallController formula on an instance whose constructor never ran. Shoot plays like a player:
 * press on the waiting ball, move the cursor, release, then wait. A record is a header of four or
 * six numbers, a star, then balls separated by percent signs, each a three-number prefix ending in
 * its scale, a bar, and x,y,t samples joined by ampersands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Assets.Curling.Scripts;
using Assets.Curling.Scripts.Controllers;
using Host.Scenes;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Curling through the host. The camera shows 100 pixels a unit with the world origin at the
    /// screen centre (540, 960); green throws up from (0, -5.5), yellow down from (0, 5.5).
    /// GroundGreen is y 1..4, GroundYellow y -4..-1, the yellow zone y 4..8.
    /// </summary>
    public class CurlingTests
    {
        // A recorded green ball that ends on GroundGreen.
        private const string GreenOnGround = "0,0,1|0,-5.5,0&0,-2,1&0,2.5,2";

        private static GameController Controller
        {
            get { return Engine.Find("GameController").GetComponent<GameController>(); }
        }

        /// <summary>
        /// Looks the field up by name on the runtime type, public or not. GetField returns null for
        /// an unknown name, so the GetValue call would then throw NullReferenceException.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        private static List<GameObject> Balls
        {
            get { return Field<List<GameObject>>(Controller, "ballsInScreen"); }
        }

        private static GameObject MainBall
        {
            // Returns null when no ball is flagged main.
            get { return Balls.Find(b => b.GetComponent<BallController>().MainBall); }
        }

        private static string TextOf(string path)
        {
            return Engine.Find(path).GetComponent<Text>().text;
        }

        private static int Icons(string slot)
        {
            // Each remaining ball of a colour is an icon child of its slot, so the child count
            // matches the balls-left numbers in the header.
            return Engine.Find(slot).transform.childCount;
        }

        /// <summary>
        /// Presses the mouse on the waiting ball, drags the cursor (dx, dy) units from it for a frame and
        /// lets go; then waits for the balls to stop.
        /// </summary>
        private static void Shoot(float dy, float wait = 4f, float dx = 0f)
        {
            Vector3 position = MainBall.transform.position;
            // The drag lasts one frame. The wait is formatted with the invariant culture so that,
            // under de-DE, 4 is not written as a comma decimal the host cannot read.
            TestGame.Run(TestGame.Mouse(position), "down", "frames 1", TestGame.Mouse(position + new Vector3(dx, dy, 0f)), "frames 1", "up",
                "wait " + wait.ToString(CultureInfo.InvariantCulture));
        }

        #region Jobs
        [Fact]
        public void MyTurn_NextSizeOfMyColourWaitsAtMyStart()
        {
            TestGame.Open("--game curling --creator 1 --turn 1 --data empty");

            GameObject ball = MainBall;
            Assert.Equal(BallController.TAG_BALL_GREEN, ball.tag);
            // Creator 1 on turn 1 throws green: the ball waits at (0, -5.5) with z -0.5 and scale
            // 1, the slots show 4 green and 5 yellow icons, and the first green icon is drawn at
            // 0.6.
            Assert.Equal(new Vector3(0f, -5.5f, -0.5f), ball.transform.position);
            Assert.Equal(1f, ball.GetComponent<BallController>().Scale);
            Assert.Equal("Shot the ball!", TextOf("Canvas/GameStateText"));
            Assert.Equal(4, Icons("Canvas/BottomLeft/GreenSlot"));
            Assert.Equal(5, Icons("Canvas/TopRight/YellowSlot"));
            Assert.Equal(0.6f, Engine.Find("Canvas/BottomLeft/GreenSlot").transform.GetChild(0).localScale.x);
        }

        /// <summary>
        /// A drag of 2 units fires the ball and locks the user. A drag of 0.05 stays below the
        /// threshold, so the ball stays Idle and nothing is locked.
        /// </summary>
        [Theory]
        [InlineData(2f, BallController.BallState.Fired, true)]
        [InlineData(0.05f, BallController.BallState.Idle, false)]
        public void Shoot_FiresOnlyAboveTheThreshold(float drag, BallController.BallState state, bool locked)
        {
            TestGame.Open("--game curling --creator 1 --turn 1 --data empty");
            GameObject ball = MainBall;

            Shoot(drag, 0.1f);

            Assert.Equal(state, ball.GetComponent<BallController>().State);
            Assert.Equal(locked, TestGame.Log.Contains("lock_user"));
        }

        [Fact]
        public void Shoot_StoppingInsideItsStartZoneIsPutBackForAnotherTry()
        {
            TestGame.Open("--game curling --creator 1 --turn 1 --data empty");
            GameObject ball = MainBall;

            // Sideways, it comes to rest at x 4.97: still overlapping the zone it started in.
            Shoot(0f, 0.5f, 1.15f);
            Assert.Equal(BallController.BallState.Fired, ball.GetComponent<BallController>().State);
            // Once the ball is at rest it goes back to the start, Idle, and no record is written,
            // so DataFile is still null.
            TestGame.Run("wait 4");

            Assert.Equal(BallController.BallState.Idle, ball.GetComponent<BallController>().State);
            Assert.Equal(new Vector3(0f, -5.5f, -0.5f), ball.transform.position);
            Assert.Null(TestGame.DataFile);
        }

        [Fact]
        public void Score_OpponentBallAtRestInMyZoneIsCollected()
        {
            TestGame.Open("--game curling --creator 1 --turn 1 --data empty");
            GameObject ball = MainBall;
            SpriteRenderer danger = Engine.Find("YellowZone/DangerZone").GetComponent<SpriteRenderer>();

            // A drag of 2.6 carries green into the yellow zone. Over the next 150 frames the
            // zone's danger sprite must pulse; the ball then shrinks to zero scale, yellow gains a
            // base point, and the header's fourth field becomes 1.
            Shoot(2.6f, 0f);
            float pulse = 0f;
            for (int i = 0; i < 150; i++)
            {
                Engine.Frame();
                pulse = Mathf.Max(pulse, danger.color.a);
            }
            TestGame.Run("wait 2");

            Assert.True(pulse > 0f);
            Assert.Equal(Vector3.zero, ball.transform.localScale);
            Assert.Equal(1, Controller.BaseScoreYellow);
            Assert.Equal("1", TextOf("Canvas/TopLeft/YellowText"));
            Assert.StartsWith("0,0,0,1,4,5*", TestGame.DataFile);
        }

        [Fact]
        public void Score_BallAtRestJustPastMyGroundScoresNothing()
        {
            TestGame.Open("--game curling --creator 1 --turn 1 --data empty");
            GameObject ball = MainBall;

            // A drag of 2.2 leaves the ball between y 4 and 4.5, just past GroundGreen's top edge
            // at y 4, so it is not a point and green's text stays 0.
            Shoot(2.2f);

            Assert.InRange(ball.transform.position.y, 4f, 4.5f);
            Assert.False(ball.GetComponent<BallController>().IsPoint);
            Assert.Equal("0", TextOf("Canvas/BottomRight/GreenText"));
        }

        [Fact]
        public void TurnEnd_RecordIsSentAsMyMove()
        {
            TestGame.Open("--game curling --creator 1 --turn 1 --data empty --opponent Bob");

            Shoot(2f);

            // A drag of 2 lands on GroundGreen. The record keeps the header 0,0,0,0,4,5 and starts
            // the ball with prefix 0,0,1 and the start sample 0,-5.50,0; green's text becomes 1.
            Assert.StartsWith("0,0,0,0,4,5*0,0,1|0,-5.50,0&", TestGame.DataFile);
            Assert.Contains("player_move", TestGame.Log);
            Assert.Equal("Waiting for \nBob's move!", TextOf("Canvas/GameStateText"));
            Assert.Equal("1", TextOf("Canvas/BottomRight/GreenText"));
        }

        [Fact]
        public void Replay_PlaysTheSamplesThenGivesMyTurn()
        {
            // Creator 0 on turn 1 plays yellow after green's recorded ball has been replayed.
            TestGame.Open("--game curling --creator 0 --turn 1 --data file", "0,0,0,0,4,5*" + GreenOnGround);
            // The scene opened two frames ago: the replay shows its second sample, then its third.
            GameObject replayed = Balls[0];
            Assert.Equal(-2f, replayed.transform.position.y);
            Assert.DoesNotContain("replay_finished", TestGame.Log);
            TestGame.Run("frames 1");
            Assert.Equal(2.5f, replayed.transform.position.y);
            // Five more frames finish the replay. Yellow then gets the main ball, and its slots
            // sit in the opposite corners: green top right, yellow bottom left.
            TestGame.Run("frames 5");

            Assert.Contains("replay_finished", TestGame.Log);
            Assert.Equal(BallController.TAG_BALL_YELLOW, MainBall.tag);
            Assert.Equal("Shot the ball!", TextOf("Canvas/GameStateText"));
            Assert.Equal(4, Icons("Canvas/TopRight/GreenSlot"));
            Assert.Equal(4, Icons("Canvas/BottomLeft/YellowSlot"));
        }

        [Fact]
        public void Replay_ThenMyNewBallIsShotBesideMyReplayedOne()
        {
            // Green's ball and yellow's ball are both replayed, then after 10 frames the new green
            // ball is shot.
            TestGame.Open("--game curling --creator 1 --turn 1 --data file",
                "0,0,0,0,4,4*0,0,1|0,-5.5,0&0,-2,1&0,2.5,2%1,1,1|0,5.5,0&0,3,1&0,-2.5,2");
            TestGame.Run("frames 10");
            GameObject ball = MainBall;

            Shoot(2f);

            Assert.Equal(BallController.BallState.Dead, ball.GetComponent<BallController>().State);
            Assert.True(ball.transform.position.y > -5f);
            Assert.Contains("player_move", TestGame.Log);
        }

        [Fact]
        public void Replay_RecordWithNoBallsGivesTheTurnToWhoeverIsNext()
        {
            // With a header and no balls the replay finishes at once, and yellow, for creator 0,
            // gets the turn.
            TestGame.Open("--game curling --creator 0 --turn 1 --data file", "0,0,0,0,4,5*");

            Assert.Contains("replay_finished", TestGame.Log);
            Assert.Equal(BallController.TAG_BALL_YELLOW, MainBall.tag);
            Assert.Equal("Shot the ball!", TextOf("Canvas/GameStateText"));
        }

        [Fact]
        public void Replay_BallSizesReadAndWrittenWithAPointWhateverTheDeviceCulture()
        {
            CultureInfo device = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so 0.6 must be read and written with
            // the invariant point whatever the device culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                TestGame.Open("--game curling --creator 1 --turn 1 --data file",
                    "0,0,0,0,4,4*0,0,0.6|0,-5.5,0&0,-2,1&0,2.5,2%1,1,1|0,5.5,0&0,3,1&0,-2.5,2");
                Assert.Equal(0.6f, Balls[0].GetComponent<BallController>().Scale);
                TestGame.Run("frames 10");
                Shoot(2f);
            }
            finally
            {
                CultureInfo.CurrentCulture = device;
            }

            // The new ball's entry is written with 0.6 and a point.
            Assert.Contains("%2,0,0.6|", TestGame.DataFile);
        }

        [Fact]
        public void End_ABaseScoreStillFlyingCountsOnce()
        {
            // Yellow, the player here, has its last ball; green's replayed ball rests in the yellow
            // zone (the yellow point it made) while yellow's still slides, so that point flies in.
            string yellowSliding = "1,1,1|" + string.Join("&", Array.ConvertAll(new int[15], i => "2,5.5," + i));
            // Header 0,0,0,1,0,1: yellow has a pending new base point of 1 and one ball left. Its
            // 15 samples are all 2,5.5,0, because the int array holds only zeros.
            TestGame.Open("--game curling --creator 0 --turn 1 --data file", "0,0,0,1,0,1*" + yellowSliding + "%0,0,1|0,-5.5,0&0,0,1&0,6,2");
            TestGame.Run("wait 2");
            Assert.Equal(1, Controller.BaseScoreYellow);

            // Into the green zone: a green point, still flying when the game ends.
            Shoot(-2.6f);

            Assert.Contains("\"game_state\":\"draw\"", TestGame.Log);
            // Yellow's point is counted once and green's is counted too, giving a draw at 1 - 1.
            Assert.Equal("1 - 1", TextOf("Canvas/WinLosePanel/DrawPanel/Score"));
        }

        [Fact]
        public void End_LastShotSendsTheResult()
        {
            // Yellow, the player here, starts 2 up with its last ball to throw.
            TestGame.Open("--game curling --creator 0 --turn 1 --data file", "0,0,2,0,0,1*" + GreenOnGround);
            TestGame.Run("frames 5");

            // A drag of -2 sends yellow down onto GroundYellow. Yellow's 2 base points plus this
            // shot make 3 against green's 1 from the replayed ball, and the written header drops
            // yellow's balls left to 0.
            Shoot(-2f);

            Assert.Contains("\"command\":\"game_finished\"", TestGame.Log);
            Assert.Contains("\"game_state\":\"win\"", TestGame.Log);
            Assert.StartsWith("0,0,2,0,0,0*", TestGame.DataFile);
            Assert.True(Engine.Find("Canvas/WinLosePanel/WinPanel").activeInHierarchy);
            Assert.Equal("3 - 1", TextOf("Canvas/WinLosePanel/WinPanel/Score"));
        }

        [Theory]
        [InlineData("--creator 1 --state LOSE", "LosePanel", "1 - 2")]
        [InlineData("--creator 0 --state WIN", "WinPanel", "2 - 1")]
        public void End_GameFinishedMessageReplaysAndShowsTheResult(string options, string panel, string score)
        {
            // Header yellow 2 with green's ball on GroundGreen. Creator 1, green, sees LOSE at 1 -
            // 2; creator 0, yellow, sees WIN at 2 - 1, so the player's own score is shown first.
            TestGame.Open("--game curling --command GAME_FINISHED --data file " + options, "0,0,2,0,0,0*" + GreenOnGround);
            TestGame.Run("frames 5");

            Assert.True(Engine.Find("Canvas/WinLosePanel/" + panel).activeInHierarchy);
            Assert.Equal(score, TextOf("Canvas/WinLosePanel/" + panel + "/Score"));
        }

        [Fact]
        public void PlayAgain_StartsAFreshGameSentAsPlayAgain()
        {
            TestGame.Open("--game curling --command GAME_FINISHED --state LOSE --data file", "0,0,2,0,0,0*" + GreenOnGround);
            // Play again closes the panel and leaves one ball, zero scores and full icon counts;
            // the next shot is sent as play_again with a fresh header.
            TestGame.Run("frames 5", "click Canvas/WinLosePanel/PlayAgainButton", "wait 0.2");

            Assert.False(Engine.Find("Canvas/WinLosePanel").activeSelf);
            Assert.Single(Balls);
            Assert.Equal(0, Controller.BaseScoreYellow);
            Assert.Equal(4, Icons("Canvas/BottomLeft/GreenSlot"));
            Assert.Equal(5, Icons("Canvas/TopRight/YellowSlot"));

            Shoot(2f);

            Assert.Contains("play_again", TestGame.Log);
            Assert.StartsWith("0,0,0,0,4,5*", TestGame.DataFile);
        }

        [Fact]
        public void TestConfig_PlayBackStartsFromTheIndexedFileOnMyTurn()
        {
            // The directory path ends in a separator because the record file, named after
            // dataIndex 3, is written as dir + 3.txt.
            string dir = Path.Combine(Path.GetTempPath(), "curling-playback-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + "3.txt", "0,0,0,0,4,5*" + GreenOnGround);
            Environment.SetEnvironmentVariable(CurlingScene.TestConfigVariable,
                "{\"state\":0,\"dataPath\":\"" + dir.Replace("\\", "\\\\") + "\",\"dataIndex\":3}");
            try
            {
                TestGame.Open("--game curling --creator 0 --turn 0 --data empty");
                TestGame.Run("frames 5");
            }
            finally
            {
                // The variable is cleared in finally so that later scenes open without this
                // config.
                Environment.SetEnvironmentVariable(CurlingScene.TestConfigVariable, null);
            }

            // The loaded record's ball plus yellow's waiting main ball.
            Assert.Equal(2, Balls.Count);
            Assert.Equal(BallController.TAG_BALL_YELLOW, MainBall.tag);
            Assert.Equal("Shot the ball!", TextOf("Canvas/GameStateText"));
        }
        #endregion

        #region Rules
        /// <summary>
        /// Examples: 2.004 is written 2, 1.237 is written 1.24, -0.5 is written -0.50, and 2.995
        /// becomes 3.
        /// </summary>
        [Theory]
        [InlineData(2.004f, 1.237f, 5, "2,1.24,5")]
        [InlineData(-0.5f, 2.995f, 0, "-0.50,3,0")]
        public void DataItem_ShortForm(float x, float y, int t, string text)
        {
            Assert.Equal(text, new DataItem(x, y, t).ToString());
        }

        /// <summary>
        /// The same item comes from either a JSON object or plain x,y,t text.
        /// </summary>
        [Theory]
        [InlineData("{\"x\":1.5,\"y\":-2,\"t\":7}")]
        [InlineData("1.5,-2,7")]
        public void DataItem_ParsesJsonAndText(string payload)
        {
            DataItem item = DataItem.fromString(payload);

            Assert.Equal(1.5f, item.x);
            Assert.Equal(-2f, item.y);
            Assert.Equal(7, item.t);
        }

        [Fact]
        public void DataItem_TextWithTooFewPartsThrows()
        {
            // With only two parts, reading the third throws.
            Assert.Throws<IndexOutOfRangeException>(() => DataItem.fromString("1.5,-2"));
        }

        /// <summary>
        /// Four fields are green, yellow, green left and yellow left, with the new scores left at
        /// 0. Six fields put each new score after its base score.
        /// </summary>
        [Theory]
        [InlineData("2,1,3,4", 2, 0, 1, 0, 3, 4)]
        [InlineData("2,5,1,6,3,4", 2, 5, 1, 6, 3, 4)]
        public void Header_SetsBaseScoresAndTrimsTheQueues(string header, int green, int newGreen, int yellow, int newYellow, int greenLeft, int yellowLeft)
        {
            TestGame.Open("--game curling --creator 1 --turn 0 --data file", header + "*" + GreenOnGround);
            TestGame.Run("frames 5");

            GameController controller = Controller;
            Assert.Equal(new[] { green, newGreen, yellow, newYellow },
                new[] { controller.BaseScoreGreen, controller.NewBaseScoreGreen, controller.BaseScoreYellow, controller.NewBaseScoreYellow });
            Assert.Equal(greenLeft, Icons("Canvas/BottomLeft/GreenSlot"));
            Assert.Equal(yellowLeft, Icons("Canvas/TopRight/YellowSlot"));
        }

        [Theory]
        [InlineData(0.5f, 1f)]
        [InlineData(1.4f, 0.7f)]
        [InlineData(2f, 0.5f)]
        public void VelocityCoefficient_ShrinksWithScale(float scale, float coefficient)
        {
            MethodInfo formula = typeof(BallController).GetMethod("velocityCoefFormula", BindingFlags.Instance | BindingFlags.NonPublic);

            // The private formula is invoked on an instance built without a constructor and
            // compared to four decimal places: 0.5 gives 1, 1.4 gives 0.7, 2 gives 0.5.
            Assert.Equal(coefficient, (float)formula.Invoke(RuntimeHelpers.GetUninitializedObject(typeof(BallController)), new object[] { scale }), 4);
        }
        #endregion
    }
}
