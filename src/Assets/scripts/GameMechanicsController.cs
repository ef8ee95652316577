using PridaLia;

namespace Library.Scripts
{
    // The asset with the game's tournament rules.
    public class GameMechanicsController : SingletonScriptableObject<GameMechanicsController>
    {
        public string[] tournamentLeaderboards; // each tournament's leaderboards: "TELLEREL_" + seed + "_" + name
    }
}
