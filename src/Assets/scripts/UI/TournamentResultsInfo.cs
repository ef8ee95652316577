using Library.Scripts.Utils;
using UnityEngine;

namespace Library.Scripts.UI.TournamentsCompletePanel
{
    /// <summary>
    /// Serializable result of one finished tournament. GetInfo treats rank 1 as first place, 1–3 as
    /// medal places and anything above 10 as outside the top 10.
    /// </summary>
    [System.Serializable]
    public class TournamentResultsInfo
    {
        /// <summary>
        /// The tournament identifier.
        /// </summary>
        public string tournamentID;

        /// <summary>
        /// The rank.
        /// </summary>
        public int rank;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="TournamentResultsInfo"/> class.
        /// </summary>
        /// <param name="tournamentID">Tournament identifier.</param>
        /// <param name="rank">Rank.</param>
        public TournamentResultsInfo(string tournamentID, int rank)
        {
            this.tournamentID = tournamentID;
            this.rank = rank;
        }
    }
}
