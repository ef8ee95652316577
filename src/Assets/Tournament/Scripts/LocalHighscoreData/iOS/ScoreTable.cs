/*
 * Carries one scoreboard page to listeners, either as an error title and message or as an array of
 * ScoreInfo rows. The constructor is private and the setters are private, so tables come only from
 * the static factories, and each factory fills only the members it needs.
 */
using System;
using PridaLia;
using UnityEngine;

namespace Tournament.Scripts.LocalHighscoreData.iOS
{
    [Serializable]
    public class ScoreTable
    {
        [SerializeField] private ScoreBoardIdentity m_id;

        [SerializeField] private string m_seed;
        [SerializeField] private string m_errorTitle;
        [SerializeField] private string m_errorMessage;
        /// <summary>
        /// Starts as an empty array, so scores is not null on a table built by SetError.
        /// </summary>
        [SerializeField] private ScoreInfo[] m_scores = new ScoreInfo[0];

        private ScoreTable(ScoreBoardIdentity id)
        {
            this.id = id;
        }

        public ScoreBoardIdentity id
        {
            get { return m_id; }
            private set { m_id = value; }
        }

        /// <summary>
        ///     Gets A unique identifier for the particular scoreboard of this type.
        /// </summary>
        public string seed
        {
            get { return m_seed; }
            private set { m_seed = value; }
        }

        public string errorTitle
        {
            get { return m_errorTitle; }
            private set { m_errorTitle = value; }
        }

        public string errorMessage
        {
            get { return m_errorMessage; }
            private set { m_errorMessage = value; }
        }

        /// <summary>
        /// A table counts as an error only when its title is non-empty; the message may be empty,
        /// as in the "No Internet" table GamecenterHandler sends with string.Empty.
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(errorTitle);

        public ScoreInfo[] scores
        {
            get { return m_scores; }
            private set { m_scores = value; }
        }

        public static ScoreTable SetError(ScoreBoardIdentity id, string error, string message)
        {
            return new ScoreTable(id)
            {
                errorTitle = error,
                errorMessage = message
            };
        }

        public static ScoreTable SetScores(ScoreBoardIdentity id, ScoreInfo[] scores)
        {
            return new ScoreTable(id)
            {
                scores = scores
            };
        }

        /// <summary>
        /// Splits both strings on newlines, drops empty entries and pairs them by position, with
        /// the names deciding the row count. Example: names "A\nB" with scores "120" gives two
        /// rows, the second with an empty score. A null scores string gives one row per name, all
        /// with empty scores.
        /// </summary>
        public static ScoreTable SetScores(ScoreBoardIdentity id, string names, string scores)
        {
            var result = new ScoreTable(id);
            string[] split_names = names.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string[] split_scores = (scores ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var parsed_scores = new ScoreInfo[split_names.Length];
            for (int i = 0; i < split_names.Length; i++)
            {
                string score = i < split_scores.Length ? split_scores[i] : string.Empty;
                parsed_scores[i] = new ScoreInfo(split_names[i], score);
            }

            result.scores = parsed_scores;
            return result;
        }
    }
}
