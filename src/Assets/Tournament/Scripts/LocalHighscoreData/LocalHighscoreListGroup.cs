/*
 * Groups the per-seed score lists of one leaderboard family and stores the ranking rules that
 * every list in the family shares. Lists are created on first submission for a seed, and the whole
 * group, lists included, is saved through PlayerPrefsSerializer under "LHGroup" + family. Lookups
 * for a seed with no list return null or -1 instead of creating a list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tournament.Scripts.LocalHighscoreData
{
    [Serializable]
    public class LocalHighscoreListGroup
    {
        public string family;
        /// <summary>
        /// A value of 0 lets a list grow without limit, as checked in
        /// LocalHighscoreList.submitScore.
        /// </summary>
        public int maxScores;
        public bool higherIsBetter;
        public bool storeMultipleScoresPerUser;
        public bool allowOnlyOneSubmissionPerUser;
        public Dictionary<string, LocalHighscoreList> highscoreLists;

        public LocalHighscoreListGroup(string family, int maxScores, bool higherIsBetter, bool storeMultipleScoresPerUser, bool allowOnlyOneSubmissionPerUser)
        {
            this.family = family;
            this.maxScores = maxScores;
            this.higherIsBetter = higherIsBetter;
            this.storeMultipleScoresPerUser = storeMultipleScoresPerUser;
            this.allowOnlyOneSubmissionPerUser = allowOnlyOneSubmissionPerUser;
            highscoreLists = new Dictionary<string, LocalHighscoreList>();
        }

        public bool submitScore(int score, string name, string seed, string platform)
        {
            // Creates the list for a new seed on its first submission, so a list always exists
            // before the call below.
            if (!highscoreLists.ContainsKey(seed))
            {
                highscoreLists.Add(seed, new LocalHighscoreList(seed, this));
            }

            bool success = highscoreLists[seed].submitScore(score, name, platform);
            // The group is saved after every submission, including rejected ones.
            saveGroup();
            return success;
        }

        public void scoreSuccessfullySubmittedToCloud(int score, string name, string seed)
        {
            // Only a seed that already has a list is updated and saved; an unknown seed is just
            // logged.
            if (highscoreLists.ContainsKey(seed))
            {
                highscoreLists[seed].scoreSuccessfullySubmittedToCloud(score, name);
                saveGroup();
            }
            else
            {
                Debug.Log("score reported successful for seed that doesnt exist. this should not happen");
            }
        }

        public LocalHighscoreList getScores(string seed)
        {
            return highscoreLists.ContainsKey(seed) ? highscoreLists[seed] : null;
        }

        public int getBestScoreForName(string name, string seed)
        {
            return highscoreLists.ContainsKey(seed) ? highscoreLists[seed].getBestScoreForName(name) : -1;
        }

        public LocalHighscore getBestScoreNotForName(string name, string seed)
        {
            return highscoreLists.ContainsKey(seed) ? highscoreLists[seed].getBestScoreNotForName(name) : null;
        }

        public void saveGroup()
        {
            // This key must match the one loadGroups in LocalHighscoreListManager reads, which is
            // "LHGroup" plus the config key.
            PlayerPrefsSerializer.Save("LHGroup" + family, this);
            Debug.Log("saved group: " + family);
        }
    }
}
