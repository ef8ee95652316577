using System;

namespace TelleRel.Scripts.LocalHighscoreData.iOS
{
    [Flags]
    public enum DownloadType
    {
        Local = 1,
        Online = 2
    }
}
