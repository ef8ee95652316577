/*
 * Holds the sorted local scoreboard for one seed within a group, and applies that group's rules
 * when a score is added. submitScore checks the one-submission and one-entry-per-user rules, drops
 * a user's worse entry, appends the new one, re-sorts, and trims to maxScores. Cloud results come
 * in through loadFriendScores and LoadFriendsScoresFromResults, which feed each record back
 * through submitScore and then save the owning group. scoreSuccessfullySubmittedToCloud marks
 * matching entries as posted, and the string builders render pages of the sorted list for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PridaLia;
using UnityEngine;
using Tournament.Scripts.LocalHighscoreData.iOS;

namespace Tournament.Scripts.LocalHighscoreData
{
    [Serializable]
    public class LocalHighscoreList
    {
        /// <summary>
        /// Back-reference to the owning group, whose flags govern submitScore and whose saveGroup
        /// persists this list.
        /// </summary>
        public LocalHighscoreListGroup myGroup;
        public string seed;
        public List<LocalHighscore> scores;
        /// <summary>
        /// Set while a friend-score request is in flight and cleared in the callback whether or not
        /// it succeeds.
        /// </summary>
        public bool currentlyLoadingFromCloud;

        public LocalHighscoreList(string s, LocalHighscoreListGroup group)
        {
            seed = s;
            myGroup = group;
            scores = new List<LocalHighscore>();
            currentlyLoadingFromCloud = false;
        }

        /// <summary>
        /// The loop does not stop at the first match, so when a user keeps several entries, every
        /// entry with the same name and score is marked posted.
        /// </summary>
        public void scoreSuccessfullySubmittedToCloud(int score, string name)
        {
            foreach (LocalHighscore highscore in scores)
            {
                if (highscore.name == name && highscore.score == score)
                {
                    if (LocalHighscoreListManager.verbose)
                    {
                        if (highscore.posted)
                        {
                            Debug.Log("Somehow this score is being double approved");
                        }
                        else
                        {
                            Debug.Log(name + ", " + score + " - APPROVED");
                        }
                    }

                    highscore.posted = true;
                }
            }
        }

        /// <summary>
        /// The cloud leaderboard is addressed by this list's seed and the group's family, and
        /// results arrive asynchronously in LoadFriendsScoresFromResults.
        /// </summary>
        public void loadFriendScores(LeaderboardsManager cloud, string[] friends)
        {
            currentlyLoadingFromCloud = true;
            cloud.GetLeaderboard(
                seed,
                myGroup.family,
                1,
                LocalHighscoreListManager.NUM_FRIENDS_TO_LOAD,
                LocalHighscoreListManager.SCORE_PLATFORM_FOR_SYNC,
                friends,
                LoadFriendsScoresFromResults
            );
        }

        public void LoadFriendsScoresFromResults(LeaderboardResults results)
        {
            if (LocalHighscoreListManager.verbose)
            {
                Debug.Log("GetLeaderboard callback called!");
            }

            bool success = results.Success;
            string message = results.Message;
            ArrayList rArray = results.Records;

            if (LocalHighscoreListManager.verbose)
                Debug.Log((success ? "Success received" : "Failed!") + " with message: " + message);

            // Cleared before the success check, so a failed request also ends the loading state.
            currentlyLoadingFromCloud = false;
            if (success)
            {
                int counter = 0;
                foreach (var t in rArray)
                {
                    counter++;
                    LeaderboardRecord record = (LeaderboardRecord) t;
                    // Each record goes through the normal submission rules under the friend's
                    // display name, so duplicates or worse scores are rejected as they would be
                    // locally.
                    submitScore(record.Score, LocalHighscoreListManager.Friends_List.getDisplayName(record.UserId), record.Provider);
                    if (LocalHighscoreListManager.verbose)
                    {
                        Debug.Log("Added Record " + counter + ": " + record.UserName + " - " + record.Score);
                    }
                }
                // Saved only on success, once after all records are added rather than once per
                // record.
                myGroup.saveGroup();
            }
        }

        /// <summary>
        /// Shortcut that records a score for the local player, whose name is the CURRENT_LOCAL_USER
        /// marker.
        /// </summary>
        public bool submitScore(int score, string platform)
        {
            return submitScore(score, LocalHighscoreListManager.CURRENT_LOCAL_USER, platform);
        }

        public bool submitScore(int score, string name, string platform)
        {
            bool success = true;

            // With this rule, any existing entry for the name rejects the new score, whatever its
            // value.
            if (myGroup.allowOnlyOneSubmissionPerUser)
            {
                if (getBestScoreForName(name) != -1)
                {
                    if (LocalHighscoreListManager.verbose)
                    {
                        Debug.Log(name + " already submitted a score to seed " + seed);
                    }

                    success = false;
                }
            }

            if (LocalHighscoreListManager.verbose)
            {
                Debug.Log("multiple: " + myGroup.storeMultipleScoresPerUser + " - allowOnlyOneSubmissionPerUser: " + myGroup.allowOnlyOneSubmissionPerUser);
            }

            // When a user may hold only one entry, the first entry with the same name decides the
            // result: a better new score removes the old one, and a worse or equal score is
            // rejected. For example, with higherIsBetter, an old 50 and a new 70 removes the 50
            // and keeps the 70, while a new 40 is refused.
            if (success && !myGroup.storeMultipleScoresPerUser)
            {
                if (LocalHighscoreListManager.verbose)
                {
                    Debug.Log("checking " + scores.Count);
                }

                foreach (var t in scores)
                {
                    if (LocalHighscoreListManager.verbose)
                    {
                        Debug.Log(t.name + " / " + name);
                    }

                    if (t.name == name)
                    {
                        if (LocalHighscoreListManager.verbose)
                        {
                            Debug.Log("found!");
                        }

                        if (t.score > score)
                        {
                            if (myGroup.higherIsBetter)
                            {
                                if (LocalHighscoreListManager.verbose)
                                {
                                    Debug.Log(name + "'s score not as good as previous score in " + seed);
                                }

                                success = false;
                            }
                            else
                            {
                                scores.Remove(t);
                            }
                        }
                        else if (t.score < score)
                        {
                            if (myGroup.higherIsBetter)
                            {
                                scores.Remove(t);
                            }
                            else
                            {
                                if (LocalHighscoreListManager.verbose)
                                {
                                    Debug.Log(name + "'s score not as good as previous score in " + seed);
                                }

                                success = false;
                            }
                        }
                        else if (t.score == score)
                        {
                            if (LocalHighscoreListManager.verbose)
                            {
                                Debug.Log(name + "'s score equal to previous score in " + seed);
                            }

                            success = false;
                        }

                        // Leaving the loop right after a possible Remove keeps the enumerator from
                        // running over the changed list.
                        break;
                    }
                }
            }

            if (success)
            {
                // Only the local player's scores start unposted, because they still need a cloud
                // upload; scores from other users are marked posted on creation.
                if (name == LocalHighscoreListManager.CURRENT_LOCAL_USER)
                {
                    scores.Add(new LocalHighscore(score, name, platform, false));
                }
                else
                {
                    scores.Add(new LocalHighscore(score, name, platform, true));
                }

                // The list is kept ordered best first, which getBestScoreForName, getRankForName
                // and the trim below rely on.
                if (myGroup.higherIsBetter)
                {
                    scores = scores.OrderByDescending(o => o.score).ToList();
                }
                else
                {
                    scores = scores.OrderBy(o => o.score).ToList();
                }

                // A maxScores of 0 means no limit. Since one entry is added per call, dropping the
                // last and worst entry restores the cap, so with maxScores 10 an eleventh score
                // removes whichever entry now ranks eleventh.
                if (scores.Count > myGroup.maxScores && myGroup.maxScores != 0)
                {
                    scores.RemoveAt(scores.Count - 1);
                }
            }

            return success;
        }

        /// <summary>
        /// The list is sorted best first, so the first entry with the name is that user's best
        /// score; -1 means the user has no entry.
        /// </summary>
        public int getBestScoreForName(string name)
        {
            foreach (var t in scores)
            {
                if (t.name == name)
                {
                    return t.score;
                }
            }

            return -1;
        }

        /// <summary>
        /// The rank is 1-based, so the top entry is rank 1; -1 means the name is not in the list.
        /// </summary>
        public int getRankForName(string name)
        {
            int i = 0;
            foreach (var t in scores)
            {
                i++;
                if (t.name == name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the highest-ranked entry that belongs to someone other than the given name, or
        /// null if there is none.
        /// </summary>
        public LocalHighscore getBestScoreNotForName(string name)
        {
            foreach (LocalHighscore s in scores)
            {
                if (s.name != name)
                {
                    return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Pages are zero-based: with page 1 and page_size 10, entries at indices 10 to 19 are
        /// rendered, one per line. The local player appears as "You", wrapped in a "&lt;#color&gt;"
        /// tag when playerColor is given. Other names go through the friends list to get display
        /// names.
        /// </summary>
        public string toStringNamesAndScores(string spacer = ", ", string playerColor = "", int page = 0, int page_size = 9999999)
        {
            string asString = string.Empty;
            int i = 0;
            foreach (var a in scores)
            {
                if (i >= page * page_size && i < page * page_size + page_size)
                {
                    if (asString != string.Empty)
                        asString += "\n";
                    if (a.name == LocalHighscoreListManager.CURRENT_LOCAL_USER)
                    {
                        if (playerColor != string.Empty)
                        {
                            asString += ("<#" + playerColor + ">" + "You" + spacer + a.score) + "</color>";
                        }
                        else
                        {
                            asString += ("You" + spacer + a.score);
                        }
                    }
                    else
                    {
                        asString += (LocalHighscoreListManager.Friends_List.getDisplayName(a.name) + spacer + a.score);
                    }
                }
                i++;
            }
            return asString;
        }

        /// <summary>
        /// Uses the same paging and local-player highlighting as toStringNamesAndScores, but writes
        /// only the names.
        /// </summary>
        public string toStringNamesOnly(string playerColor = "", int page = 0, int page_size = 9999999)
        {
            string asString = string.Empty;
            int i = 0;
            foreach (var a in scores)
            {
                if (i >= page * page_size && i < page * page_size + page_size)
                {
                    if (asString != string.Empty)
                        asString += "\n";
                    if (a.name == LocalHighscoreListManager.CURRENT_LOCAL_USER)
                    {
                        if (playerColor != string.Empty)
                        {
                            asString += ("<#" + playerColor + ">" + "You") + "</color>";
                        }
                        else
                        {
                            asString += ("You");
                        }
                    }
                    else
                    {
                        asString += (LocalHighscoreListManager.Friends_List.getDisplayName(a.name));
                    }
                }
                i++;
            }
            return asString;
        }
        /// <summary>
        /// Uses the same paging as the other renderers, writes only the scores, and colors the
        /// local player's score when playerColor is given.
        /// </summary>
        public string toStringScoresOnly(string playerColor = "", int page = 0, int page_size = 9999999)
        {
            string asString = string.Empty;
            int i = 0;
            foreach (var a in scores)
            {
                if (i >= page * page_size && i < page * page_size + page_size)
                {
                    if (asString != string.Empty)
                        asString += "\n";
                    if (a.name == LocalHighscoreListManager.CURRENT_LOCAL_USER)
                    {
                        if (playerColor != string.Empty)
                        {
                            asString += ("<#" + playerColor + ">" + a.score.ToString()) + "</color>";
                        }
                        else
                        {
                            asString += (a.score);
                        }
                    }
                    else
                    {
                        asString += (a.score);
                    }
                }
                i++;
            }
            return asString;
        }
    }
}
