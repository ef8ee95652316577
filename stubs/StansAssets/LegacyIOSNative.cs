// Stand-in for the legacy Stan's Assets IOS Native API (global namespace): the result types of two handlers that the
// game never subscribes, and the iAd interstitial controller. iAd no longer exists, so no interstitial ever loads.
using UnityEngine;

public class ISN_Result
{
    public bool IsSucceeded { get; }
}

public class GK_PlayerScoreLoadedResult : ISN_Result
{
    public GK_Score loadedScore { get; }
}

public class GK_Score
{
    public int rank { get; }
    public string leaderboardId { get; }
}

public class iAdBannerController : MonoBehaviour
{
    static iAdBannerController current;

    public static iAdBannerController instance
    {
        get
        {
            if (current == null)
            {
                current = new GameObject("iAdBannerController").AddComponent<iAdBannerController>();
            }
            return current;
        }
    }

    public void LoadInterstitialAd()
    {
    }
}
