namespace Tournament.Scripts.LocalHighscoreData
{
    /// <summary>
    /// Receives failures too, so check Success before reading Records.
    /// </summary>
    public delegate void GetLeaderboardCallback(LeaderboardResults results);
}
