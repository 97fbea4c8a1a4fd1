// Test helpers: a fresh game run through the host's own scenes on the simulated clock.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase.Database;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>A new game from the loading scene: clean engine, prefs and database, signed in as account (none when null).</summary>
        public static Runner Start(string account = "acc1", string prefsFile = null, string dbFile = null)
        {
            Console.SetOut(TextWriter.Null);
            Environment.SetEnvironmentVariable("GAME_ACCOUNT_ID", account);
            Environment.SetEnvironmentVariable("GAME_ACCOUNT_NAME", account == null ? null : "Player " + account);
            Environment.SetEnvironmentVariable("GAME_PREFS_FILE", prefsFile);
            Environment.SetEnvironmentVariable("GAME_DB_FILE", dbFile);
            Engine.Reset();
            FirebaseDatabase.ResetForTests();
            Store.TestApprove = null;
            typeof(DPadCanvas).GetField("_initialize", Any).SetValue(null, false);
            return new Runner();
        }

        /// <summary>Loaded and in the game scene's main menu.</summary>
        public static Runner MainMenu(string account = "acc1")
        {
            var run = Start(account);
            run.Run("wait 4", "click Play", "wait 2");
            return run;
        }

        /// <summary>A classic level started at chapter/stage, guide and hints shown no more, ready for input.</summary>
        public static Runner Classic(int chapter = 1, int stage = 1)
        {
            var run = MainMenu();
            PlayerPrefs.SetInt("key_guide_show", 0);
            PlayerPrefs.SetInt("key_hide_item_info_key", 1);
            PlayerPrefs.SetInt("key_hide_item_info_trap", 1);
            PlayerPrefs.SetInt("key_hide_info_red_mummy", 1);
            Data.Instance.Classic_Chapter = chapter;
            Data.Instance.Classic_Stage = stage;
            Game.Instance.UpdateData();
            run.Run("click CLASSIC MODE", "wait 6");
            Assert.Equal(Turn.Explorer, Game.Instance.Turn);
            return run;
        }

        /// <summary>Plays the moves ("key right", ...) one turn each.</summary>
        public static void Moves(this Runner run, params string[] keys)
        {
            foreach (var key in keys) run.Run("key " + key, "wait 2.5");
        }

        public static string Look => Runner.Look();

        /// <summary>True when look prints exactly this line.</summary>
        public static bool Shows(string line) => Runner.Look().Split('\n').Contains(line);

        public static T Get<T>(object target, string field) => (T)Find(target.GetType(), field).GetValue(target);

        static FieldInfo Find(Type t, string field) => t.GetField(field, Any) ?? Find(t.BaseType, field);
    }
}
