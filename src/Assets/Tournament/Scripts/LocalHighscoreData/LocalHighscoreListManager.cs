/*
 * Central entry point for local highscores, keyed by family, that also keeps them in step with a
 * cloud leaderboard service. Awake builds the family configs from defaultConfigs, then loads each
 * family's group from player prefs or creates it, links the cloud manager back to this object, and
 * restores the friend display-name list and the service identity. submitScore records a score
 * locally and, for the signed-in local player in an online family, also pushes it to the cloud.
 * Confirmed uploads come back through scoreSuccessfullySubmitted, and checkForScoresToReSubmit
 * sends any of the local player's scores that are still unposted. GetLeaderboardCoroutine pulls
 * cloud records into the local lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using PridaLia;
using Tournament.Scripts.LocalHighscoreData.iOS;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Tournament.Scripts.LocalHighscoreData
{
    public class LocalHighscoreListManager : Singleton<LocalHighscoreListManager>, IScoreValidatorClass
    {
        public static bool verbose = true;
        /// <summary>
        /// Keyed by config prefix, with one group per entry registered in groupConfigs.
        /// </summary>
        public Dictionary<string, LocalHighscoreListGroup> groups;
        private LocalHighscoreListPrefixConfigs groupConfigs;

        [HideInInspector]
        public static string CURRENT_LOCAL_USER = "!";

        public static FriendRealNameList Friends_List;
        [HideInInspector]
        public static int NUM_FRIENDS_TO_LOAD = 100;

        /// <summary>
        /// Platform string sent when fetching leaderboards for syncing.
        /// </summary>
        public static string SCORE_PLATFORM_FOR_SYNC = "android";

        public List<LocalHighscoreListPrefixConfig> defaultConfigs;
        public LeaderboardsManager cloudLeaderboardsManager;

        public static string serviceAlias;
        public static string serviceDisplayName;
        public static string platformCode;

        /// <summary>
        /// Configs must be built before loadGroups, which iterates them, and the back-reference is
        /// set so the cloud manager can report to this object.
        /// </summary>
        protected override void Awake()
        {

            base.Awake();
            groups = new Dictionary<string, LocalHighscoreListGroup>();
            // default config
            loadGroupConfigs();
            // load the groups
            loadGroups();

            cloudLeaderboardsManager.localHighscoreManager = this;

            loadFriendsNameList();
            LoadServiceInfo();
        }

        /// <summary>
        /// Reads the identity saved by SetServiceInfo; each value defaults to an empty string until
        /// it is set.
        /// </summary>
        public void LoadServiceInfo()
        {
            serviceAlias = ObscuredPrefs.GetString("serviceAlias", string.Empty);
            serviceDisplayName = ObscuredPrefs.GetString("serviceDisplayName", string.Empty);
            platformCode = ObscuredPrefs.GetString("platformCode", string.Empty);
        }

        /// <summary>
        /// Updates the static fields and writes them to ObscuredPrefs immediately, so
        /// LoadServiceInfo restores them on the next start.
        /// </summary>
        public static void SetServiceInfo(string alias, string display, string platform)
        {
            serviceAlias = alias;
            serviceDisplayName = display;
            platformCode = platform;
            ObscuredPrefs.SetString("serviceAlias", serviceAlias);
            ObscuredPrefs.SetString("serviceDisplayName", serviceDisplayName);
            ObscuredPrefs.SetString("platformCode", platformCode);
            ObscuredPrefs.Save();
        }

        /// <summary>
        /// The validation object's leaderboard_id is used as the seed, and the confirmation always
        /// applies to the local player's entry.
        /// </summary>
        public void scoreSuccessfullySubmitted(ScoreValidationObject score)
        {
            if (groups.ContainsKey(score.leaderboard_family))
            {
                groups[score.leaderboard_family].scoreSuccessfullySubmittedToCloud(score.score, CURRENT_LOCAL_USER, score.leaderboard_id);
            }
            else
            {
                Debug.Log("score reported successful for family that doesnt exist. this should not happen");
            }
        }

        public void checkForScoresToReSubmit()
        {
            // Nothing is sent while the cloud manager reports no login, so unposted scores wait
            // for a later call.
            if (!cloudLeaderboardsManager.loggedIn())
            {
                return;
            }

            //add in sychronize local leaderboards
            foreach (KeyValuePair<string, LocalHighscoreListGroup> entry in groups)
            {
                // Families whose config is not online are never uploaded.
                if (!groupConfigs.configs[entry.Value.family].online)
                {
                    continue;
                }
                foreach (KeyValuePair<string, LocalHighscoreList> entry2 in entry.Value.highscoreLists)
                {
                    foreach (LocalHighscore score in entry2.Value.scores)
                    {
                        if (score.posted)
                        {
                            continue;
                        }

                        // Only the local player's own unposted entries are uploaded; entries for
                        // friends are created already posted.
                        if (score.name != CURRENT_LOCAL_USER)
                        {
                            continue;
                        }

                        Debug.Log("resubmitted score: " + entry2.Value.seed + " " + entry.Value.family + " " + serviceAlias + " N/A " + platformCode + " " + score.score);
                        cloudLeaderboardsManager.SubmitScore(entry2.Value.seed, entry.Value.family, serviceAlias, "N/A", platformCode, score.score);
                    }
                }
            }
        }

        public void submitTestScore()
        {
            Debug.Log("added test score");
            submitScore(Random.Range(0, 100), "name", "Normal", "0");
        }

        /// <summary>
        /// Unknown families are ignored. An empty platform falls back to the stored platformCode.
        /// The cloud upload happens only when the local store accepted the score, and only when
        /// Game Center is logged in, the name is the local player, the cloud manager is logged in,
        /// and the family is online.
        /// </summary>
        public void submitScore(int score, string name, string family, string seed, string platform = "")
        {
            if (!groups.ContainsKey(family))
            {
                return;
            }

            if (platform == string.Empty)
            {
                platform = LocalHighscoreListManager.platformCode;
            }

            if (groups[family].submitScore(score, name, seed, platform))
            {
                if (verbose)
                {
                    Debug.Log("submitted score: " + score + " from: " + name + " to " + family + " : " + seed);
                }

                if (GamecenterHandler.Instance.loggedIntoGameCenter && name == CURRENT_LOCAL_USER && cloudLeaderboardsManager.loggedIn() && groupConfigs.configs[family].online)
                {
                    cloudLeaderboardsManager.SubmitScore(
                        seed,
                        family,
                        serviceAlias,
                        "N/A",
                        platform,
                        score
                    );
                }
            }
            else
            {
                if (verbose)
                {
                    Debug.Log("invalid submission score: " + score + " from: " + name + " to " + family + " : " + seed);
                }
            }
        }

        // leaderboardId is "TOURNAMENT_<seed>_<family>"; the records are kept in the local list.
        public IEnumerator GetLeaderboardCoroutine(string leaderboardId, GetLeaderboardCallback cb)
        {
            // Splitting into at most three parts keeps any underscores after the second separator
            // inside the family, so "TOURNAMENT_123_Normal" gives seed "123" and family "Normal".
            string[] parts = leaderboardId.Split(new char[] { '_' }, 3);
            LeaderboardResults results = null;
            cloudLeaderboardsManager.GetLeaderboard(parts[1], parts[2], 1, 100, SCORE_PLATFORM_FOR_SYNC, null, r => results = r);
            // The callback sets results, and the coroutine waits for that or for 30 seconds of
            // game time, whichever comes first.
            float timeout = Time.time + 30f;
            yield return new WaitUntil(() => results != null || Time.time > timeout);
            if (results != null && results.Success)
            {
                foreach (LeaderboardRecord record in results.Records)
                {
                    // The record matching the stored serviceAlias is filed under the local-player
                    // marker, and other records use the friend display name.
                    string name = record.UserId == serviceAlias ? CURRENT_LOCAL_USER : Friends_List.getDisplayName(record.UserId);
                    submitScore(record.Score, name, parts[2], parts[1], record.Provider);
                }
            }
            // On timeout the callback still runs, with a failed result in place of a null.
            cb(results ?? new LeaderboardResults(false, "No answer from the leaderboards", null));
        }

        public LocalHighscoreList getScores(string prefix, string seed)
        {
            return groups.ContainsKey(prefix) ? groups[prefix].getScores(seed) : null;
        }

        public int getBestScoreForName(string name, string prefix, string seed)
        {
            return groups.ContainsKey(prefix) ? groups[prefix].getBestScoreForName(name, seed) : -1;
        }

        public LocalHighscore getBestScoreNotForName(string name, string prefix, string seed)
        {
            return groups.ContainsKey(prefix) ? groups[prefix].getBestScoreNotForName(name, seed) : null;
        }

        /// <summary>
        /// Adds a config only; it does not build a group, since groups are created only when
        /// loadGroups runs in Awake.
        /// </summary>
        public void addGroupConfig(string prefix, int maxScores, bool higherIsBetter, bool storeMultipleScoresPerUser, bool allowOnlyOneSubmissionPerUser)
        {
            groupConfigs.addGroupConfig(
                prefix,
                maxScores,
                higherIsBetter,
                storeMultipleScoresPerUser,
                allowOnlyOneSubmissionPerUser
            );
        }

        // grouping methods
        private void loadGroupConfigs()
        {
            // create the group configs
            groupConfigs = new LocalHighscoreListPrefixConfigs();

            // add the default ones
            if (verbose)
                Debug.Log("added default configs!");
            foreach (LocalHighscoreListPrefixConfig config in defaultConfigs)
            {
                addGroupConfig(
                    config.prefix,
                    config.maxScores,
                    config.higherIsBetter,
                    config.storeMultipleScoresPerUser,
                    config.allowOnlyOneSubmissionPerUser
                );
            }
        }

        /// <summary>
        /// A group already saved in player prefs keeps its stored settings, and the config values
        /// are used only to build a group that has never been saved; a new group is saved at once.
        /// </summary>
        private void loadGroups()
        {
            // for each latest config, that wasnt already loaded, build its category

            foreach (KeyValuePair<string, LocalHighscoreListPrefixConfig> configGroup in groupConfigs.configs)
            {
                if (verbose)
                {
                    Debug.Log("loaded " + configGroup.Key);
                }
                LocalHighscoreListGroup group = PlayerPrefsSerializer.Load<LocalHighscoreListGroup>("LHGroup" + configGroup.Key);
                // attempt to load it
                if (group == null)
                {
                    if (verbose)
                    {
                        Debug.Log("created group " + configGroup.Key);
                    }
                    group = new LocalHighscoreListGroup(
                        configGroup.Value.prefix,
                        configGroup.Value.maxScores,
                        configGroup.Value.higherIsBetter,
                        configGroup.Value.storeMultipleScoresPerUser,
                        configGroup.Value.allowOnlyOneSubmissionPerUser
                    );
                    group.saveGroup();
                }

                // Dictionary.Add throws if the key is already present, so this method expects an
                // empty groups dictionary, as Awake provides.
                groups.Add(configGroup.Key, group);

                if (verbose)
                {
                    Debug.Log("printing group " + configGroup.Key);
                    foreach (KeyValuePair<string, LocalHighscoreList> hslist in groups[configGroup.Key].highscoreLists)
                    {
                        Debug.Log("seed: " + hslist.Key);
                        getScores(configGroup.Key, hslist.Key);
                    }
                }
            }
        }

        private static void loadFriendsNameList()
        {
            // Falls back to an empty list when nothing has been saved yet.
            Friends_List = PlayerPrefsSerializer.Load<FriendRealNameList>("LHFriendList") ?? new FriendRealNameList();
        }

        private static void saveFriendsNameList()
        {
            PlayerPrefsSerializer.Save("LHFriendList", Friends_List);
        }

        /// <summary>
        /// Each new name mapping is saved immediately.
        /// </summary>
        public static void AddNameToFriendsList(string userName, string displayName)
        {
            Friends_List.addDisplayName(userName, displayName);
            saveFriendsNameList();
        }
    }
}
