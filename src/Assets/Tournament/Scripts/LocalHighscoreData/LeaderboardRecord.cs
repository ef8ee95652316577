/*
 * One leaderboard row: a user id, a display name, an integer score and a provider string, each
 * behind a plain get/set property. GamecenterHandler compares UserId with the service alias to
 * spot the local player and passes Provider on when it caches scores.
 */
namespace Tournament.Scripts.LocalHighscoreData
{
    public class LeaderboardRecord
    {

        private string _user_id = string.Empty;
        private string _user_name = string.Empty;
        private int _score = 0;
        private string _provider = string.Empty;

        /// <summary>
        /// Leaves the strings empty and the score at 0, as set by the field initializers.
        /// </summary>
        public LeaderboardRecord()
        {
        }

        /// <summary>
        /// Stores the four values as given, without checks; the local-page path in
        /// GamecenterHandler passes the same name as both user_id and user_name.
        /// </summary>
        public LeaderboardRecord(string user_id, string user_name, int score, string provider)
        {
            _user_id = user_id;
            _user_name = user_name;
            _score = score;
            _provider = provider;

        }
        public string UserId
        {
            set
            {
                _user_id = value;
            }
            get
            {
                return _user_id;
            }
        }

        public string UserName
        {
            set
            {
                _user_name = value;
            }
            get
            {
                return _user_name;
            }
        }

        public int Score
        {
            set
            {
                _score = value;
            }
            get
            {
                return _score;
            }
        }

        public string Provider
        {
            set
            {
                _provider = value;
            }
            get
            {
                return _provider;
            }
        }
    }

}
