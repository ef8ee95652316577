using Library.Scripts;
using UnityEngine;

namespace PridaLia
{
    public static class ElevenTools
    {
        // The same colour with another alpha.
        public static Color NewAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        // The text the player reads for a text in code: the same as the string extension Localize.
        public static string Localize(string text)
        {
            return text.Localize();
        }
    }
}
