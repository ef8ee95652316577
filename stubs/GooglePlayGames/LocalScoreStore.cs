// Stand-in for the score servers of Google Play Games and Game Center: one small local store (a JSON file in the
// PlayerPrefs folder) that keeps each board's best value per player. Used by the PlayGamesPlatform and ISN_GK* stand-ins.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using StandIns;

internal static class LocalScoreStore
{
    // The boards on which a smaller value is better (best times), as the Play Console would configure them.
    static readonly string[] SmallerIsBetter =
    {
        "YOUR_LEADERBOARD_ID_SINGLE_TIME", "YOUR_LEADERBOARD_ID_DOUBLE_TIME", "YOUR_LEADERBOARD_ID_CRIBBAGE_TIME"
    };

    static string FilePath
    {
        get { return Path.Combine(StandInSettings.PrefsFolder, "scores.json"); }
    }

    static Dictionary<string, Dictionary<string, long>> Load()
    {
        return File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, long>>>(File.ReadAllText(FilePath))
            : new Dictionary<string, Dictionary<string, long>>();
    }

    public static void Record(string board, string player, long value)
    {
        var boards = Load();
        if (!boards.TryGetValue(board, out var players))
        {
            boards[board] = players = new Dictionary<string, long>();
        }
        bool smallerIsBetter = SmallerIsBetter.Contains(board);
        if (!players.TryGetValue(player, out long best) || (smallerIsBetter ? value < best : value > best))
        {
            players[player] = value;
        }
        File.WriteAllText(FilePath, JsonSerializer.Serialize(boards));
    }

    // The board's entries, best first.
    public static List<KeyValuePair<string, long>> Ranked(string board)
    {
        if (!Load().TryGetValue(board, out var players))
        {
            return new List<KeyValuePair<string, long>>();
        }
        return SmallerIsBetter.Contains(board)
            ? players.OrderBy(p => p.Value).ToList()
            : players.OrderByDescending(p => p.Value).ToList();
    }
}
