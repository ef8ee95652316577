/*
 * Holds one leaderboard's settings as plain mutable values: string identifiers, start and end
 * dates kept as floats, minimum and maximum scores, several integer switches that default to 1 or
 * 0, and a current index. Nothing here checks or links the values; each property reads or writes
 * its backing field directly, and the two constructors differ only in whether those defaults can
 * be overridden.
 */
namespace Tournament.Scripts.LocalHighscoreData
{
    public class LeaderboardConfig
    {

        /// <summary>
        /// The three string identifiers start as empty strings and neither constructor sets them,
        /// so they stay empty until their setters are called.
        /// </summary>
        private string _leaderboard_id = string.Empty;
        private string _family_id = string.Empty;
        private string _family_name = string.Empty;
        private float _start_date = 0;
        private float _end_date = 0;
        private int _min_score = 0;
        private int _max_score = 0;
        private int _score_descending = 1;
        private int _scores_max = 0;
        private int _store_if_better = 1;
        private int _store_multiple_per_user = 1;
        private int _store_one_score_only = 0;
        private int _current_index = -1;

        /// <summary>
        /// C# picks this overload for a call with no arguments, since it prefers a candidate that
        /// needs no default values filled in; it writes the same values the field initializers
        /// already hold.
        /// </summary>
        public LeaderboardConfig()
        {
            _start_date = 0;
            _end_date = 0;
            _min_score = 0;
            _max_score = 0;
            _score_descending = 1;
            _scores_max = 0;
            _store_if_better = 1;
            _store_multiple_per_user = 1;
            _store_one_score_only = 0;
            _current_index = -1;
        }

        /// <summary>
        /// Every parameter is optional, so any subset can be passed by name. For example, new
        /// LeaderboardConfig(scores_max: 50) leaves every other field at the same values the
        /// parameterless constructor gives.
        /// </summary>
        public LeaderboardConfig(int current_index = -1,
                             float start_date = 0,
                             float end_date = 0,
                             int min_score = 0,
                             int max_score = 0,
                             int score_descending = 1,
                             int scores_max = 0,
                             int store_if_better = 1,
                             int store_multiple_per_user = 1,
                             int store_one_score_only = 0)
        {

            _start_date = start_date;
            _end_date = end_date;
            _min_score = min_score;
            _max_score = max_score;
            _score_descending = score_descending;
            _scores_max = scores_max;
            _store_if_better = store_if_better;
            _store_multiple_per_user = store_multiple_per_user;
            _store_one_score_only = store_one_score_only;
            _current_index = current_index;
        }

        /// <summary>
        /// Unlike the other identifiers, this auto-property has no initializer, so it reads null
        /// rather than an empty string until it is set.
        /// </summary>
        public string game_id { get; set; }

        public string leaderboard_id
        {
            set
            {
                _leaderboard_id = value;
            }
            get
            {
                return _leaderboard_id;
            }
        }

        public string family_id
        {
            set
            {
                _family_id = value;
            }
            get
            {
                return _family_id;
            }
        }

        public string family_name
        {
            set
            {
                _family_name = value;
            }
            get
            {
                return _family_name;
            }
        }

        public float start_date
        {
            set
            {
                _start_date = value;
            }
            get
            {
                return _start_date;
            }
        }

        public float end_date
        {
            set
            {
                _end_date = value;
            }
            get
            {
                return _end_date;
            }
        }

        public int min_score
        {
            set
            {
                _min_score = value;
            }
            get
            {
                return _min_score;
            }
        }

        public int max_score
        {
            set
            {
                _max_score = value;
            }
            get
            {
                return _max_score;
            }
        }

        public int score_descending
        {
            set
            {
                _score_descending = value;
            }
            get
            {
                return _score_descending;
            }
        }

        public int scores_max
        {
            set
            {
                _scores_max = value;
            }
            get
            {
                return _scores_max;
            }
        }

        public int store_if_better
        {
            set
            {
                _store_if_better = value;
            }
            get
            {
                return _store_if_better;
            }
        }

        public int store_multiple_per_user
        {
            set
            {
                _store_multiple_per_user = value;
            }
            get
            {
                return _store_multiple_per_user;
            }
        }

        public int store_one_score_only
        {
            set
            {
                _store_one_score_only = value;
            }
            get
            {
                return _store_one_score_only;
            }
        }

        /// <summary>
        /// Starts at -1 from both the field initializer and the constructors, and is read or
        /// written here without any bounds check.
        /// </summary>
        public int CurrentIndex
        {
            get { return _current_index; }
            set { _current_index = value; }
        }
    }
}
