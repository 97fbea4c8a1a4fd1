// Tests of the rules the jobs rest on, through a game started from the host's scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BRIVETO.Action;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        static Character Explorer => Game.Instance.Explorer;
        static Character Monster(int i) => Game.Instance.Mummies[i];
        static (int, int) At(Character c) => (c.Row, c.Col);

        /// <summary>Calls a project method that answers through a task continuation, on the main thread, and returns its answer.</summary>
        static T OnMain<T>(Runner run, Action<Action<T>> call)
        {
            T got = default;
            Task.Factory.StartNew(() => call(v => got = v), CancellationToken.None, TaskCreationOptions.None, Engine.Scheduler);
            run.Run("wait 0.1");
            return got;
        }

        [Fact]
        public void BoardRefusesWallsGateAndBorder()
        {
            // m03: WallRight on (4,3), WallTop on (5,2), closed gate on top of (5,1)
            Play.Classic(1, 2);
            var board = Game.Instance.Board;
            Assert.False(board.CanMoveRight(4, 3));
            Assert.False(board.CanMoveLeft(4, 4));
            Assert.True(board.CanMoveLeft(4, 3));
            Assert.False(board.CanMoveUp(5, 2));
            Assert.False(board.CanMoveDown(6, 2));
            Assert.True(board.CanMoveDown(5, 2));
            Assert.False(board.CanMoveUp(5, 1));
            Assert.False(board.CanMoveDown(6, 1));
            Assert.True(board.CanMoveUp(4, 1));
            Assert.False(board.CanMoveRight(3, 7));
            Assert.False(board.CanMoveLeft(3, 0));
            Assert.False(board.CanMoveUp(7, 3));
            Assert.False(board.CanMoveDown(0, 3));

            // m01, explorer on (1,1): the board lets him onto the border, the input rule does not; the wall on his top refuses up
            var run = Play.Classic(1, 1);
            Assert.True(Game.Instance.Board.CanMoveLeft(1, 1));
            run.Moves("left", "down", "up");
            Assert.Equal((1, 1), At(Explorer));
            Assert.Equal((6, 6), At(Monster(0)));
            Assert.Equal(Turn.Explorer, Game.Instance.Turn);
            run.Moves("right");
            Assert.Equal((1, 2), At(Explorer));
        }

        [Fact]
        public void MummiesTakeTwoStepsColumnOrRowFirstScorpionsOne()
        {
            // m01: the white mummy on (6,6) closes the column gap first, two steps a turn
            var run = Play.Classic(1, 1);
            run.Moves("right");
            Assert.Equal((6, 4), At(Monster(0)));

            // the same mummy made red closes the row gap first
            run = Play.Classic(1, 1);
            ((Mummy)Monster(0)).IsRed = true;
            run.Moves("right");
            Assert.Equal((4, 6), At(Monster(0)));

            // m02: the red mummy on (4,1) has a wall below, so it takes its row instead
            run = Play.Classic(1, 4);
            run.Moves("up");
            Assert.Equal((4, 2), At(Monster(0)));

            // m06: the white scorpion on (2,2) takes one step (down, a wall on its right); a second would catch
            run = Play.Classic(1, 6);
            run.Moves("right");
            Assert.Equal((1, 2), At(Monster(0)));
            Assert.True(Explorer.Alive);

            // m07: the red scorpion on (3,3) steps down once, then onto the explorer
            run = Play.Classic(1, 7);
            run.Moves("up");
            Assert.Equal((2, 3), At(Monster(0)));
            run.Moves("left");
            Assert.Equal((2, 4), At(Monster(0)));
            Assert.False(Explorer.Alive);
        }

        [Fact]
        public void CatchKillsTheExplorerAndAMummyAbsorbsAnyMonster()
        {
            // m01: the explorer walks onto the mummy on (4,2): caught, the game is lost
            var run = Play.Classic(1, 1);
            run.Moves("right", "up", "up", "up");
            Assert.False(Explorer.Alive);
            Assert.True(Monster(0).Alive);
            Assert.Equal(Turn.Lose, Game.Instance.Turn);
            Assert.Contains("UNDO MOVE", Play.Look);

            // m05: mummies on (6,1) and (6,4) (stuck), and a scorpion added on (6,3) as the cell inspector does
            run = Play.Classic(1, 5);
            var scorpion = Game.Instance.GetOrCreate_Scorpion(2, false);
            Game.Instance.SetCharacterPosition(scorpion, 6, 3);
            run.Moves("up");
            // the scorpion stepped onto the stuck mummy: nothing happens
            Assert.Equal((6, 4), At(scorpion));
            Assert.Equal((6, 3), At(Monster(0)));
            Assert.True(scorpion.Alive && Monster(1).Alive);
            run.Moves("up");
            // the first mummy walks onto both and absorbs them
            Assert.Equal((6, 4), At(Monster(0)));
            Assert.True(Monster(0).Alive);
            Assert.False(Monster(1).Alive);
            Assert.False(scorpion.Alive);
            Assert.Equal(Turn.Explorer, Game.Instance.Turn);

            // m05 again: one mummy ends its step where the other has just left: both stay
            run = Play.Classic(1, 5);
            run.Moves("left");
            Assert.True(Monster(0).Alive && Monster(1).Alive);
            Assert.Equal(((6, 3), (5, 3)), (At(Monster(0)), At(Monster(1))));
        }

        [Fact]
        public void KeyTogglesTheGateForAnyCharacterAndAStairTakesTheExplorerOut()
        {
            // m03: the key on (1,3) opens the gate on top of (5,1); the west stair is on (6,1)
            var run = Play.Classic(1, 2);
            var board = Game.Instance.Board;
            var gate = board.GetCell(5, 1);
            var shown = gate.GetItem<Gate>().GetComponent<Animator>();
            Assert.True(gate.HasItem(ItemType.BitFence));
            Assert.False(shown.GetBool("Open"));
            run.Moves("right", "right");
            Assert.False(gate.HasItem(ItemType.BitFence));
            Assert.True(board.CanMoveUp(5, 1));
            Assert.True(shown.GetBool("Open"));
            run.Moves("up", "up", "up", "up", "left", "left", "up");
            run.Run("wait 1");
            Assert.Equal((6, 0), At(Explorer));
            Assert.Equal(Turn.None, Game.Instance.Turn);
            Assert.Contains("Base Points", Play.Look);

            // a mummy on the key opens it too: the mummy made red on (2,3) goes down onto it while the explorer stands
            run = Play.Classic(1, 2);
            gate = Game.Instance.Board.GetCell(5, 1);
            ((Mummy)Monster(0)).IsRed = true;
            Game.Instance.SetCharacterPosition(Monster(0), 2, 3);
            run.Moves("stand");
            Assert.Equal((1, 2), At(Monster(0)));
            Assert.False(gate.HasItem(ItemType.BitFence));
        }

        [Fact]
        public void TrapKillsOnlyTheExplorer()
        {
            // m04: traps on (3,3) and (2,4); the mummy put on (2,5) crosses (2,4) unharmed
            var run = Play.Classic(1, 3);
            Game.Instance.SetCharacterPosition(Monster(0), 2, 5);
            run.Moves("right");
            Assert.Equal((3, 4), At(Monster(0)));
            Assert.True(Monster(0).Alive);

            run = Play.Classic(1, 3);
            run.Moves("down", "down", "down");
            Assert.Equal((3, 3), At(Explorer));
            Assert.False(Explorer.Alive);
            Assert.Equal(Turn.Lose, Game.Instance.Turn);
        }

        [Fact]
        public void UndoRestoresPositionsLifeAndTheKey()
        {
            // m01: each undo takes back one turn of the explorer and the mummy
            var run = Play.Classic(1, 1);
            run.Moves("right", "right");
            Assert.Equal((5, 3), At(Monster(0)));
            run.Run("click Undo", "wait 0.5");
            Assert.Equal((1, 2), At(Explorer));
            Assert.Equal((6, 4), At(Monster(0)));
            run.Run("click Undo", "wait 0.5");
            Assert.Equal((1, 1), At(Explorer));
            Assert.Equal((6, 6), At(Monster(0)));

            // a catch undone gives the explorer his life back and play goes on
            run.Moves("right", "up", "up", "up");
            Assert.False(Explorer.Alive);
            run.Run("click Undo", "wait 0.5");
            Assert.True(Explorer.Alive);
            Assert.Equal((3, 2), At(Explorer));
            Assert.Equal((4, 2), At(Monster(0)));
            run.Moves("left");
            Assert.Equal((3, 1), At(Explorer));

            // m03: undoing the step onto the key closes the gate again
            run = Play.Classic(1, 2);
            var gate = Game.Instance.Board.GetCell(5, 1);
            run.Moves("right", "right");
            Assert.False(gate.HasItem(ItemType.BitFence));
            run.Run("click Undo", "wait 0.5");
            Assert.Equal((1, 2), At(Explorer));
            Assert.True(gate.HasItem(ItemType.BitFence));

            // m01: a stand is a turn of its own, and an undo while a turn is under way does nothing
            run = Play.Classic(1, 1);
            run.Moves("right");
            run.Run("key stand", "wait 0.3", "click Undo", "wait 2.5", "click Undo", "wait 0.5");
            Assert.Equal((1, 2), At(Explorer));
            Assert.Equal((6, 4), At(Monster(0)));
        }

        [Fact]
        public void ClassicPointsBonusAndRanks()
        {
            Play.MainMenu();
            var data = Data.Instance;
            Assert.Equal(100, data.Classic_CalcBasePoint(1, 1));
            Assert.Equal(185, data.Classic_CalcBasePoint(2, 3));
            Assert.Equal(695, data.Classic_CalcBasePoint(8, 15));
            Assert.Equal(90, data.Classic_CalcBonusPoint(1, 1, 0f));
            Assert.Equal(130, data.Classic_CalcBonusPoint(2, 3, 20f));
            Assert.Equal(0, data.Classic_CalcBonusPoint(2, 3, 60f));
            Assert.Equal(0, data.Classic_CalcBonusPoint(2, 3, 100f));

            var ranks = Play.Get<RankAssets>(Game.Instance, "_rankAssets");
            string Rank(int point)
            {
                string name = null;
                int next = 0;
                var found = ranks.GetRankByPoint(point, ref name, ref next);
                return name + " " + next + " " + found;
            }
            Assert.Equal("Tourist 500 True", Rank(150));
            Assert.Equal("Digger 1500 True", Rank(500));
            Assert.Equal("Royal Guard 55000 True", Rank(54999));
            Assert.Equal("Pharaoh 55000 False", Rank(55000));
            Assert.Equal("Pharaoh 55000 False", Rank(-1));
        }

        [Fact]
        public void UserJsonAdventureScoresAndOldVersionMigration()
        {
            var prefs = Path.Combine(Path.GetTempPath(), "rules-prefs-" + Guid.NewGuid() + ".json");
            try
            {
                // the old version's keys, "chapter*100+stage" adventure scores (chapter 12 twice: the last wins)
                var run = Play.Start(null, prefs);
                PlayerPrefs.SetInt("key_cls_total_point", 1234);
                PlayerPrefs.SetInt("key_cls_chapter", 2);
                PlayerPrefs.SetInt("key_cls_stage", 9);
                PlayerPrefs.SetInt("key_purchased", 1);
                PlayerPrefs.SetString("key_adv_score", "305,1207,1214");
                run.Run("wait 4");
                var user = Data.Instance.User;
                Assert.Equal((1234, 2, 9, true), (user.ClsTotalPoint, user.ClsChapter, user.ClsStage, user.Purchased));
                Assert.Equal(new Dictionary<int, int> { { 3, 5 }, { 12, 14 } }, user.AdvScores);
                var leaders = OnMain<List<Leader>>(run, got => FBDatabase.Instance.GetLeaderBoard(got));
                Assert.Equal(user.Id + ":1234", string.Join(" ", leaders.Select(l => l.UserId + ":" + l.Score)));

                // the adventure scores travel as one "chapter:stage" string
                var json = user.ToJson();
                Assert.Contains("\"aSc\":\"3:5,12:14\"", json);
                Assert.Equal("", user.AdvScoreSt);
                var copy = User.Deserialize(json);
                Assert.Equal((1234, 2, 9, true), (copy.ClsTotalPoint, copy.ClsChapter, copy.ClsStage, copy.Purchased));
                Assert.Equal(user.AdvScores, copy.AdvScores);
                Assert.Equal(new Dictionary<int, int> { { 1, 5 }, { 2, 16 } }, User.Deserialize("{\"aSc\":\"1:5,,x,2:16\"}").AdvScores);
                Assert.Empty(User.Deserialize("{}").AdvScores);

                // CopyFrom takes the progress but keeps the id, the save time and the purchase
                var (id, time) = (user.Id, user.Timestamp);
                user.CopyFrom(User.Deserialize("{\"cPo\":7,\"pur\":false,\"_time\":5,\"aSc\":\"4:2\"}"));
                Assert.Equal((7, id, time, true), (user.ClsTotalPoint, user.Id, user.Timestamp, user.Purchased));
                Assert.Equal(new Dictionary<int, int> { { 4, 2 } }, user.AdvScores);

                // only once: the next start keeps the migrated record
                run = Play.Start(null, prefs);
                PlayerPrefs.SetInt("key_cls_total_point", 1);
                run.Run("wait 4");
                Assert.Equal(1234, Data.Instance.Classic_TotalPoint);
                Assert.Equal(new Dictionary<int, int> { { 3, 5 }, { 12, 14 } }, Data.Instance.Adventure_Scores);

                // nor after a later version raises the client version, the old keys still there
                run = Play.Start(null, prefs);
                PlayerPrefs.SetInt("key_client_version", 1);
                run.Run("wait 4");
                Assert.Equal(1234, Data.Instance.Classic_TotalPoint);
            }
            finally
            {
                File.Delete(prefs);
            }
        }

        [Fact]
        public void LeaderboardKeepsEachBestScoreAndDropsTheLowestOfThree()
        {
            // an install already on this version (no migration pushes the local player); players made through Data.CreateUser
            var run = Play.Start();
            PlayerPrefs.SetInt("key_client_version", 2);
            run.Run("wait 4");
            string Score(string id, int points)
            {
                Data.Instance.CreateUser(id);
                Data.Instance.Classic_AddPoint(points);
                FBDatabase.Instance.UpdateLeaderBoard();
                var board = OnMain<List<Leader>>(run, got => FBDatabase.Instance.GetLeaderBoard(got));
                return string.Join(" ", board.Select(l => l.UserId + ":" + l.Score));
            }
            // one entry a player, raised only by a higher score; at most three: a newcomer below the lowest is refused, else (a tie too) replaces it
            Assert.Equal("A:300", Score("A", 300));
            Assert.Equal("A:300", Score("A", 200));
            Assert.Equal("A:400", Score("A", 400));
            Assert.Equal("A:400 B:100", Score("B", 100));
            Assert.Equal("A:400 C:250 B:100", Score("C", 250));
            Assert.Equal("A:400 C:250 B:100", Score("D", 50));
            Assert.Equal("A:400 C:250 D:150", Score("D", 150));
            Assert.Equal("A:400 C:250 E:150", Score("E", 150));
        }

        [Fact]
        public void NewerServerRecordReplacesTheLocalOne()
        {
            var db = Path.Combine(Path.GetTempPath(), "rules-db-" + Guid.NewGuid() + ".json");
            Runner Device(string localRecord, string savedAt)
            {
                var run = Play.Start(null, dbFile: db);
                PlayerPrefs.SetString("key_user_id", "U7");
                PlayerPrefs.SetInt("key_client_version", 2);
                if (localRecord != null)
                {
                    PlayerPrefs.SetString("key_user", localRecord);
                    PlayerPrefs.SetString("key_save_time", savedAt);
                }
                run.Run("wait 4");
                return run;
            }
            try
            {
                // one device saves 700 points to the server; a tie goes to the server
                Device(null, null);
                Data.Instance.Classic_AddPoint(700);
                FBDatabase.Instance.UpdateUser();
                var saved = long.Parse(PlayerPrefs.GetString("key_save_time"));
                Assert.True(Data.Instance.IsNewServerUserData(saved));
                Assert.False(Data.Instance.IsNewServerUserData(saved - 1));

                // another with an older local record takes the server's
                Device("{\"cPo\":5}", "1");
                Assert.Equal(700, Data.Instance.Classic_TotalPoint);

                // one with a newer local record sends it up instead
                var run = Device("{\"cPo\":5}", "99999999999");
                Assert.Equal(5, Data.Instance.Classic_TotalPoint);
                Assert.Equal(5, OnMain<User>(run, got => FBDatabase.Instance.GetUser("U7", (ok, u) => got(u))).ClsTotalPoint);
            }
            finally
            {
                File.Delete(db);
            }
        }

        [Fact]
        public void SeriesActionAddsUpItsChildrenAndGoesOnAfterAFailure()
        {
            var run = Play.Start();
            run.Run("wait 4");
            Action<float> progress1 = null;
            Action<bool> finish1 = null, finish2 = null;
            var second = new ActionFunction(1, (p, f) => finish2 = f);
            var series = new SeriesAction().AddChild(new ActionFunction(3, (p, f) => (progress1, finish1) = (p, f))).AddChild(second);
            ActionManager.Instance.AddAction(series);
            run.Run("wait 0.05");
            Assert.Equal(4, series.Value);
            Assert.NotNull(finish1);
            Assert.Null(finish2);
            progress1(0.5f);
            run.Run("wait 0.05");
            Assert.Equal(1.5f, series.ValueDone);
            Assert.Equal(0.375f, series.PercentDone);
            finish1(true);
            run.Run("wait 0.05");
            Assert.Equal(3, series.ValueDone);
            Assert.NotNull(finish2);
            // the second fails: its part stays undone, the series still ends
            finish2(false);
            run.Run("wait 0.05");
            Assert.Equal(ActionStatus.Failured, second.Status);
            Assert.Equal(0.75f, series.PercentDone);
            Assert.Equal(ActionStage.Finish, series.Stage);
            Assert.Equal(ActionStatus.Succeed, series.Status);

            // a series that breaks on failure stops there and never starts the next child
            var started = false;
            series = new SeriesAction(true)
                .AddChild(new ActionFunction(1, (p, f) => f(false)))
                .AddChild(new ActionFunction(1, (p, f) => started = true));
            ActionManager.Instance.AddAction(series);
            run.Run("wait 0.1");
            Assert.Equal(ActionStatus.Failured, series.Status);
            Assert.Equal(ActionStage.Finish, series.Stage);
            Assert.False(started);

            // and goes on after children that succeed without reporting progress
            series = new SeriesAction(true).AddChild(new ActionDelay(0.1f)).AddChild(new ActionDelay(0.1f));
            ActionManager.Instance.AddAction(series);
            run.Run("wait 0.5");
            Assert.Equal(ActionStatus.Succeed, series.Status);
        }

        [Fact]
        public void AFallingBlockStopsOnItsTargetAndBreaks()
        {
            var run = Play.Start();
            var go = new GameObject("Block");
            var animator = go.AddComponent<Animator>();
            go.AddComponent<Block>().Fall(new Vector3(0, -1.02f, 0));
            run.Run("wait 2");
            Assert.True(animator.GetBool("Break"));
            Assert.Equal(-1.02f, go.transform.position.y, 2);
        }

        [Fact]
        public void DialogButtonsStayLockedWhileTheyCountDown()
        {
            // the quit-to-main confirm counts down 2 seconds
            var run = Play.Classic(1, 1);
            run.Run("click QuitToMain", "wait 0.1");
            Assert.True(Play.Shows("text YesLabel: YES (2)") && Play.Shows("text NoLabel: NO (2)"));
            Assert.True(Play.Shows("button Yes [YES (2)] (locked)") && Play.Shows("button No [NO (2)] (locked)"));
            run.Run("click Yes", "wait 1");
            Assert.True(Play.Shows("text YesLabel: YES (1)"));
            Assert.True(Dialogs.Default.HasAnyDialog);
            run.Run("wait 1");
            Assert.True(Play.Shows("text YesLabel: YES") && Play.Shows("button Yes [YES]") && Play.Shows("button No [NO]"));
            run.Run("click No", "wait 0.1");
            Assert.False(Dialogs.Default.HasAnyDialog);
            Assert.True(Play.Shows("button QuitToMain"));
        }
    }
}
