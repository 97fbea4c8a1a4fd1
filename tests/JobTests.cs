// One test a job, each played from the host as a player would.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BRIVETO.Sound;
using Firebase.Database;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class JobTests
    {
        /// <summary>
        /// Builds a reference below the root of the default database instance; the tests use it
        /// both to seed server data before a start and to read back what the game wrote.
        /// </summary>
        static DatabaseReference Db(string path) => FirebaseDatabase.DefaultInstance.RootReference.Child(path);

        /// <summary>
        /// Blocks on the read with .Result, so the JSON is what the database holds at the moment of
        /// the call; the assertions search that raw text by substring.
        /// </summary>
        static string Json(string path) => Db(path).GetValueAsync().Result.GetRawJsonValue();

        /// <summary>
        /// True when the cell at that row and column holds a BitFence item; KeyGateTrapAndStairs
        /// reads this as the gate still being in place.
        /// </summary>
        static bool Fence(int row, int col) => Game.Instance.Board.GetCell(row, col).HasItem(ItemType.BitFence);

        /// <summary>Loads classic chapter/stage of the running game through its own Reset button.</summary>
        static void Level(Runner run, int chapter, int stage)
        {
            // Both progress fields are written before UpdateData so the game picks up the pair
            // together; the Reset click then rebuilds the level from them, and the 6-second wait
            // lets it come in before the caller continues.
            Data.Instance.Classic_Chapter = chapter;
            Data.Instance.Classic_Stage = stage;
            Game.Instance.UpdateData();
            run.Run("click Reset", "wait 6");
        }

        [Fact]
        public void LoadingSignsInLinksChecksTheUserAndEnablesPlay()
        {
            var run = Play.Start("acc1");
            // The music source is fetched once, before any wait, so the later checks see this same
            // AudioSource switch its clip from loading to theme.
            var bgm = Play.Get<AudioSource>(SoundManager.Instance, "_source_BGM");
            run.Run("wait 0.2");
            // Look marks a button that cannot be clicked yet with "(locked)"; at 0.2 seconds
            // loading has not finished.
            Assert.Contains("button Play [PLAY] (locked)", Play.Look);
            Assert.Equal("loading", bgm.clip.name);
            run.Run("wait 4");
            Assert.DoesNotContain("(locked)", Play.Look);
            // A fillAmount of exactly 1 means the loading bar reached its end; indexing [0]
            // expects the loading layer to still exist at this point.
            Assert.Equal(1f, Play.Get<Image>(UnityEngine.Object.FindObjectsOfType<LoadingLayer>()[0], "_progress").fillAmount);
            var id = Data.Instance.UserId;
            // The links node maps the account id to a user id, so links/acc1 must hold the id the
            // game now uses.
            Assert.Equal(id, Db("links/acc1").GetValueAsync().Result.Value);
            Assert.NotNull(Json("users/" + id));
            run.Run("wait 2");
            Assert.Equal("theme", bgm.clip.name);

            // An account already linked to a user with a newer server copy takes that user and its progress.
            run = Play.Start("acc2");
            // The database is seeded right after the start and before any wait, so the link to
            // U777777 and its record are already there when loading looks the account up.
            Db("links/acc2").SetValueAsync("U777777");
            // The short keys map to progress fields: cCh comes back as Classic_Chapter 3 and cPo
            // as Classic_TotalPoint 4000 in the assertions below.
            Db("users/U777777").SetRawJsonValueAsync("{\"cCh\":3,\"cSt\":7,\"cPo\":4000,\"_time\":99}");
            run.Run("wait 4");
            Assert.Equal("U777777", Data.Instance.UserId);
            Assert.Equal("U777777", PlayerPrefs.GetString("key_user_id"));   // the next start keeps it
            Assert.Equal(3, Data.Instance.Classic_Chapter);
            Assert.Equal(4000, Data.Instance.Classic_TotalPoint);
        }

        [Fact]
        public void LeaderboardListsLeadersByScoreAndAddsThePlayerInRed()
        {
            var run = Play.Start();
            // The leaders are seeded out of score order (300, 900, 500), so the rows can only read
            // Bob, Cid, Ann if the list is sorted by scr from high to low.
            Db("leaders").SetRawJsonValueAsync("[{\"uid\":\"U1\",\"scr\":300,\"nam\":\"Ann\"},{\"uid\":\"U2\",\"scr\":900,\"nam\":\"Bob\"},{\"uid\":\"U3\",\"scr\":500,\"nam\":\"Cid\"}]");
            run.Run("wait 4", "click Leaderboard", "wait 0.5");
            // Each row is flattened to "order name score", with " red" appended when the row's
            // Image is pure red, so one string comparison checks text and highlight together.
            var rows = UnityEngine.Object.FindObjectsOfType<LeaderItemUI>().Select(r => string.Join(" ",
                new[] { "_txtOrder", "_txtName", "_txtScore" }.Select(f => Play.Get<TMPro.TextMeshProUGUI>(r, f).text))
                + (r.GetComponent<Image>().color == Color.red ? " red" : "")).ToArray();
            Assert.Equal(new[] { "1 Bob 900", "2 Cid 500", "3 Ann 300" }, rows.Take(3));
            // The fourth row is the player's: "+" in the order column, a name ending in (You), a
            // score of 0 for a fresh start, and the red mark.
            Assert.Matches(@"^\+ .*\(You\) 0 red$", rows[3]);
            // Exactly four rows: the three seeded leaders plus the player, whose id is none of U1
            // to U3.
            Assert.Equal(4, rows.Length);
        }

        [Fact]
        public void PlayOpensTheMainMenu()
        {
            var run = Play.Start();
            run.Run("wait 4", "click Play", "wait 2");
            var look = Play.Look;
            // Two seconds after the Play click no LoadingLayer instance is left.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<LoadingLayer>());
            // Each menu entry is checked by its object name followed by its label in brackets, the
            // form Look gives buttons.
            foreach (var menu in new[] { "Menu0 [CLASSIC MODE]", "Menu1 [ADVENTURE]", "Menu2 [TUTORIAL]", "Menu3 [QUIT]" })
                Assert.Contains("button " + menu, look);
        }

        [Fact]
        public void ClassicLevelStartsWithEntryWalkRisingMonstersGuideAndHints()
        {
            var run = Play.Start();
            run.Run("wait 4");
            Data.Instance.Classic_Chapter = 2;                  // saved progress: chapter 2 stage 1 is m03 (key)
            Data.Instance.Classic_Stage = 1;
            // The progress is written after loading ends and before the Play click, so CLASSIC
            // MODE opens that stage as if it had been saved.
            run.Run("click Play", "wait 2", "click CLASSIC MODE", "wait 0.5");
            var look = Play.Look;
            Assert.Contains("text Pyramid: Pyramid 2", look);
            Assert.Contains("text Chamber: Chamber 1", look);
            Assert.Contains("explorer row 1 col 0", look);     // walking in from the border
            // Checked at 0.5 seconds and again after 4 more, which pins the order: the explorer
            // enters before any monster appears and before the dark cover and back wall go away.
            Assert.DoesNotContain("mummy", look);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<FullDark>());
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<BackWall>());

            run.Run("wait 4");
            look = Play.Look;
            Assert.Contains("explorer row 1 col 1", look);
            Assert.Contains("mummy white row 1 col 6", look);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<FullDark>());
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<BackWall>());
            // The guide shows once the entry is over; closing it leads to the key hint, and Check
            // is ticked before OK on that hint.
            Assert.Contains("text Guide:", look);
            run.Run("wait 2", "click Close", "wait 0.5");
            Assert.Contains("You can open the GATE", Play.Look);
            run.Run("toggle Check on", "wait 4", "click OK");

            // The second time: neither the guide nor the key hint.
            run.Run("click Reset", "wait 8");
            look = Play.Look;
            // Eight seconds after Reset the turn is back with the explorer, so the checks for
            // Guide and BEWARE come after the points where they showed the first time.
            Assert.Equal(Turn.Explorer, Game.Instance.Turn);
            Assert.DoesNotContain("Guide", look);
            Assert.DoesNotContain("BEWARE", look);
            Level(run, 1, 9);                                   // m09: two red mummies, their hint once
            Assert.Contains("The RED MUMMY moves differently", Play.Look);
            // Single requires exactly one DialogCheckConfirm, so the red mummy hint is the only
            // such dialog up after the level change.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<DialogCheckConfirm>());
        }

        [Fact]
        public void MovingByKeysSwipesTapsAndDPadWhileWallsAndBorderRefuse()
        {
            var run = Play.Classic();                           // m01: explorer (1,1), wall on top
            // The whole "text Time:" line is captured now so it can be compared with Look at the
            // end of the test.
            var time = Play.Look.Split('\n').First(l => l.StartsWith("text Time:"));
            // None of the three keys moves the explorer and the turn stays with him, so a refused
            // move costs no turn.
            run.Run("key up", "wait 0.3", "key left", "wait 0.3", "key down", "wait 0.3");
            Assert.Contains("explorer row 1 col 1", Play.Look);
            Assert.Equal(Turn.Explorer, Game.Instance.Turn);

            run.Run("key right", "wait 0.1");
            Assert.Equal(Turn.ShowArrow, Game.Instance.Turn);  // the arrow first, then the move
            Assert.Contains("explorer row 1 col 1", Play.Look);
            // The arrow and the step together fit in 0.1 + 2.4 = 2.5 seconds, the same wait used
            // after each later move.
            run.Run("wait 2.4");
            Assert.Contains("explorer row 1 col 2", Play.Look);
            // A swipe moves the same way as the arrow key, one cell right.
            run.Run("swipe right", "wait 2.5");
            Assert.Contains("explorer row 1 col 3", Play.Look);
            Assert.Contains("mummy white row 5 col 3", Play.Look);
            run.Run("tap", "tap", "wait 2.5");                 // double tap: stand, the mummy comes on
            Assert.Contains("explorer row 1 col 3", Play.Look);
            // Standing hands the turn over: the mummy comes from row 5 to row 3 while the explorer
            // keeps (1,3).
            Assert.Contains("mummy white row 3 col 3", Play.Look);

            Assert.DoesNotContain("button Right", Play.Look);   // D-pad off by default
            // The D-pad option is switched on during play; after Done its Right button moves the
            // explorer one more cell, to column 4.
            run.Run("click Options", "toggle DPad on", "click Done", "wait 0.5", "click Right", "wait 2.5");
            Assert.Contains("explorer row 1 col 4", Play.Look);
            Assert.DoesNotContain(time, Play.Look);             // battle time runs
        }

        [Fact]
        public void MonstersChaseCatchAndUnite()
        {
            var run = Play.Classic(1, 5);                       // m05: white mummies (6,1), (6,4); explorer (1,4)
            run.Moves("up");
            Assert.Contains("mummy white row 6 col 3", Play.Look);  // two steps along the row: column first
            run.Moves("up");
            // After the second move a single mummy line remains, at (6,4): the two white mummies
            // met there and became one.
            Assert.Equal(new[] { "mummy white row 6 col 4" }, Play.Look.Split('\n').Where(l => l.StartsWith("mummy")));

            Level(run, 1, 9);                                   // m09: red mummies (1,6), (4,6); explorer (4,1)
            run.Moves("right");
            Assert.Contains("mummy red row 3 col 6", Play.Look);    // two steps up the column: row first
            run.Moves("right");
            // The red mummies unite the same way, closing in along the column instead of the row.
            Assert.Equal(new[] { "mummy red row 4 col 6" }, Play.Look.Split('\n').Where(l => l.StartsWith("mummy")));

            Level(run, 1, 6);                                   // m06: white scorpion (2,2); explorer (1,2)
            run.Moves("right");
            Assert.Contains("scorpion white row 1 col 2", Play.Look);  // one step only
            Assert.Contains("explorer row 1 col 3", Play.Look);
            run.Moves("stand");
            // The scorpion reaches the explorer on the turn he stands, so his line leaves Look and
            // the turn becomes Lose.
            Assert.DoesNotContain("explorer", Play.Look);           // caught
            Assert.Equal(Turn.Lose, Game.Instance.Turn);
        }

        [Fact]
        public void KeyGateTrapAndStairs()
        {
            var run = Play.Classic(1, 2);                       // m03: key (1,3) opens the gate on top of (5,1)
            run.Moves("up", "up", "up", "up", "up");
            Assert.Contains("explorer row 5 col 1", Play.Look);  // the closed gate refused the 5th
            Assert.True(Fence(5, 1));

            // Reset brings the level back with the gate in place before the key route is tried.
            run.Run("click Reset", "wait 6");
            run.Moves("right", "right");
            Assert.False(Fence(5, 1));                          // the explorer's step on the key opened it
            run.Moves("up", "up");
            run.Run("inspect \"Cell 10\" Group1/Mum");          // the mummy put at (1,2), then it walks over the key
            run.Moves("stand");
            Assert.Contains("mummy white row 2 col 3", Play.Look);
            // Fence is true again: the mummy crossing the key closed the gate that the explorer
            // had opened.
            Assert.True(Fence(5, 1));

            run.Run("click Reset", "wait 6");
            // Each up adds one row: right, right takes the key at (1,3); four ups reach (5,3); two
            // lefts reach (5,1); the last up goes through the gate on top of (5,1), open since the
            // key.
            run.Moves("right", "right", "up", "up", "up", "up", "left", "left", "up");
            run.Run("wait 2");
            Assert.Contains("Base Points", Play.Look);          // the stair took him out: won

            run.Run("click Next", "wait 6");                    // m04: trap at (3,3)
            run.Moves("down", "down", "down");
            // Three downs reach the trap and the explorer is removed, ending in the same Lose turn
            // as being caught.
            Assert.DoesNotContain("explorer", Play.Look);
            Assert.Equal(Turn.Lose, Game.Instance.Turn);
        }

        [Fact]
        public void ClassicWinScoresSavesAndMovesOn()
        {
            var run = Play.Classic(1, 13);                      // m01
            var log = new StringWriter();
            // Console output is redirected into the StringWriter, where Debug.Log lines also land,
            // so counting "interstitial" in it measures how many interstitials were announced.
            Console.SetOut(log);
            var id = Data.Instance.UserId;
            // Five rights clear m01; the 2-second wait lets the result screen show.
            void Win() { run.Moves("right", "right", "right", "right", "right"); run.Run("wait 2"); }
            // Sets progress and calls UpdateData before clicking Next, so Next loads that stage;
            // used to replay stage 13 and to jump to the last stage.
            void Next(int chapter, int stage)
            {
                Data.Instance.Classic_Chapter = chapter;
                Data.Instance.Classic_Stage = stage;
                Game.Instance.UpdateData();
                run.Run("click Next", "wait 6");
            }
            // Counts every match in all output so far, so the count only rises when a new line
            // naming an interstitial is written.
            int Ads() => Regex.Matches(log.ToString(), "interstitial").Count;

            Win();
            // The base is 160 for this win and the bonus is the rest of the total, so the bonus
            // line is built as total - 160; a total of 250 must show +90.
            var total = Data.Instance.Classic_TotalPoint;
            var look = Play.Look;
            Assert.True(total > 160);
            Assert.Contains("text BasePoint: Base Points: +160", look);
            Assert.Contains("text BonusPoint: Bonus Points: +" + (total - 160), look);
            Assert.Contains("text Rank: Tourist", look);
            Assert.Contains("text NextRank: Next rank: 500", look);
            Assert.Contains("text Score: " + total, look);
            // cSt 14 in both the local record and the server copy shows the stage moved on from 13
            // and was saved in both places.
            Assert.Contains("\"cSt\":14", PlayerPrefs.GetString("key_user"));
            Assert.Contains("\"cSt\":14", Json("users/" + id));
            Assert.Contains("\"cPo\":" + total, Json("users/" + id));
            // The leaders list gains an entry with this uid whose scr is the new total.
            Assert.Contains("{\"uid\":\"" + id + "\",\"scr\":" + total, Json("leaders"));

            Next(1, 13);
            // No interstitial after the first Next; with the second one below, Ads reads 1.
            Assert.Equal(0, Ads());
            Win();
            Next(1, 13);
            Assert.Equal(1, Ads());                             // the second time
            Data.Instance.Purchased = true;
            // With Purchased true and ShowResultCount at 1, Ads must still read 1 after the next
            // Next, so no interstitial is shown for a buyer here.
            Data.Instance.ShowResultCount = 1;
            Win();
            Next(8, 15);                                        // m10, the last stage of the last chapter
            Assert.Equal(1, Ads());

            // These ten moves clear m10; being the last stage, it offers Claim instead of Next.
            run.Moves("up", "up", "up", "left", "up", "right", "right", "right", "right", "right");
            run.Run("wait 2");
            Assert.DoesNotContain("button Next", Play.Look);
            run.Run("click Claim", "wait 0.5");
            Assert.Contains("image Treasure: sarcophagus", Play.Look);
            run.Run("click Close", "wait 0.5");
            Assert.Contains("text Title: Congratulation", Play.Look);
            // Classic_Chapter reads 9 after chapter 8 stage 15, one past the last chapter.
            Assert.Equal(9, Data.Instance.Classic_Chapter);
            // The OK button is clicked only after a 5-second wait; the main menu follows.
            run.Run("wait 5", "click OK", "wait 1");
            Assert.Contains("button Menu0 [CLASSIC MODE]", Play.Look);
        }

        [Fact]
        public void LossMenuUndoesRetriesAndQuits()
        {
            var run = Play.Classic();                           // m01: RUUU is caught on the 4th turn
            run.Moves("right", "up", "up", "up");
            // 1.5 seconds after the catching move the lose menu is up, with UNDO MOVE as its
            // second entry.
            run.Run("wait 1.5");
            Assert.Contains("button Menu1 [UNDO MOVE]", Play.Look);

            run.Run("click UNDO MOVE", "wait 0.5");
            // Undo returns to the place before the last move: right, up, up had put the explorer
            // at (3,2), and the battle HUD with its Time text is back.
            Assert.Contains("explorer row 3 col 2", Play.Look);
            Assert.Contains("text Time:", Play.Look);
            // From (3,2) a down goes to (2,2); play goes on until he is caught again and the lose
            // menu returns with TRY AGAIN first.
            run.Run("key down", "wait 1");
            Assert.Contains("explorer row 2 col 2", Play.Look);  // play goes on
            run.Run("wait 3");
            Assert.Contains("button Menu0 [TRY AGAIN]", Play.Look);

            // TRY AGAIN reloads m01 from its start at (1,1) with the explorer to move.
            run.Run("click TRY AGAIN", "wait 6");
            Assert.Contains("explorer row 1 col 1", Play.Look);
            Assert.Equal(Turn.Explorer, Game.Instance.Turn);
            // The same four moves lose again, to reach SAVE & QUIT.
            run.Moves("right", "up", "up", "up");
            run.Run("wait 1.5", "click SAVE & QUIT", "wait 0.2");
            Assert.DoesNotContain("CLASSIC MODE", Play.Look);   // the lose menu hides first
            run.Run("wait 1");
            Assert.Contains("button Menu0 [CLASSIC MODE]", Play.Look);
        }
    }
}
