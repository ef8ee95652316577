using System;

namespace Tournament.Scripts.LocalHighscoreData.iOS
{
    [Serializable]
    public class ScoreBoardIdentity
    {
        public string family;
        public string seed;
        public int page;

        public ScoreBoardIdentity(string family, string seed, int page)
        {
            this.family = family;
            this.seed = seed;
            this.page = page;
        }

        /// <summary>
        /// The parts are joined without a separator: family "Normal", seed "12" and page 3 give
        /// "Normal123".
        /// </summary>
        public string id => family + seed + page;

        public override string ToString()
        {
            return id;
        }
    }
}
