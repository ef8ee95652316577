/*
 * Settings asset loaded from Resources under its type name, listing tournament leaderboards.
 */
using PridaLia;

namespace Library.Scripts
{
    public class GameMechanicsController : SingletonScriptableObject<GameMechanicsController>
    {
        public string[] tournamentLeaderboards;
    }
}
