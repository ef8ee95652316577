/*
 * Wraps the outcome of one leaderboard fetch: a success flag, a message and an untyped list of
 * records, which GamecenterHandler iterates and casts to LeaderboardRecord.
 */
using System.Collections;

namespace Tournament.Scripts.LocalHighscoreData
{
    public class LeaderboardResults
    {

        private bool _success = false;
        private string _message = string.Empty;
        private ArrayList _records = new ArrayList();

        public LeaderboardResults()
        {
        }

        /// <summary>
        /// A null records argument becomes a new empty list, so Records is not null after either
        /// constructor; its setter, however, stores whatever it is given.
        /// </summary>
        public LeaderboardResults(bool success, string message = "", ArrayList records = null)
        {
            _success = success;
            _message = message;
            _records = records == null ? new ArrayList() : records;
        }

        public bool Success
        {
            set
            {
                _success = value;
            }
            get
            {
                return _success;
            }
        }

        public string Message
        {
            set
            {
                _message = value;
            }
            get
            {
                return _message;
            }
        }

        public ArrayList Records
        {
            set
            {
                _records = value;
            }
            get
            {
                return _records;
            }
        }
    }

}
