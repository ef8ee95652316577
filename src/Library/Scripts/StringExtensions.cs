/*
 * String helpers. Localize formats only when arguments are given, so text with literal braces
 * passes through unchanged. ReplaceCharacters deletes every regex match.
 */
using System.Text.RegularExpressions;

namespace Library.Scripts
{
    public static class StringExtensions
    {
        // The game ships no translations.
        public static string Localize(this string text, params object[] args)
        {
            return args.Length == 0 ? text : string.Format(text, args);
        }

        public static string ReplaceCharacters(this string text, string pattern)
        {
            return Regex.Replace(text, pattern, string.Empty);
        }
    }
}
