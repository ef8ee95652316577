using System.Text.RegularExpressions;

namespace Library.Scripts
{
    // Here in Library.Scripts so that every caller sees them, whatever it imports.
    public static class StringExtensions
    {
        // The text the player reads for a text in code. The game ships no translations, so it is the text itself,
        // formatted with args when there are any.
        public static string Localize(this string text, params object[] args)
        {
            return args.Length == 0 ? text : string.Format(text, args);
        }

        // The text without the matches of pattern.
        public static string ReplaceCharacters(this string text, string pattern)
        {
            return Regex.Replace(text, pattern, string.Empty);
        }
    }
}
