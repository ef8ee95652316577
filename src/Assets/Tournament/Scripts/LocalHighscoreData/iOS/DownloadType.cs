using System;

namespace Tournament.Scripts.LocalHighscoreData.iOS
{
    /// <summary>
    /// The values are distinct bits, so Local | Online (3) requests both.
    /// </summary>
    [Flags]
    public enum DownloadType
    {
        Local = 1,
        Online = 2
    }
}
