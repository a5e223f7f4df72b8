/*
 * Plays backgammon games through the test host and checks the board, the dice, the game state and
 * the turn the game sends. Each test opens a game with New or OpenBoard, then rolls seeded dice,
 * touches and releases checkers with mouse steps, and lets frames or seconds pass before it
 * asserts. OpenBoard builds a JSON turn whose lanes are numbered 23 minus the user's lane. Lane,
 * Possible and the board checks read the running game through the static GameEngine.Instance, so
 * they need a game opened first. A sent turn is read back from TestGame.DataFile, and several
 * tests reopen the game with that file as the other player.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Backgammon.Scripts;
using Host.Scenes;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Backgammon through the host: boot scene, JavaEmulator, bridge, the scene, the frame loop.
    /// The user is White (creator 1) unless a test says otherwise; boards are given in the user's
    /// own point numbers and sent as the opponent's turn.
    /// </summary>
    public class BackgammonTests
    {
        private static GameEngine Game
        {
            get { return GameEngine.Instance; }
        }

        #region Helpers
        /// <summary>
        /// The default opens as creator 1 on turn 1 with --data empty; callers that pass --data
        /// file also pass the JSON of a turn as data.
        /// </summary>
        private static void New(string options = "--creator 1 --turn 1 --data empty", string data = null)
        {
            TestGame.Open("--game backgammon " + options, data);
        }

        /// <summary>
        /// Opens with the opponent's (Black's) turn that leaves this board, and waits out its replay.
        /// </summary>
        private static void OpenBoard(int whiteHit, int whiteCollected, params (int Lane, GameColor Color, int Count)[] lanes)
        {
            var turn = new TurnInfo { HitLaneWhiteCount = whiteHit, CollectLaneWhiteCount = whiteCollected };
            // Renumbers each lane for the sender: the user's lane 0 becomes LaneNo 23, lane 20
            // becomes 3.
            foreach (var lane in lanes)
                turn.Lanes.Add(new TurnInfo.LaneInfo { LaneNo = 23 - lane.Lane, LaneColor = lane.Color, CheckerCount = lane.Count });
            New("--creator 1 --turn 1 --data file", JsonUtility.ToJson(turn));
            TestGame.Run("wait 0.5");
        }

        /// <summary>
        /// Seeds Random so that the dice fall as asked (die 1 draws first), then taps the button.
        /// </summary>
        private static void Roll(int die1, int die2)
        {
            // Tries seeds from 0 upward until the first two Range(1, 7) draws, each 1 to 6, equal
            // die1 then die2; a die outside 1 to 6 never matches and the loop does not end.
            var seed = 0;
            while (true)
            {
                Random.InitState(seed);
                if (Random.Range(1, 7) == die1 && Random.Range(1, 7) == die2)
                    break;
                seed++;
            }
            // The search used up draws, so the found seed is set again; the click then draws the
            // same two values, provided nothing else draws from Random before the dice.
            Random.InitState(seed);
            TestGame.Run("click RollButton", "wait 1");
        }

        private static Transform Lane(int i)
        {
            return Game.Lanes.transform.GetChild(i);
        }

        private static GameObject Top(Transform lane)
        {
            // The last child is the top checker; the lane needs at least one child, since an empty
            // lane passes index -1.
            return lane.GetChild(lane.childCount - 1).gameObject;
        }

        /// <summary>
        /// Presses the mouse where the checker is: the press reaches what lies under it.
        /// </summary>
        private static void Touch(GameObject checker)
        {
            // Moves the pointer to the checker's world position, presses and runs one frame; the
            // button stays down until Release sends up.
            TestGame.Run(TestGame.Mouse(checker.transform.position), "down", "frames 1");
        }

        private static void Release(Vector3 world)
        {
            // Moves the pointer while still pressed, runs a frame, lets go, then runs twenty
            // frames before the caller looks at the board.
            TestGame.Run(TestGame.Mouse(world), "frames 1", "up", "frames 20");
        }

        private static void Drag(int from, int to)
        {
            Touch(Top(Lane(from)));
            Release(BackgammonScene.LanePosition(to));
        }

        private static string Possible()
        {
            // Lists the board lanes 0 to 23 shown as targets, in rising order joined by commas,
            // e.g. "3,8"; no target gives an empty string.
            return string.Join(",", Enumerable.Range(0, 24).Where(i =>
                Lane(i).GetComponent<LaneController>().GetSpriteState() == LaneController.SpriteState.Possible));
        }

        private static TurnInfo Sent()
        {
            return JsonUtility.FromJson<TurnInfo>(TestGame.DataFile);
        }

        private static string Moves(TurnInfo turn)
        {
            // Writes each move as type:from>to in the order recorded, e.g. "Move:0>3 Move:3>8".
            return string.Join(" ", turn.Moves.Select(m => m.MoveType + ":" + m.From + ">" + m.To));
        }

        /// <summary>
        /// The first turn of a new game: 3-5 played 0 to 3 to 8.
        /// </summary>
        private static void PlayFirstTurn()
        {
            New();
            // With 3-5 the two drags spend the 3 (0 to 3) and then the 5 (3 to 8), so both dice
            // are used and the turn is sent.
            Roll(3, 5);
            Drag(0, 3);
            Drag(3, 8);
        }
        #endregion

        #region Jobs
        [Fact]
        public void NewGameHasTheOpeningLayoutAndTheRollButton()
        {
            New();
            // The opening layout in the user's numbering: 2 + 5 + 3 + 5 = 15 checkers a side, each
            // Black lane at 23 minus a White one (0 to 23, 11 to 12, 16 to 7, 18 to 5).
            var white = new Dictionary<int, int> { { 0, 2 }, { 11, 5 }, { 16, 3 }, { 18, 5 } };
            var black = new Dictionary<int, int> { { 23, 2 }, { 12, 5 }, { 7, 3 }, { 5, 5 } };
            for (var i = 0; i < 24; i++)
            {
                int count;
                // When White's lookup fails, Black's TryGetValue sets count again, to 0 if neither
                // holds the lane, which then must be empty and Gray.
                var color = white.TryGetValue(i, out count) ? GameColor.White : black.TryGetValue(i, out count) ? GameColor.Black : GameColor.Gray;
                Assert.Equal(count, Lane(i).childCount);
                Assert.Equal(color, Lane(i).GetComponent<LaneController>().LaneColor);
            }
            Assert.Equal(GameColor.White, Game.UserColor);
            Assert.Equal(GameState.MyTurn, Game.GetGameState());
            Assert.True(Game.RollButtonDice.activeInHierarchy);
            // Nothing has been sent before the first roll.
            Assert.Null(TestGame.DataFile);
        }

        [Fact]
        public void RollGivesTwoDiceAndTheirMoves()
        {
            New();
            Roll(3, 5);
            // Each die and their sum, 3 + 5 = 8, are offered as moves.
            Assert.Equal(new[] { 3, 5, 8 }, Game.AvailableMoves);
            Assert.Equal(new[] { 3, 5 }, Game.MyTurnInfo.Dice);
            var die2 = Game.Die2.GetComponent<DieRoller>();
            Assert.Same(die2.DiceSprites[4], die2.SpriteRenderer.sprite);
            Assert.Equal(GameState.Play, Game.GetGameState());
            Assert.Contains("lock_user", TestGame.Log);

            // A second click after the roll leaves the moves as they were, so the dice are not
            // rolled again.
            TestGame.Run("click RollButton", "wait 1");
            Assert.Equal(new[] { 3, 5, 8 }, Game.AvailableMoves);
        }

        [Fact]
        public void RollWithNoLegalMovePassesTheTurnAtOnce()
        {
            // White has one checker to enter and Black holds lanes 0 and 1 with two each; a 1
            // enters at lane 0 and a 2 at lane 1, so neither die can be played and the turn goes
            // out with no moves.
            OpenBoard(1, 0, (0, GameColor.Black, 2), (1, GameColor.Black, 2), (10, GameColor.White, 14));
            Roll(1, 2);
            Assert.Equal(GameState.WaitForOpponent, Game.GetGameState());
            Assert.Equal(new[] { 1, 2 }, Sent().Dice);
            Assert.Empty(Sent().Moves);
        }

        [Fact]
        public void TouchShowsTargetsAndReleaseMovesAndSpendsTheDie()
        {
            New();
            Roll(3, 5);
            var checker = Top(Lane(0));
            Touch(checker);
            // Lane 5 holds five Black checkers, so the 5 is blocked and only 3 and 3 + 5 = 8 are
            // offered.
            Assert.Equal("3,8", Possible());

            // A drop on a lane that is not a target leaves the checker on lane 0 and spends no
            // die.
            Release(BackgammonScene.LanePosition(5));
            Assert.Same(Lane(0), checker.transform.parent);
            Assert.Equal(new[] { 3, 5, 8 }, Game.AvailableMoves);

            // The same checker is again on top of lane 0, so Drag moves it.
            Drag(0, 3);
            Assert.Same(Lane(3), checker.transform.parent);
            Assert.Equal(1, Lane(0).childCount);
            Assert.Equal(new[] { 5 }, Game.AvailableMoves);
            Assert.Equal("Move:0>3", Moves(Game.MyTurnInfo));
            Assert.Equal(GameState.Play, Game.GetGameState());
        }

        [Fact]
        public void EnteringOntoALoneCheckerHitsIt()
        {
            // Black has a lone checker on lane 2 and 14 on lane 20; White has one to enter and 14
            // on lane 10.
            OpenBoard(1, 0, (2, GameColor.Black, 1), (10, GameColor.White, 14), (20, GameColor.Black, 14));
            Roll(3, 1);
            var hit = Top(Game.HitLaneUser.transform);
            Touch(hit);
            // Die 1 enters at lane 0 and die 3 at lane 2.
            Assert.Equal("0,2", Possible());
            Release(BackgammonScene.LanePosition(2));

            Assert.Equal(0, Game.HitLaneUser.transform.childCount);
            Assert.Equal(1, Game.HitLaneOpponent.transform.childCount);
            Assert.Equal(GameColor.White, Lane(2).GetComponent<LaneController>().LaneColor);
            // The hit is recorded before the entry; the 3 is spent and the 1 is left.
            Assert.Equal("Hit:2>-1 Enter:-1>2", Moves(Game.MyTurnInfo));
            Assert.Equal(new[] { 1 }, Game.AvailableMoves);
        }

        [Fact]
        public void SpentDiceSendTheTurn()
        {
            PlayFirstTurn();
            var sent = Sent();
            Assert.Equal(new[] { 3, 5 }, sent.Dice);
            Assert.Equal("Move:0>3 Move:3>8", Moves(sent));
            // LaneNo 0 holds 2 checkers while the user's lane 0 now holds 1, so the sent lanes are
            // numbered 23 minus the user's lane, as OpenBoard numbers them.
            Assert.Equal(2, sent.Lanes.Single(l => l.LaneNo == 0).CheckerCount);
            Assert.Equal(8, sent.Lanes.Count);
            Assert.Equal(GameState.WaitForOpponent, Game.GetGameState());
            Assert.Contains("player_move", TestGame.Log);
            Assert.Equal("Wait for opponent", GameObject.Find("Canvas/GameStateText").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void TheOpponentSeesTheTurnMirroredAndReplayed()
        {
            PlayFirstTurn();
            // Reopens as creator 2 with the turn just sent, so Black sees the same game.
            New("--creator 2 --turn 1 --data file", TestGame.DataFile);
            Assert.Equal(GameColor.Black, Game.UserColor);
            Assert.Equal(2, Lane(0).childCount);
            Assert.Equal(GameColor.Black, Lane(0).GetComponent<LaneController>().LaneColor);
            // Black sees White's lanes at 23 minus their number, so White's lanes 0, 3 and 8 show
            // as 23, 20 and 15.
            Assert.Equal(1, Lane(20).childCount);
            Assert.Equal(0, Lane(15).childCount);

            // Within 0.75 s the replay has moved the checker from 20 to 15, but the turn has not
            // yet passed to the user.
            TestGame.Run("wait 0.75");
            Assert.Equal(0, Lane(20).childCount);
            Assert.Equal(1, Lane(15).childCount);
            Assert.Equal(1, Lane(23).childCount);
            Assert.NotEqual(GameState.MyTurn, Game.GetGameState());

            // After a further second the replay is over and the roll button is shown again.
            TestGame.Run("wait 1");
            Assert.Equal(GameState.MyTurn, Game.GetGameState());
            Assert.True(Game.RollButtonDice.activeInHierarchy);
            Assert.Contains("replay_finished", TestGame.Log);
        }

        [Fact]
        public void ClosedDoorsSendTheTurnAtOnce()
        {
            // Black holds each of lanes 0 to 5 with two or more, so no die from 1 to 6 can enter
            // White's hit checker.
            OpenBoard(1, 0, (0, GameColor.Black, 2), (1, GameColor.Black, 2), (2, GameColor.Black, 2),
                (3, GameColor.Black, 2), (4, GameColor.Black, 2), (5, GameColor.Black, 3), (10, GameColor.White, 14));
            Assert.Equal(GameState.WaitForOpponent, Game.GetGameState());
            // The turn is sent without a roll: the dice read 1,1 and the hit checker is still
            // counted.
            Assert.Equal(new[] { 1, 1 }, Sent().Dice);
            Assert.Equal(1, Sent().HitLaneWhiteCount);
        }

        [Fact]
        public void TheFifteenthCheckerBorneOffWins()
        {
            // 14 checkers borne off and one White checker left on lane 23; a 1 takes it off,
            // recorded as lane 23 to 24.
            OpenBoard(0, 14, (23, GameColor.White, 1), (5, GameColor.Black, 15));
            Roll(1, 2);
            var checker = Top(Lane(23));
            Touch(checker);
            Release(Game.CollectLaneUser.transform.position);
            Assert.Equal(15, Game.CollectLaneUser.transform.childCount);
            Assert.Equal(GameState.WinGame, Game.GetGameState());
            Assert.Contains("\"game_state\":\"win\"", TestGame.Log);
            Assert.Equal("Collect:23>24", Moves(Sent()));
            Assert.True(Engine.Find("Canvas/WinLosePanel/WinPanel").activeInHierarchy);
        }

        [Theory]
        [InlineData("WIN", "WinPanel", GameState.WinGame)]
        [InlineData("LOSE", "LosePanel", GameState.LostGame)]
        public void GameFinishedReplaysTheLastTurnAndShowsTheResult(string state, string panel, GameState end)
        {
            PlayFirstTurn();
            // The command GAME_FINISHED comes with --state WIN or LOSE; two seconds later White's
            // move shows on lane 15 and the matching panel is up.
            New("--creator 2 --turn 1 --command GAME_FINISHED --state " + state + " --data file", TestGame.DataFile);
            TestGame.Run("wait 2");
            Assert.Equal(1, Lane(15).childCount);
            Assert.Equal(end, Game.GetGameState());
            Assert.True(Engine.Find("Canvas/WinLosePanel/" + panel).activeInHierarchy);
        }

        [Fact]
        public void GameFinishedWithNoLastTurnShowsTheResult()
        {
            // With --data empty there is no turn to replay, and one second is enough for the
            // result to show.
            New("--creator 1 --turn 1 --command GAME_FINISHED --state WIN --data empty");
            TestGame.Run("wait 1");
            Assert.Equal(GameState.WinGame, Game.GetGameState());
            Assert.True(Engine.Find("Canvas/WinLosePanel/WinPanel").activeInHierarchy);
        }

        [Fact]
        public void PlayAgainStartsAFreshBoardAsWhiteAndSendsAPlayAgainMove()
        {
            PlayFirstTurn();
            New("--creator 2 --turn 1 --command GAME_FINISHED --state LOSE --data file", TestGame.DataFile);
            // Play again makes the user White although the game was opened as creator 2, and lays
            // out all 30 checkers afresh.
            TestGame.Run("wait 2", "click Canvas/WinLosePanel/PlayAgainButton", "wait 0.5");
            Assert.Equal(GameColor.White, Game.UserColor);
            Assert.Equal(GameState.MyTurn, Game.GetGameState());
            Assert.Equal(30, GameObject.FindGameObjectsWithTag("White Checker").Length + GameObject.FindGameObjectsWithTag("Black Checker").Length);
            Assert.Equal(2, Lane(0).childCount);

            Roll(3, 5);
            Drag(0, 3);
            Drag(3, 8);
            // The next turn sent after play again is logged as play_again.
            Assert.Contains("play_again", TestGame.Log);
            Assert.Equal("Move:0>3 Move:3>8", Moves(Sent()));
        }
        #endregion

        #region Rules
        [Theory]
        [InlineData(3, 3, 6, false, "3,6")]
        [InlineData(3, 5, 8, false, "")]
        [InlineData(3, 5, 5, false, "3")]
        [InlineData(2, 5, 4, true, "2")]
        public void RemoveMoveSpendsTheDiceOfTheMove(int die1, int die2, int move, bool collect, string left)
        {
            New();
            Roll(die1, die2);
            // RemoveMove spends the dice that make up move: with 3-3 a 6 takes two 3s and leaves
            // 3,6; with 3-5 an 8 takes both; with 2-5 a bear-off of 4 takes the 5 and leaves the
            // 2.
            Game.RemoveMove(move, collect);
            Assert.Equal(left, string.Join(",", Game.AvailableMoves));
        }

        [Theory]
        [InlineData(22, false)]
        [InlineData(20, true)]
        public void BearingOffPastTheEndOnlyWithNoCheckerBehind(int lane, bool possible)
        {
            // 13 borne off, White on 20 and 22; a 5 or a 6 carries either past lane 23 (24 - 20 =
            // 4, 24 - 22 = 2). The checker on 22 may not bear off so while the one on 20 is behind
            // it; the one on 20 may.
            OpenBoard(0, 13, (20, GameColor.White, 1), (22, GameColor.White, 1), (5, GameColor.Black, 15));
            Roll(5, 6);
            Touch(Top(Lane(lane)));
            var state = Game.CollectLaneUser.GetComponent<CollectLaneController>().GetSpriteState();
            Assert.Equal(possible, state == LaneController.SpriteState.Possible);
        }

        [Theory]
        [InlineData(2, 4, "4,6")]
        [InlineData(2, 3, "")]
        [InlineData(1, 1, "1")]
        public void TwoBlockedTargetsStopTheList(int die1, int die2, string possible)
        {
            // Black blocks lanes 2 and 3. From lane 0: 2-4 offers 4 and 6 by way of the open lane
            // 4; 2-3 offers nothing, since both single targets are blocked and 5 needs one of
            // them; 1-1 offers only 1, as the next step lands on lane 2.
            OpenBoard(0, 0, (0, GameColor.White, 2), (10, GameColor.White, 13), (2, GameColor.Black, 2), (3, GameColor.Black, 2), (20, GameColor.Black, 11));
            Roll(die1, die2);
            Touch(Top(Lane(0)));
            Assert.Equal(possible, Possible());
        }
        #endregion
    }
}
