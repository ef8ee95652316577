using System;

namespace TelleRel.Scripts.LocalHighscoreData.iOS
{
    // Where a leaderboard is read from.
    [Flags]
    public enum DownloadType
    {
        Local = 1,
        Online = 2
    }
}
