// Stand-in for Prime31's Etcetera (Android alert dialog) and Flurry plug-ins (namespace Prime31). The alert is put on
// the device screen; tapping one of its buttons fires alertButtonClickedEvent with that label. Flurry writes the
// events to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIns;

namespace Prime31
{
    public class EtceteraAndroid
    {
        public static void showAlert(string title, string message, string positiveButton, string negativeButton)
        {
            DeviceScreen.Open(title, message, new[] { positiveButton, negativeButton }, EtceteraAndroidManager.ButtonClicked);
        }
    }

    public class EtceteraAndroidManager
    {
        public static event Action<string> alertButtonClickedEvent;

        static EtceteraAndroidManager()
        {
            Engine.Resetting += () => alertButtonClickedEvent = null;
        }

        internal static void ButtonClicked(string label)
        {
            alertButtonClickedEvent?.Invoke(label);
        }
    }

    public class FlurryAnalytics
    {
        public static void startSession(string apiKey)
        {
            UnityEngine.Debug.Log("Flurry: session started");
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters)
        {
            UnityEngine.Debug.Log("Flurry: " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
