// Stand-in for Google Play Games (GooglePlayGames.BasicApi): the leaderboard query types.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Only two values; the real enum also has failure codes such as Timeout.
    /// </summary>
    public enum ResponseStatus
    {
        Success = 1,
        NotAuthorized = -3
    }

    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }

    public enum LeaderboardCollection
    {
        Public = 1
    }

    public enum LeaderboardTimeSpan
    {
        AllTime = 3
    }

    public class LeaderboardScoreData
    {
        internal LeaderboardScoreData()
        {
        }

        public string Id { get; internal set; }
        public bool Valid { get; internal set; }
        public ResponseStatus Status { get; internal set; }
        public IScore PlayerScore { get; internal set; }
        public IScore[] Scores { get; internal set; }
    }
}
