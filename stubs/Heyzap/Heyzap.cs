// Stand-in for the Heyzap ads SDK (namespace Heyzap): Fetch makes an ad available; Show tells the display listener
// "show", then on a later frame the ad closes ("hide", or "incentivized_result_complete" and "hide" for a rewarded
// video). A closed interstitial is fetched again, as the SDK's automatic fetching does (FLAG_NO_OPTIONS leaves it on).
// Nothing is bought or paid.
using System;
using StandIns;

namespace Heyzap
{
    public class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int flags)
        {
        }

        public static void SetGdprConsent(bool consent)
        {
        }

        public static void ShowMediationTestSuite()
        {
            DeviceScreen.Open("Mediation Test Suite", "Heyzap mediated networks: none", new[] { "Close" }, label => { });
        }
    }

    // One ad format: its availability and display listener.
    internal class AdUnit
    {
        public bool Available;
        public Action<string, string> Listener;

        public AdUnit()
        {
            Engine.Resetting += () =>
            {
                Available = false;
                Listener = null;
            };
        }

        public void Show(params string[] closingStates)
        {
            Available = false;
            Listener?.Invoke("show", "default");
            Engine.Later(() =>
            {
                foreach (string state in closingStates)
                {
                    Listener?.Invoke(state, "default");
                }
            });
        }
    }

    public class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static readonly AdUnit unit = new AdUnit();

        public static void Fetch()
        {
            unit.Available = true;
        }

        public static bool IsAvailable()
        {
            return unit.Available;
        }

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            unit.Listener = listener.Invoke;
        }

        public static void Show()
        {
            unit.Show("hide");
            Engine.Later(Fetch);
        }
    }

    public class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static readonly AdUnit unit = new AdUnit();

        public static void Fetch()
        {
            unit.Available = true;
        }

        public static bool IsAvailable()
        {
            return unit.Available;
        }

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            unit.Listener = listener.Invoke;
        }

        public static void Show()
        {
            unit.Show("incentivized_result_complete", "hide");
        }
    }
}
