// The start: does Unity's part for the game. Options: --prefs DIR, --seed N, --player NAME; then commands, one a line,
// from standard input until "quit" or the end of input (see the README).
using System;
using System.IO;
using StandIns;

namespace SageHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--prefs":
                        Environment.SetEnvironmentVariable("SAGE_PREFS", Path.GetFullPath(args[i + 1]));
                        break;
                    case "--player":
                        Environment.SetEnvironmentVariable("SAGE_PLAYER", args[i + 1]);
                        break;
                    case "--seed":
                        UnityEngine.Random.InitState(int.Parse(args[i + 1]));
                        break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            Scene.Build();
            var commands = new Commands(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null && commands.Run(line))
            {
            }
            Engine.Quit();
            return 0;
        }
    }
}
