/*
 * Describes the per-family ranking settings and an online flag, and collects them in a dictionary
 * keyed by prefix that LocalHighscoreListManager uses to build groups and to decide which families
 * sync with the cloud.
 */
using System;
using System.Collections.Generic;

namespace Tournament.Scripts.LocalHighscoreData
{
    [Serializable]
    public class LocalHighscoreListPrefixConfig
    {
        public int maxScores;
        public bool storeMultipleScoresPerUser;
        public bool allowOnlyOneSubmissionPerUser;

        public string prefix = "default";
        public bool higherIsBetter = true;
        public bool online = true;
    }

    [Serializable]
    public class LocalHighscoreListPrefixConfigs
    {
        public Dictionary<string, LocalHighscoreListPrefixConfig> configs;

        public LocalHighscoreListPrefixConfigs()
        {
            configs = new Dictionary<string, LocalHighscoreListPrefixConfig>();
        }

        /// <summary>
        /// online is not among the parameters, so every config built here keeps online at true.
        /// Adding a prefix that is already present makes Dictionary.Add throw.
        /// </summary>
        public void addGroupConfig(string prefix, int maxScores, bool higherIsBetter, bool storeMultipleScoresPerUser, bool allowOnlyOneSubmissionPerUser)
        {
            LocalHighscoreListPrefixConfig conf = new LocalHighscoreListPrefixConfig();
            conf.prefix = prefix;
            conf.maxScores = maxScores;
            conf.higherIsBetter = higherIsBetter;
            conf.storeMultipleScoresPerUser = storeMultipleScoresPerUser;
            conf.allowOnlyOneSubmissionPerUser = allowOnlyOneSubmissionPerUser;
            configs.Add(prefix, conf);
        }
    }
}
