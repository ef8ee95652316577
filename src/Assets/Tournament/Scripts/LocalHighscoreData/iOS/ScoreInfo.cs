using System;

namespace Tournament.Scripts.LocalHighscoreData.iOS
{
    [Serializable]
    public class ScoreInfo
    {
        public string name;
        /// <summary>
        /// Kept as text. It is empty when no score line matched the name.
        /// </summary>
        public string score;

        public ScoreInfo(string name, string score)
        {
            this.name = name;
            this.score = score;
        }
    }
}
