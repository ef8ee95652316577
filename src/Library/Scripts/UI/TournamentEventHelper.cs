/*
 * Exposes a public ShowLeaderboard method taking a leaderboard string; its body is empty, so
 * calling it has no effect.
 */
using UnityEngine;

namespace Library.Scripts.UI
{
    public class TournamentEventHelper : MonoBehaviour
    {
        public void ShowLeaderboard(string leaderboard)
        {
        }
    }
}
