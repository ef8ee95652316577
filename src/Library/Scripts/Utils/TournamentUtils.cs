using System;
using System.Collections.Generic;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using Library.Scripts.Managers;
using Tournament.Scripts.LocalHighscoreData;

namespace Library.Scripts.Utils
{
    public static class TournamentUtils
    {
        private const string IdFormat = "yyyyMMddHHmmss";
        private const int DefaultLengthSeconds = 3600;
        private static readonly DateTime Epoch = new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly TimeSpan KeepResults = TimeSpan.FromDays(7);

        public static DateTime? Current => DateTime.UtcNow;

        public static bool TournamentAvailable =>
            ServerSettingsManager.Instance.areSettingsReceived || ObscuredPrefs.HasKey("serverSettings");

        public static TimeSpan? TournamentLength
        {
            get
            {
                int seconds = Settings.instance.forceTournamentLengthSeconds;
                if (seconds <= 0)
                {
                    seconds = ServerSettingsManager.Instance.getInt("tournamentLengthSeconds", DefaultLengthSeconds);
                }
                return TimeSpan.FromSeconds(seconds);
            }
        }

        // A tournament's id is the UTC end of its window.
        private static string GetTournamentId(DateTime time)
        {
            long length = TournamentLength.Value.Ticks;
            // With one-hour windows, 2018-01-01 05:20 UTC is window 5 with id "20180101060000";
            // 06:00 exactly is already window 6, id "20180101070000".
            long window = (time - Epoch).Ticks / length;
            return (Epoch + TimeSpan.FromTicks((window + 1) * length)).ToString(IdFormat, CultureInfo.InvariantCulture);
        }

        public static string GetPresentTournamentId()
        {
            return GetTournamentId(Current.Value);
        }

        public static string GetNextAvailableTournamentId(bool resumable)
        {
            string saved = ObscuredPrefs.GetString("tournamentseedName", string.Empty);
            // A saved id is resumed only until its end passes. The length check keeps an empty key
            // from being parsed.
            if (resumable && saved.Length > 0 && GetDateTimeOfResults(saved) >= Current.Value)
            {
                return saved;
            }
            string present = GetPresentTournamentId();
            // A negative best score means the local user has not played the present tournament
            // yet.
            if (LocalHighscoreListManager.Instance.getBestScoreForName(
                LocalHighscoreListManager.CURRENT_LOCAL_USER, GetFamily(present), present) < 0)
            {
                return present;
            }
            // The present id's end lies in the next window, so this gives the following
            // tournament's id.
            return GetTournamentId(GetDate(present));
        }

        public static int GetTournamentSeed(string id)
        {
            int seed = 17;
            foreach (char c in id)
            {
                // Unlike string.GetHashCode, this hash is the same for an id on every run. For
                // example, "1" gives 17 * 31 + 49 = 576.
                seed = unchecked(seed * 31 + c);
            }
            return seed & int.MaxValue; // never the random -99
        }

        public static int GetCurrentTournamentSeed()
        {
            return GetTournamentSeed(GetNextAvailableTournamentId(true));
        }

        public static DateTime GetDate(string id)
        {
            // A failed parse leaves DateTime.MinValue, so an unreadable id reads as finished and
            // due for deletion.
            DateTime.TryParseExact(id, IdFormat, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime date);
            return date;
        }

        public static DateTime GetDateTimeOfResults(this string id)
        {
            return GetDate(id);
        }

        public static string GetDisplayName(this string id)
        {
            // This is the window number counted from 1: the one-hour window ending 2018-01-01
            // 06:00 UTC shows "6".
            return ((GetDate(id) - Epoch).Ticks / TournamentLength.Value.Ticks).ToString();
        }

        public static string GetFamily(string seed)
        {
            return "tournament";
        }

        public static bool IsTournamentFinished(string seed)
        {
            return GetDateTimeOfResults(seed) <= Current.Value;
        }

        public static bool ShouldDeleteResults(string seed)
        {
            return GetDateTimeOfResults(seed) + KeepResults < Current.Value;
        }

        public static string TimeSpanToString(TimeSpan span, bool seconds, bool words, bool zeros)
        {
            if (span < TimeSpan.Zero)
            {
                span = TimeSpan.Zero;
            }
            int[] values = { span.Days, span.Hours, span.Minutes, span.Seconds };
            string[] units = words ? new[] { " day", " hour", " minute", " second" } : new[] { "d", "h", "m", "s" };
            // Seconds show only when asked for or when the span is under a minute, so 45 s gives
            // "45s" either way.
            int last = seconds || span.TotalMinutes < 1 ? 3 : 2;
            var parts = new List<string>();
            for (int i = 0; i <= last; i++)
            {
                // Leading zeros never show, and later zeros show only with zeros set. An otherwise
                // empty result keeps its last unit, so a zero span gives "0s". With words, 1 day 5
                // min gives "1 day 5 minutes", or "1 day 0 hours 5 minutes" with zeros.
                if (values[i] != 0 || (i == last && parts.Count == 0) || (zeros && parts.Count > 0))
                {
                    parts.Add(values[i] + units[i] + (words && values[i] != 1 ? "s" : string.Empty));
                }
            }
            return string.Join(" ", parts);
        }

        public static string PlaceToHexColor(this int place)
        {
            // Every other place, 0 and negatives included, gets the third colour.
            return place == 1 ? "EFE267" : place == 2 ? "CCE2E2" : "BAA479";
        }

        private static string Medal(int place, bool border)
        {
            return "<sprite=" + (border ? 0 : 1) + " color=#" + place.PlaceToHexColor() + ">";
        }

        public static string GetMedalsDisplayText(string gold, string silver, string bronze, bool border)
        {
            return Medal(1, border) + gold + "   " + Medal(2, border) + silver + "   " + Medal(3, border) + bronze;
        }

        public static string GetMedalsDisplayText(string format, bool border)
        {
            return GetMedalsDisplayText(string.Format(format, TournamentsManager.gold),
                string.Format(format, TournamentsManager.silver), string.Format(format, TournamentsManager.bronze), border);
        }

        public static string GetMedalDisplayText(MedalType medal, string format, bool border)
        {
            switch (medal)
            {
                case MedalType.Gold:
                    return Medal(1, border) + string.Format(format, TournamentsManager.gold);
                case MedalType.Silver:
                    return Medal(2, border) + string.Format(format, TournamentsManager.silver);
                case MedalType.Bronze:
                    return Medal(3, border) + string.Format(format, TournamentsManager.bronze);
                default:
                    return GetMedalsDisplayText(format, border);
            }
        }
    }
}
