// Stand-in for the Noodlecake publisher SDK: the GDPR consent popup (Noodle.Gdpr, Noodle.Gdpr.UI) answers with the
// saved consent choice (PlayerPrefs key "NoodleGdprTrackingAllowed", 1 = allowed; none saved: not allowed), and the
// news client (global NoodleNewsClient) writes to the log and never has a pending creative.
using System;
using UnityEngine;

namespace Noodle.Gdpr
{
    public static class Gdpr
    {
        public static bool IsGdprApplicable
        {
            get { return true; }
        }

        public static bool IsTrackingAllowed
        {
            get { return PlayerPrefs.GetInt("NoodleGdprTrackingAllowed", 0) == 1; }
        }
    }
}

namespace Noodle.Gdpr.UI
{
    public class GdprConsentPopupWindow
    {
        public static void ShowIfRequired(Action<bool> onClosed)
        {
            onClosed(Gdpr.IsTrackingAllowed);
        }

        public static void Show(Action<bool> onClosed)
        {
            onClosed(Gdpr.IsTrackingAllowed);
        }
    }
}

public static class NoodleNewsClient
{
    public static void StartSession(string platform, bool limitTracking)
    {
        Debug.Log("NoodleNews: session started (" + platform + ", limit tracking " + limitTracking + ")");
    }

    public static void ShowPushCampaign()
    {
        Debug.Log("NoodleNews: no push campaign");
    }

    public static bool HasPendingCreative()
    {
        return false;
    }

    public static void ShowCreative()
    {
        Debug.Log("NoodleNews: no creative");
    }

    public static void ShowMoreGames()
    {
        Debug.Log("NoodleNews: more games");
    }
}
