// Runs the game as the host does, in a fresh world with its own prefs folder: the scene built by the host, and
// typed commands whose printed output the tests read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using SageHost;
using StandIns;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SageSolitaire.Tests
{
    public sealed class Game
    {
        public readonly string Prefs;
        readonly StringWriter output = new StringWriter();
        readonly Commands commands;

        // A new install (a fresh prefs folder; the consent alert of its first run answered "Don't Allow"), or a later run
        // of the one whose folder is given.
        public Game(string prefs = null, int seed = 1)
        {
            Prefs = prefs ?? Directory.CreateTempSubdirectory("sage-test-").FullName;
            // Set before the engine is reset and the scene built, so this run's prefs are read
            // from this folder.
            Environment.SetEnvironmentVariable("SAGE_PREFS", Prefs);
            Environment.SetEnvironmentVariable("SAGE_PLAYER", "Tester");
            Engine.Reset();
            ReloadScripts();
            // Seeded before the scene is built, so one seed gives one deal.
            UnityEngine.Random.InitState(seed);
            Scene.Build();
            commands = new Commands(output);
            if (prefs == null)
                Run("tap Don't Allow");
        }

        /// <summary>
        /// Taken once, at the first Game of the test run and before any scene is built; every later
        /// Game restores from it.
        /// </summary>
        static Dictionary<FieldInfo, object> firstValues;

        // Each launch of the game starts its scripts' static fields anew, as Unity's domain reload does: each takes
        // back the value it had before the first launch, and a collection held there is emptied again.
        static void ReloadScripts()
        {
            // Open generic types are skipped, as their static fields cannot be read; constants
            // cannot be set.
            firstValues ??= typeof(SiegeManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral).ToDictionary(f => f, f => f.GetValue(null));
            foreach (var (field, value) in firstValues)
            {
                // A static readonly field cannot be set by reflection, but a collection it holds
                // is still emptied below.
                if (!field.IsInitOnly)
                    field.SetValue(null, value);
                if (value is IDictionary dictionary)
                    dictionary.Clear();
                else if (value is IList list && !(value is Array))
                    list.Clear();
            }
        }

        public SiegeManager Manager => Scene.Manager;

        // The table's tips, past the first.
        public const string TableTips = "Cards TryIt Bonus Trash TrashPost PilesClear Cribbage";

        // A returning player's install (it opens on the main menu, consent denied): the tips named are done, and `prefs`
        // sets more before the game starts.
        public static Game Returning(string tipsDone = "Cards", int seed = 1, Action prefs = null)
        {
            string folder = Directory.CreateTempSubdirectory("sage-test-").FullName;
            Environment.SetEnvironmentVariable("SAGE_PREFS", folder);
            Engine.Reset();
            foreach (string tip in tipsDone.Split())
                PlayerPrefs.SetInt("doneTutorial" + tip, 1);
            prefs?.Invoke();
            // Written to the folder before the Game below resets the engine and reads its prefs
            // from there.
            PlayerPrefs.Save();
            var g = new Game(folder, seed);
            // The folder holds no consent answer, so the alert shows on this run too.
            g.Run("tap Don't Allow");
            return g;
        }

        // An install whose first session, the intro deal, is over: it opens on the main menu.
        public static Game AfterIntro(int seed = 1)
        {
            var first = new Game(seed: seed);
            first.Run("wait 3", "tap Got It", "wait 1");
            first.Quit();
            return new Game(first.Prefs, seed);
        }

        // An unfinished game of `mode` as the game saves it: cards "5_Hearts@3" bottom to top on their pile ("@T": the
        // trash), then the bonus card; in Vegas and Grit (level >= 0) also the wager, the multiplier and the bank.
        // Tapping the mode resumes it.
        public static void SaveGame(string mode, string bonus, string cards, int ditches = 2, int score = 0, float time = 30f,
            int level = -1, float multiplier = 0f, int bank = 0)
        {
            CardDef Def(string card, string pile, int row)
            {
                string[] c = card.Split('_');
                return new CardDef(c[0], c[1], 0) { Pile = pile, Row = row };
            }
            // A pile's row is 2 - pile / 3: piles 0-2 are row 2, 6-8 row 0, so "J_Clubs@8" lies on
            // Pile 8, row 0. The trash is row 0, the bonus card row -1.
            var defs = cards.Split(' ').Select(c => c.Split('@'))
                .Select(c => c[1] == "T" ? Def(c[0], "Trash", 0) : Def(c[0], "Pile " + c[1], 2 - int.Parse(c[1]) / 3)).ToList();
            defs.Add(Def(bonus, "BonusCard", -1));
            ObscuredPrefs.SetInt("savestate_" + mode, 1);
            PlayerPrefsSerializer.Save("savestateData_" + mode, new GameState { cards = defs, score = score, time = time, remainingDitches = ditches });
            if (level < 0)
                return;
            ObscuredPrefs.SetInt("vegasStateExists_" + mode, 1);
            ObscuredPrefs.SetInt("vegasStateTotalSavings_" + mode, bank);
            PlayerPrefsSerializer.Save("savestateDataVegas_" + mode, new GameStateVegasAdditional { currentMultiplier = multiplier, madeWager = true, wagerLevel = level });
        }

        // The text printed for an object on the screen; null when none is.
        public static string Line(string screen, string name) =>
            screen.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2);

        // What can be tapped, as the last screen printed lists it.
        public static string Taps(string screen) => screen.Split('\n').Last(l => l.StartsWith("[Tap]"));

        // Runs the commands; returns what they printed.
        public string Run(params string[] lines)
        {
            // Emptied first, so the result holds only these commands' output.
            output.GetStringBuilder().Clear();
            foreach (string line in lines)
                commands.Run(line);
            return output.ToString();
        }

        // Ends the run as the host does at the end of its input.
        public void Quit() => Engine.Quit();
    }
}
