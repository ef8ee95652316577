// Stand-ins for small device plug-ins: HapticFeedbackIOS (an iOS haptics plug-in; this device has no haptics),
// AspectRatios/AspectRatio (a community helper naming the screen's aspect ratio from UnityEngine.Screen) and
// VELBEZO.GamesOverlayManager (the publisher's games overlay; nothing is overlaid here).
using System;
using UnityEngine;

public static class HapticFeedbackIOS
{
    public static void initSelectionFeedback()
    {
    }

    public static void initNotificationFeedback()
    {
    }

    public static void initImpactFeedback(int style)
    {
    }

    public static void selectionFeedback()
    {
    }

    public static void impactFeedback(int style)
    {
    }

    public static void notificationFeedbackSuccess()
    {
    }

    public static void notificationFeedbackWarning()
    {
    }
}

public enum AspectRatio
{
    Aspect4by3,
    Aspect3by2,
    Aspect16by10,
    Aspect16by9,
    Aspect19_5by9,
    AspectOthers
}

public static class AspectRatios
{
    public static AspectRatio GetAspectRatio()
    {
        float ratio = (float)Math.Max(Screen.width, Screen.height) / Math.Min(Screen.width, Screen.height);
        float[] ratios = { 4f / 3f, 3f / 2f, 16f / 10f, 16f / 9f, 19.5f / 9f };
        for (int i = 0; i < ratios.Length; i++)
        {
            if (Math.Abs(ratio - ratios[i]) < 0.02f)
            {
                return (AspectRatio)i;
            }
        }
        return AspectRatio.AspectOthers;
    }
}

namespace VELBEZO
{
    public static class GamesOverlayManager
    {
        public static void SetVisible(bool visible)
        {
        }
    }
}
