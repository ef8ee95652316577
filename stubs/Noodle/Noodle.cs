// Stand-in for the Noodlecake publisher SDK: the GDPR consent popup (Noodle.Gdpr, Noodle.Gdpr.UI) is an alert on the
// device screen whose answer is saved (PlayerPrefs key "NoodleGdprTrackingAllowed", 1 = allowed; none saved: not
// allowed) and passed on; ShowIfRequired answers at once with a saved choice. The news client (global
// NoodleNewsClient) writes to the log and never has a pending creative.
using System;
using StandIns;
using UnityEngine;

namespace Noodle.Gdpr
{
    public static class Gdpr
    {
        internal const string TrackingAllowedKey = "NoodleGdprTrackingAllowed";

        public static bool IsGdprApplicable
        {
            get { return true; }
        }

        public static bool IsTrackingAllowed
        {
            get { return PlayerPrefs.GetInt(TrackingAllowedKey, 0) == 1; }
        }
    }
}

namespace Noodle.Gdpr.UI
{
    public class GdprConsentPopupWindow
    {
        public static void ShowIfRequired(Action<bool> onClosed)
        {
            if (PlayerPrefs.HasKey(Gdpr.TrackingAllowedKey))
                onClosed(Gdpr.IsTrackingAllowed);
            else
                Show(onClosed);
        }

        public static void Show(Action<bool> onClosed)
        {
            DeviceScreen.Open("Your Privacy", "Allow Sage Solitaire and its partners to use your data for analytics and ads?",
                new[] { "Allow", "Don't Allow" }, label =>
                {
                    PlayerPrefs.SetInt(Gdpr.TrackingAllowedKey, label == "Allow" ? 1 : 0);
                    onClosed(label == "Allow");
                });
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
