// One test a job, played through the host's scenes on the simulated clock.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BRIVETO.Sound;
using GoogleMobileAds.Api;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MoreJobTests
    {

        /// <summary>
        /// Reads the private _banner field of the Admob instance; a missing banner counts as
        /// hidden, because ?. gives null and null == true is false.
        /// </summary>
        static bool Banner => Play.Get<BannerView>(Admob.Instance, "_banner")?.Visible == true;

        /// <summary>Runs a call of the project's database code on the main thread, as the game does, so its answer comes back there.</summary>
        static void OnMainThread(System.Action call) => new Task(call).Start(Engine.Scheduler);

        /// <summary>Loaded and in the main menu, guide seen, D-pad option as given.</summary>
        static Runner Menu(bool dpad = false)
        {
            var run = Play.Start();
            // Both prefs are written before the first wait, so they are in place during the 4
            // seconds of loading.
            PlayerPrefs.SetInt("key_guide_show", 0);
            PlayerPrefs.SetInt("key_dpad", dpad ? 1 : 0);
            // The same path a player takes: 4 seconds of loading, Play, then 2 seconds for the
            // menu.
            run.Run("wait 4", "click Play", "wait 2");
            return run;
        }

        [Fact]
        public void GameBarUndoesResetsHelpsPlaysVideoAndQuits()
        {
            var run = Play.Classic();
            // At the level start WorldMap is locked and the score is 0, while the timer already
            // reads between 00:01 and 00:09.
            Assert.True(Play.Shows("button WorldMap (locked)") && Play.Shows("text Score: 0"));
            Assert.Matches("text Time: 00:0[1-9]", Play.Look);
            run.Moves("right");
            run.Run("click Undo", "wait 0.5");
            // Undo after one move puts both the explorer at (1,1) and the mummy at (6,6) back
            // where they started.
            Assert.True(Play.Shows("explorer row 1 col 1") && Play.Shows("mummy white row 6 col 6"));
            run.Moves("right");
            run.Run("click Reset", "wait 6", "click Options");
            // Reset after a move restores (1,1) with the explorer to move, and Options opens right
            // away.
            Assert.True(Play.Shows("explorer row 1 col 1") && Game.Instance.Turn == Turn.Explorer && Play.Shows("button Done [DONE]"));

            // the replay waits while a dialog is open
            run.Run("click Done", "click Help", "wait 5", "click Options", "wait 3", "click Done", "wait 20");
            // One Help charge was spent and the button shows the one left; the 3 seconds in
            // Options did not cut the replay short, which ended at (1,7) with its closing message.
            Assert.True(Data.Instance.HelpCount == 1 && Play.Shows("button Help [1]"));
            Assert.True(Play.Shows("text Content: Let try by yourself!") && Play.Shows("explorer row 1 col 7"));
            run.Run("click OK", "wait 6");
            // a second tap on the last charge before the button hides spends nothing
            run.Run("click Help", "click Help", "wait 20");
            Assert.Equal(0, Data.Instance.HelpCount);
            run.Run("click OK", "wait 6");
            // The replay leaves the saved speed at Normal and the explorer moving at SPEED_NORMAL.
            Assert.True(Data.Instance.Read_Speed() == Speed.Normal && Game.Instance.Explorer.Movement.Speed == Define.SPEED_NORMAL);

            Data.Instance.HelpCount = 0;
            Data.Instance.Video_Countdown = 0;
            // No charges, a countdown of 0 and a timestamp of now, stored with DateTime.ToBinary,
            // leave the bar with neither Video nor Help; each change is followed by a wait of 1.1
            // seconds before checking.
            Data.Instance.Video_Timestamp = DateTime.Now.ToBinary();
            run.Run("wait 1.1");
            Assert.DoesNotContain("button Video", Play.Look);
            Assert.DoesNotContain("button Help", Play.Look);
            Assert.DoesNotContain("text HelpCount", Play.Look);
            // Setting the timestamp back by HELP_VIDEO_INTERVAL plus 60 seconds makes the interval
            // already over, so Video appears and the countdown is refilled to
            // HELP_VIDEO_COUNTDOWN.
            Data.Instance.Video_Timestamp = DateTime.Now.AddSeconds(-Configs.HELP_VIDEO_INTERVAL - 60).ToBinary();
            run.Run("wait 1.1");
            Assert.True(Play.Shows("button Video") && Data.Instance.Video_Countdown == Configs.HELP_VIDEO_COUNTDOWN);
            Data.Instance.Video_Countdown = 1;
            // With the countdown at 1, two quick clicks spend only that one and the replay still
            // runs to (1,7).
            run.Run("click Video", "click Video", "wait 20");
            Assert.Equal(0, Data.Instance.Video_Countdown);
            Assert.True(Play.Shows("text Content: Let try by yourself!") && Play.Shows("explorer row 1 col 7"));

            // quitting during a replay ends it: the next level waits for the player
            Data.Instance.HelpCount = 1;
            // Help starts a replay; QuitToMain one second in opens a confirm whose Yes is locked
            // with a count of 2.
            run.Run("click OK", "wait 6", "click Help", "wait 1", "click QuitToMain", "wait 0.5");
            Assert.True(Play.Shows("button Yes [YES (2)] (locked)"));
            run.Run("wait 2", "click Yes", "wait 1");
            Assert.True(Play.Shows("button Menu0 [CLASSIC MODE]"));
            // Twelve seconds after CLASSIC MODE the explorer is still at (1,1) at normal speed, so
            // nothing of the quit replay carried over.
            run.Run("click CLASSIC MODE", "wait 12");
            Assert.True(Play.Shows("explorer row 1 col 1") && Game.Instance.Explorer.Movement.Speed == Define.SPEED_NORMAL);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AdventureUnlocksThenPlaysDarkChapterToItsTreasure()
        {
            var run = Menu();
            run.Run("click ADVENTURE", "wait 0.5");
            // With fresh progress Adventure is refused with a message naming Classic Pyramid 2.
            Assert.True(Play.Shows("text Content: Adventure will unlock after Classic Pyramid 2 was finished"));
            run.Run("wait 2", "click OK");
            // Classic_Chapter 3 is past pyramid 2, and the next click opens the map with chapters
            // up to 15.
            Data.Instance.Classic_Chapter = 3;
            run.Run("click ADVENTURE", "wait 0.5");
            Assert.True(Play.Shows("button Chapter15"));
            // SetAdventure_Score(4, 14) puts chapter 4 at chamber 14, so Chapter4 starts there, as
            // the Chamber 14 text confirms.
            Data.Instance.SetAdventure_Score(4, 14);
            run.Run("click Chapter4", "wait 6");
            Assert.True(Play.Shows("text Mode: Adventure") && Play.Shows("text Chamber: Chamber 14") && Play.Shows("button WorldMap"));

            // Chapter 4 is dark: the overlay stays and its hole follows the explorer.
            var hole = Play.Get<Transform>(UnityEngine.Object.FindObjectsOfType<FullDark>().Single(), "_view");
            // Two ups take the explorer to (3,4); the overlay's _view then sits at his x and y.
            run.Moves("up", "up");
            var at = Game.Instance.Explorer.transform.position;
            Assert.True(Play.Shows("explorer row 3 col 4") && hole.position.x == at.x && hole.position.y == at.y);
            run.Moves("right", "right");
            run.Run("wait 2");
            Assert.Contains("text Time: Time: ", Play.Look);
            Assert.Contains("text TotalTime: Total Time: ", Play.Look);
            // Chamber 14 is not the chapter's last, so the result offers Next and Return but no
            // Claim, and shows chamber and total time.
            Assert.True(Play.Shows("button Next [NEXT]") && Play.Shows("button Return [RETURN]") && !Play.Shows("button Claim [CLAIM]"));

            run.Run("click Next", "wait 6");
            Assert.True(Play.Shows("text Chamber: Chamber 15"));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<FullDark>());
            run.Moves("right", "up", "up", "up", "up", "up", "left");
            run.Run("wait 2");
            Assert.True(Play.Shows("button Claim [CLAIM]") && !Play.Shows("button Next [NEXT]"));
            // 16 is one past chamber 15, the chapter's last.
            Assert.Equal(16, Data.Instance.Adventure_Scores[4]);
            run.Run("click Claim", "wait 0.5");
            Assert.True(Play.Shows("image Treasure: obelisk"));
            Assert.Contains("Pick the next one on the map.", Play.Look);
            run.Run("click Close", "wait 0.5");
            // Closing goes back to the map, which shows the obelisk on chapter 4 and offers
            // Chapter1.
            Assert.True(Play.Shows("image Treasure4: obelisk") && Play.Shows("button Chapter1"));
            // a replay starts at chamber 1 and keeps the treasure
            run.Run("click Chapter4", "wait 6", "click OK", "wait 0.5");    // past the red mummy hint
            // This replay starts at chamber 1 of chapter 4; a win followed by Return must leave
            // the score at 16 and the treasure in place.
            run.Moves("up", "up", "up", "up", "right", "up");
            run.Run("wait 2", "click Return", "wait 0.5");
            Assert.True(Play.Shows("image Treasure4: obelisk") && Data.Instance.Adventure_Scores[4] == 16);
            run.Run("click Chapter1", "wait 6");                // lit again
            Assert.True(Play.Shows("text Chamber: Chamber 1") && !UnityEngine.Object.FindObjectsOfType<FullDark>().Any());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void OptionsSaveAndApplyTheirSettings()
        {
            var run = Play.Classic(2, 3);
            run.Run("click Options", "wait 0.5");
            Assert.True(Play.Shows("slider Speed: 1") && Play.Shows("slider Sound: 0.5") && Play.Shows("toggle DPad: off"));
            run.Run("slide Sound 0.8", "slide Music 0.3", "slide Speed 2.4", "toggle DPad on");
            // Slider changes reach the prefs at once, without a Done click.
            Assert.Equal(0.8f, PlayerPrefs.GetFloat("key_sfx_volume"));
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("key_bgm_volume"));
            // A Speed of 2.4 shows as 2, so the slider keeps whole steps; it stores Speed.Fast and
            // the explorer moves at SPEED_FAST at once.
            Assert.True(Play.Shows("slider Speed: 2") && PlayerPrefs.GetInt("key_speed") == (int)Speed.Fast);
            Assert.Equal(Define.SPEED_FAST, Game.Instance.Explorer.Movement.Speed);
            Assert.Equal(1, PlayerPrefs.GetInt("key_dpad"));

            // The account id is set before Link is clicked; the link for acc2 is then read back
            // through the game's own database call.
            Environment.SetEnvironmentVariable("GAME_ACCOUNT_ID", "acc2");
            string linked = null;
            run.Run("click Link", "wait 0.2");
            OnMainThread(() => FBDatabase.Instance.GetUserId_ByAccount("acc2", (ok, id) => linked = id));
            run.Run("wait 0.1", "click Done", "wait 0.1");
            // The link points at the current user, and Done left no dialog open.
            Assert.Equal(Data.Instance.UserId, linked);
            Assert.False(Dialogs.Default.HasAnyDialog);

            run.Run("click Options", "click Donate", "click Buy", "wait 0.2");
            // With no approver the store refuses: the error text shows and Purchased stays false.
            Assert.True(Play.Shows("text Content: The purchase was not completed.") && !Data.Instance.Purchased);
            // TestApprove approves only the product id "donate", so the second Buy goes through
            // and "pur":true is saved in key_user.
            Store.TestApprove = id => id == "donate";
            run.Run("click OK", "click Buy", "wait 0.2");
            Assert.True(Data.Instance.Purchased && PlayerPrefs.GetString("key_user").Contains("\"pur\":true"));

            run.Run("click OK", "click Options", "click ResetClassic", "wait 0.5");
            // Reset Classic asks for confirmation with Yes locked for a count of 4.
            Assert.True(Play.Shows("button Yes [YES (4)] (locked)") && Play.Look.Contains("Do you want to reset Classic mode?"));
            run.Run("wait 4", "click Yes", "wait 1");
            // After Yes, progress is chapter 1 stage 1 and the main menu is back.
            Assert.True(Data.Instance.Classic_Chapter == 1 && Data.Instance.Classic_Stage == 1);
            Assert.True(Play.Shows("button Menu0 [CLASSIC MODE]"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void DialogsLockTheirButtonsShowTheBannerAndHideTheDPad()
        {
            var run = Menu(dpad: true);
            // Chapter 1 stage 2 is m03, the key level, whose BEWARE hint opens on entry.
            Data.Instance.Classic_Stage = 2;
            Game.Instance.UpdateData();
            run.Run("click CLASSIC MODE", "wait 5");
            Assert.True(Play.Shows("text Title: BEWARE!"));
            // While the count runs, the OK label carries a digit and the button is locked; the
            // banner is up and the D-pad's Up button is hidden.
            Assert.Matches(@"button OK \[OK \(\d\)\] \(locked\)", Play.Look);
            Assert.True(Banner && !Play.Shows("button Up"));
            run.Run("wait 3");
            // Three seconds later the count is gone from both the button and its label.
            Assert.True(Play.Shows("button OK [OK]") && Play.Shows("text OKLabel: OK"));
            run.Run("toggle Check on", "click OK", "wait 0.2");
            Assert.Equal(1, PlayerPrefs.GetInt("key_hide_item_info_key"));
            // Ticking Check before OK stores key_hide_item_info_key as 1; closing the dialog hides
            // the banner and brings Up back.
            Assert.True(!Banner && Play.Shows("button Up"));

            // With Purchased true the quit dialog shows no banner, and the D-pad stays hidden
            // behind it.
            Data.Instance.Purchased = true;
            run.Run("click QuitToMain", "wait 0.5");
            Assert.True(Play.Shows("text YesLabel: YES (2)") && Play.Shows("button Yes [YES (2)] (locked)") && Play.Shows("button No [NO (2)] (locked)"));
            Assert.True(!Banner && !Play.Shows("button Up"));
            run.Run("wait 2", "click No", "wait 0.2");
            // No closes the dialog and play returns to the explorer's turn with the D-pad back.
            Assert.True(Play.Shows("button Up") && Game.Instance.Turn == Turn.Explorer);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SavingKeepsUserAndSettingsMigratesOnceAndTakesNewerServerCopy()
        {
            // Three temporary paths: the first device's prefs, a second device's prefs, and one
            // database file that both share.
            string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"), other = prefs + ".2",
                db = prefs + ".db";
            // The prefs file holds only the older key names (key_cls_*, key_adv_score,
            // key_purchased), which the first start must carry into the user's data.
            File.WriteAllText(prefs, "{\"key_cls_total_point\":1234,\"key_cls_chapter\":3,\"key_cls_stage\":5," +
                "\"key_adv_score\":\"402\",\"key_purchased\":1,\"key_guide_show\":0}");
            try
            {
                var run = Play.Start(prefsFile: prefs, dbFile: db);
                run.Run("wait 4", "click Play", "wait 2");
                var data = Data.Instance;
                var id = data.UserId;
                Assert.True(data.Classic_TotalPoint == 1234 && data.Classic_Chapter == 3 && data.Classic_Stage == 5);
                // key_adv_score "402" comes through as Adventure_Scores[4] == 2, and key_purchased
                // 1 as Purchased.
                Assert.True(data.Purchased && data.Adventure_Scores[4] == 2);
                // The music volume is set to 0.2 on this device, to be checked after the third
                // start.
                run.Run("click CLASSIC MODE", "wait 6", "click Options", "slide Music 0.2", "click Done");

                // Another device signed in to the same account gets the record, then resets classic.
                run = Play.Start(prefsFile: other, dbFile: db);
                run.Run("wait 4");
                // The second device, whose prefs file does not exist yet, gets the same user id
                // and the carried-over total from the shared database.
                Assert.True(Data.Instance.UserId == id && Data.Instance.Classic_TotalPoint == 1234);
                // The 4.5-second wait outlasts the count of 4 on Yes.
                run.Run("click Play", "wait 2", "click CLASSIC MODE", "wait 6", "click Options", "click ResetClassic",
                    "wait 4.5", "click Yes", "wait 1");

                // Back on the first: the newer server copy wins and the old keys are not read again.
                run = Play.Start(prefsFile: prefs, dbFile: db);
                run.Run("wait 4");
                // The reset made on the other device wins, yet Purchased stays true, so resetting
                // classic leaves the purchase alone.
                Assert.True(Data.Instance.Classic_TotalPoint == 0 && Data.Instance.Classic_Chapter == 1 && Data.Instance.Purchased);
                // The 0.2 set earlier on this device is still read back raw, untouched by the
                // server copy.
                Assert.Equal(0.2f, SoundManager.Instance.Get_BGM_Volume_Raw());
                Assert.Empty(Engine.Exceptions);
            }
            finally
            {
                // The temporary files are removed even when an assertion fails; File.Delete does
                // not throw for a path that does not exist.
                foreach (var f in new[] { prefs, other, db }) File.Delete(f);
            }
        }

        [Fact]
        public void SoundFadesMusicAndStepsOverlappingEffects()
        {
            var run = Play.Start();
            // The music volume is saved before the first wait, so the loading track plays at 0.8.
            PlayerPrefs.SetFloat("key_bgm_volume", 0.8f);
            var bgm = Play.Get<AudioSource>(SoundManager.Instance, "_source_BGM");
            run.Run("wait 4.5");
            Assert.True(bgm.clip.name == "loading" && bgm.volume == 0.8f);
            // the old track fades out before the new one starts and fades in
            run.Run("wait 0.8");
            // Timeline: at 4.5 seconds loading plays at 0.8; at 5.3 it is fading below 0.4; at 5.6
            // theme has started, still low; at 7.1 theme is back to 0.8.
            Assert.True(bgm.clip.name == "loading" && bgm.volume < 0.4f);
            run.Run("wait 0.3");
            Assert.True(bgm.clip.name == "theme" && bgm.volume < 0.4f);
            run.Run("wait 1.5");
            Assert.Equal(0.8f, bgm.volume, 2);

            // The effect sources are AudioSource components on one GameObject, so Volumes lists
            // every one of them in order.
            var sources = Play.Get<GameObject>(SoundManager.Instance, "_sources_SFX");
            string Volumes() => string.Join(" ", sources.GetComponents<AudioSource>().Select(s => s.volume.ToString("0.00")));
            // Builds a one-clip AudioAsset holding a silent 1-second clip with the given overlap.
            AudioAsset Effect(string name, float overlap)
            {
                var a = ScriptableObject.CreateInstance<AudioAsset>();
                a._clipDatas.Add(new AudioClipData { _clip = AudioClip.Create(name, 1f), _overlap = overlap });
                return a;
            }
            AudioAsset step = Effect("step", 0.3f), thud = Effect("thud", 0f);
            SoundManager.SFX_Play(step);
            run.Run("wait 0.1");
            SoundManager.SFX_Play(step);
            // Two plays of step 0.1 seconds apart leave a single source.
            Assert.Equal("0.55", Volumes());
            run.Run("wait 0.3");
            SoundManager.SFX_Play(step);
            SoundManager.SFX_Play(thud);
            SoundManager.SFX_Play(thud);
            // 0.4 seconds after the first step, another step and two thuds give three sources.
            Assert.Equal("0.55 0.60 0.55", Volumes());
            run.Run("wait 1.5");
            // 1.5 seconds later the 1-second clips have ended and no source is left.
            Assert.Equal("", Volumes());
            SoundManager.Instance.SetMute(true);
            SoundManager.SFX_Play(thud);
            // Muted, a new effect still gets a source, at volume 0.
            Assert.Equal("0.00", Volumes());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void QuitShowsTheQuitLayerThenEnds()
        {
            var run = Play.MainMenu();
            run.Run("click QUIT", "wait 0.5");
            // Half a second after QUIT the goodbye text shows and the run is still going; 1.2
            // seconds later it is done and Application.isQuitting is set.
            Assert.True(Play.Shows("text Bye: See you!") && !run.Done);
            run.Run("wait 1.2");
            Assert.True(run.Done && Application.isQuitting);
        }

        [Fact]
        public void InspectorToolsPlaceCharactersItemsAndProgress()
        {
            var run = Play.Classic();
            // Cells are named by row * 8 + col: Cell 18 is (2,2), 46 is (5,6), 30 is (3,6), 44 is
            // (5,4), as the assertions show.
            run.Run("inspect \"Cell 18\" Explorer", "inspect \"Cell 10\" \"Explorer Start\"", "inspect \"Cell 46\" Group1/RedMum",
                "inspect \"Cell 30\" Group2/Scorp", "inspect \"Cell 44\" Group3/RedScorp", "wait 0.1");
            Assert.True(Play.Shows("explorer row 2 col 2") && Play.Shows("mummy red row 5 col 6"));
            Assert.True(Play.Shows("scorpion white row 3 col 6") && Play.Shows("scorpion red row 5 col 4"));
            // StartExplorerCoords is (column, row): Cell 10 is row 1 column 2, stored as (2, 1).
            Assert.Equal(new Vector2Int(2, 1), Game.Instance.Board.StartExplorerCoords);
            // a monster of the other kind is replaced in its place, Group3 being the third; made ones take their turns
            run.Run("inspect \"Cell 54\" Group2/Mum", "inspect \"Cell 49\" Group3/Mum", "wait 0.1");
            Assert.True(Play.Shows("mummy white row 6 col 6") && Play.Shows("mummy white row 6 col 1") && !Play.Look.Contains("scorpion"));
            run.Moves("stand", "stand");
            Assert.True(Play.Shows("mummy red row 2 col 5") && Play.Shows("mummy white row 6 col 2") && Play.Shows("mummy white row 3 col 2"));
            Assert.Equal(Turn.Explorer, Game.Instance.Turn);

            // set writes a cell's _itemTypes from flag names joined with |; FindGate on Cell 11,
            // now a key, links it to the gate cell (5,1) as its RelTargetCell.
            run.Run("set \"Cell 11\" _itemTypes Key", "set \"Cell 41\" _itemTypes GateTop", "inspect \"Cell 11\" FindGate",
                "set \"Cell 9\" _itemTypes WallTop|Trap", "wait 0.1");
            Cell cell9 = Game.Instance.Board.GetCell(1, 1), cell11 = Game.Instance.Board.GetCell(1, 3);
            Assert.Same(Game.Instance.Board.GetCell(5, 1), cell11.RelTargetCell);
            Assert.True(cell9.HasItem(ItemType.Trap) && cell9.GetItem<Trap>() != null);
            run.Run("set \"Cell 9\" _itemTypes WallTop", "wait 0.1");
            // Adding Trap to Cell 9 also created a Trap item; setting the types back without it
            // removes both the flag and the item and keeps the wall.
            Assert.True(!cell9.HasItem(ItemType.Trap) && cell9.GetItem<Trap>() == null && cell9.HasItem(ItemType.WallTop));

            // progress is set in the loading scene, before the game reads it
            run = Play.Start();
            // The DebugLevel fields are set 0.1 seconds in, still in the loading scene, and each
            // Set button applies the two values just written.
            run.Run("wait 0.1", "set DebugLevel clsChapter 3", "set DebugLevel clsStage 4", "inspect DebugLevel \"Set Classic\"",
                "set DebugLevel advChapter 5", "set DebugLevel advStage 7", "inspect DebugLevel \"Set Adventure\"");
            User saved = null;
            // The saved user is fetched through the game's own call, so the check covers the
            // server copy as well as Data.
            OnMainThread(() => FBDatabase.Instance.GetUser(Data.Instance.UserId, (ok, user) => saved = user));
            run.Run("wait 0.1");
            Assert.True(Data.Instance.Classic_Chapter == 3 && Data.Instance.Classic_Stage == 4 && saved.ClsChapter == 3);
            // Adventure chapter 5 stage 7 lands as Adventure_Scores[5] == 7.
            Assert.Equal(7, Data.Instance.Adventure_Scores[5]);
            run.Run("wait 4", "click Play", "wait 2", "click CLASSIC MODE", "wait 6");
            // The classic start after loading opens pyramid 3 chamber 4, the progress set before
            // loading ended.
            Assert.True(Play.Shows("text Pyramid: Pyramid 3") && Play.Shows("text Chamber: Chamber 4"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void DPadDragsToThePointerAndStillSteers()
        {
            var run = Menu(dpad: true);
            run.Run("click CLASSIC MODE", "wait 6", "drag DPad 100 200");
            var pad = UnityEngine.Object.FindObjectsOfType<DraggableUI>().Single().transform.position;
            // The pad ends at world x 100, y 200, the same numbers as the screen point it was
            // dragged to.
            Assert.True(pad.x == 100 && pad.y == 200);
            run.Run("click Right", "wait 2.5");
            // After the drag the Right button still moves the explorer one cell, from (1,1) to
            // (1,2).
            Assert.True(Play.Shows("explorer row 1 col 2"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
