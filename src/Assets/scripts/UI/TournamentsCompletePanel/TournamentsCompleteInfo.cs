/*
 * Serializable summary shown when tournaments finish: the medal counts gained and one rank entry
 * per finished tournament. It produces three strings: a singular or plural title, a rich-text
 * block with one line per tournament, and medal text that shows each gain as "+n" or "~".
 */
using System.Collections.Generic;
using System.Text;
using Library.Scripts.Utils;
using UnityEngine;

namespace Library.Scripts.UI.TournamentsCompletePanel
{
    [System.Serializable]
    public class TournamentsCompleteInfo
    {
#pragma warning disable 0649
        [SerializeField]
        private int m_gold;
#pragma warning restore 0649

#pragma warning disable 0649
        [SerializeField]
        private int m_silver;
#pragma warning restore 0649

#pragma warning disable 0649
        [SerializeField]
        private int m_bronze;
#pragma warning restore 0649

#pragma warning disable 0414
        [SerializeField]
        private List<TournamentResultsInfo> m_tournamentResults =
            new List<TournamentResultsInfo>();
#pragma warning restore 0414

        public List<TournamentResultsInfo> tournamentResults
        {
            get
            {
                return m_tournamentResults;
            }
        }

        public int gold
        {
            get
            {
                return m_gold;
            }
            set
            {
                m_gold = value;
            }
        }

        public int silver
        {
            get
            {
                return m_silver;
            }
            set
            {
                m_silver = value;
            }
        }

        public int bronze
        {
            get
            {
                return m_bronze;
            }
            set
            {
                m_bronze = value;
            }
        }

        public string GetTitle()
        {
            // Plural only for more than one result; zero or one result gives the singular title.
            return tournamentResults.Count > 1 ?
                "Tournaments Complete!".Localize() : "Tournament Complete!".Localize();
        }

        public string GetInfo()
        {
            StringBuilder builder = new StringBuilder();
            foreach (var tournamentResult in tournamentResults)
            {
                // Ranks up to 10 get a "You ranked" line; higher ranks get the "didn't make the
                // top 10" line. Ranks of 3 or less, which also covers 0 or negative values, are
                // wrapped in a bold colour tag from PlaceToHexColor.
                if (tournamentResult.rank <= 10)
                {
                    if (tournamentResult.rank <= 3)
                    {
                        builder.AppendFormat("<color=#{0}><b>",
                            tournamentResult.rank.PlaceToHexColor());
                    }

                    // In the localized template, {0} is the rank and {1} is the display name. For
                    // example, rank 2 in a tournament displayed as "12" reads "#12 - You ranked
                    // #2".
                    builder.AppendLine((string.Format(
                        "#{1} - You ranked #{0}".Localize(),
                        tournamentResult.rank,
                        tournamentResult.tournamentID.GetDisplayName())));

                    if (tournamentResult.rank <= 3)
                    {
                        // Closes the colour and bold tags opened above for ranks 3 or less.
                        builder.AppendFormat("</b></color>");
                    }
                }
                else
                {
                    builder.AppendLine((string.Format(
                        "#{0} - You didn't make the top 10".Localize(),
                        tournamentResult.tournamentID.GetDisplayName())));
                }
            }
            return builder.ToString();
        }

        public string GetBadges(bool border = false)
        {
            // Each count is turned into text before the call, so this uses the string overload of
            // GetMedalsDisplayText.
            return TournamentUtils.GetMedalsDisplayText(
                    GetCountIncrease(gold), GetCountIncrease(silver), GetCountIncrease(bronze),
                    border);
        }

        private static string GetCountIncrease(int count)
        {
            // For example, 2 gives "+2", while 0 or any negative count gives "~".
            return count > 0 ? "+" + count.ToString() : "~";
        }
    }
}
