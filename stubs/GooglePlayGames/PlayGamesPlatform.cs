// Stand-in for Google Play Games (GooglePlayGames, pre-v11 API): a sign-in service whose local player comes from the
// stand-in settings (the host's --player), with leaderboards kept in the local score store.
using System;
using System.Linq;
using System.Text;
using GooglePlayGames.BasicApi;
using StandIns;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        // Stand-in only: a test sets this to make Authenticate call back false.
        public static bool SignInFails;

        static PlayGamesPlatform()
        {
            Engine.Resetting += () =>
            {
                SignInFails = false;
                Instance.authenticated = false;
            };
        }

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        bool authenticated;

        /// <summary>
        /// No sign-in UI appears; the callback comes later through Engine.Later, with true unless
        /// SignInFails is set.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            Engine.Later(() =>
            {
                authenticated = !SignInFails;
                callback(authenticated);
            });
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public string GetUserId()
        {
            return authenticated ? StandInSettings.Player : "0";
        }

        public string GetUserDisplayName()
        {
            return authenticated ? StandInSettings.Player : "";
        }

        public void SignOut()
        {
            authenticated = false;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Engine.Later(() =>
            {
                if (authenticated)
                {
                    LocalScoreStore.Record(board, StandInSettings.Player, score);
                }
                callback(authenticated);
            });
        }

        // Achievements are kept beside the scores, as "achievement:<id>" boards.
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Engine.Later(() =>
            {
                if (authenticated)
                {
                    LocalScoreStore.Record("achievement:" + achievementID, StandInSettings.Player, (long)progress);
                }
                callback(authenticated);
            });
        }

        /// <summary>
        /// collection and timeSpan are ignored here, whereas the real service selects scores by
        /// both.
        /// </summary>
        public void LoadScores(string board, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            Engine.Later(() =>
            {
                var data = new LeaderboardScoreData { Id = board, Scores = new IScore[0] };
                if (!authenticated)
                {
                    data.Status = ResponseStatus.NotAuthorized;
                    callback(data);
                    return;
                }
                var ranked = LocalScoreStore.Ranked(board);
                int mine = ranked.FindIndex(p => p.Key == StandInSettings.Player);
                int first = start == LeaderboardStart.PlayerCentered ? Math.Max(0, mine - rowCount / 2) : 0;
                data.Scores = ranked.Skip(first).Take(rowCount)
                    .Select((p, i) => (IScore)new PlayGamesScore(board, p.Value, first + i + 1)).ToArray();
                data.PlayerScore = mine < 0 ? new PlayGamesScore(board, 0, 0) : new PlayGamesScore(board, ranked[mine].Value, mine + 1);
                data.Status = ResponseStatus.Success;
                data.Valid = true;
                callback(data);
            });
        }

        /// <summary>
        /// Shows a plain ranked list on a DeviceScreen instead of the Play Games leaderboard UI,
        /// and nothing at all when signed out.
        /// </summary>
        public void ShowLeaderboardUI(string board)
        {
            if (!authenticated)
            {
                return;
            }
            var text = new StringBuilder();
            var ranked = LocalScoreStore.Ranked(board);
            for (int i = 0; i < ranked.Count; i++)
            {
                text.AppendLine((i + 1) + ". " + ranked[i].Key + "  " + ranked[i].Value);
            }
            DeviceScreen.Open("Leaderboard " + board, ranked.Count == 0 ? "No scores yet" : text.ToString(), new[] { "Close" }, label => { });
        }
    }

    // A score on a board, as LoadScores answers it.
    public class PlayGamesScore : IScore
    {
        internal PlayGamesScore(string board, long value, int rank)
        {
            leaderboardID = board;
            this.value = value;
            this.rank = rank;
        }

        readonly long value;

        public string leaderboardID { get; }
        public int rank { get; }
        public string formattedValue
        {
            get { return value.ToString(); }
        }
    }
}
