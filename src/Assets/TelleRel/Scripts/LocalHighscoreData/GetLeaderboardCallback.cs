namespace TelleRel.Scripts.LocalHighscoreData
{
    public delegate void GetLeaderboardCallback(LeaderboardResults results);
}
