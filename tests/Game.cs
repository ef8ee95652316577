// Runs the game as the host does, in a fresh world with its own prefs folder: the scene built by the host, and
// typed commands whose printed output the tests read.
using System;
using System.IO;
using SageHost;
using StandIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SageSolitaire.Tests
{
    public sealed class Game
    {
        public readonly string Prefs;
        readonly StringWriter output = new StringWriter();
        readonly Commands commands;

        // A new install (a fresh prefs folder), or a later run of the one whose folder is given.
        public Game(string prefs = null, int seed = 1)
        {
            Prefs = prefs ?? Directory.CreateTempSubdirectory("sage-test-").FullName;
            Environment.SetEnvironmentVariable("SAGE_PREFS", Prefs);
            Environment.SetEnvironmentVariable("SAGE_PLAYER", "Tester");
            Engine.Reset();
            UnityEngine.Random.InitState(seed);
            Scene.Build();
            commands = new Commands(output);
        }

        public SiegeManager Manager => Scene.Manager;

        // Runs the commands; returns what they printed.
        public string Run(params string[] lines)
        {
            output.GetStringBuilder().Clear();
            foreach (string line in lines)
                commands.Run(line);
            return output.ToString();
        }

        // Ends the run as the host does at the end of its input.
        public void Quit() => Engine.Quit();
    }
}
