// Stand-in settings (no outside API of its own): where the stand-ins keep what they store, and who the local player
// is. Each comes from an environment variable, which the host sets from its options, so tests and tries each use
// their own folder.
using System;
using System.IO;

namespace StandIns
{
    public static class StandInSettings
    {
        static string Env(string name) => Environment.GetEnvironmentVariable(name) is string v && v.Length > 0 ? v : null;

        public static string PrefsFolder
        {
            get
            {
                string folder = Env("SAGE_PREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".sagesolitaire");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string Player => Env("SAGE_PLAYER") ?? "Player";

        public static string CloudFile => Env("SAGE_CLOUD") ?? Path.Combine(PrefsFolder, "icloud.json");

        public static string LeaderboardServerFile => Env("SAGE_LEADERBOARD_SERVER") ?? Path.Combine(PrefsFolder, "leaderboard-server.json");
    }
}
