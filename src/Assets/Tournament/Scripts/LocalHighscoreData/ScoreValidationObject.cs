/*
 * Carries one confirmed score upload: the leaderboard, family, user and score value.
 */
namespace Tournament.Scripts.LocalHighscoreData
{
    public class ScoreValidationObject
    {
        public string leaderboard_id;
        public string leaderboard_family;
        public string user_id;
        public int score;
    }
}
