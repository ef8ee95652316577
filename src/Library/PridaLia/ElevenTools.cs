/*
 * Small helpers: a copy of a Color with a new alpha, and a static call to the string Localize
 * extension.
 */
using Library.Scripts;
using UnityEngine;

namespace PridaLia
{
    public static class ElevenTools
    {
        public static Color NewAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        public static string Localize(string text)
        {
            return text.Localize();
        }
    }
}
