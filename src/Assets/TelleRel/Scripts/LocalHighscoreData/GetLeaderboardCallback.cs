namespace TelleRel.Scripts.LocalHighscoreData
{
    // Receives the result of a leaderboard read.
    public delegate void GetLeaderboardCallback(LeaderboardResults results);
}
