/*
 * Fetches leaderboard pages from the cloud leaderboards manager or the local score lists and hands
 * them to UI listeners through three optional callbacks. Most request methods don't call the score
 * callback directly. They record the requested board in lastRequestedBoard, push a ReturnData
 * entry keyed by family + seed + page into scoreReturnData, and move waitTime half a second ahead.
 * Update later picks the entry whose id matches that board, turns it into a ScoreTable and clears
 * the queue. getLeaderboardInfo answers its own callback instead. Sign-in status arrives from
 * TournamentsManager's auth event, which sets loggedIntoGameCenter and triggers the re-submission
 * check for stored scores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PridaLia;
using UnityEngine;
using Library.Scripts.Managers;
using Debug = UnityEngine.Debug;
using GooglePlayGames;

namespace Tournament.Scripts.LocalHighscoreData.iOS
{
    public class GamecenterHandler : Singleton<GamecenterHandler>
    {
        public delegate void HighscoresSetCallback(ScoreTable score);

        public delegate void IdlerVisibleCallback(bool visible);

        public delegate void MorePagesAvailableCallback(bool morePages);
			
        /// <summary>
        /// Queued result of one request: names and scores as newline-separated strings, plus an id
        /// that Update matches against lastRequestedBoard.
        /// </summary>
        public struct ReturnData
        {
            public string names;
            public string scores;
            public string combined;
            public string id;
        }

        public bool simConnectedInEditor = false;
        [Space(20)]
        public LocalHighscoreListManager localScores;
        
        private bool m_loggedIntoGameCenter;
        /// <summary>
        /// Board whose result Update will deliver. A later request replaces it, so an earlier
        /// request's entry no longer matches and is dropped when the queue is cleared.
        /// </summary>
        public ScoreBoardIdentity lastRequestedBoard = null; //Family, Seed, Page
        /// <summary>
        /// Filled by the request methods and their callbacks, emptied by Update, and created in
        /// Awake.
        /// </summary>
        public List<ReturnData> scoreReturnData;
        /// <summary>
        /// Earliest Time.time at which Update may deliver queued results. Each request sets it to
        /// the current time plus 0.5 seconds, so even a result that is ready at once is held back
        /// that long.
        /// </summary>
        public float waitTime;
        private IdlerVisibleCallback m_idlerVisibleCallback;
        private HighscoresSetCallback m_highscoresSetCallback;
        private MorePagesAvailableCallback m_morePagesAvailableCallback;
        private bool m_morePages;

        /// <summary>
        ///     Returns true if you're logged into gamecenter
        /// </summary>
        public bool loggedIntoGameCenter
        {
            get { return m_loggedIntoGameCenter; }
            private set { m_loggedIntoGameCenter = value; }
        }

        /// <summary>
        ///     Set a callback for when the leader-board is set to show or not show the idler.
        /// </summary>
        public IdlerVisibleCallback idlerVisibleCallback
        {
            get { return m_idlerVisibleCallback; }
            set { m_idlerVisibleCallback = value; }
        }

        /// <summary>
        ///     Set a callback for when the leader-board has successfully pulled a page of highscores.
        /// </summary>
        public HighscoresSetCallback highscoresSetCallback
        {
            get { return m_highscoresSetCallback; }
            set { m_highscoresSetCallback = value; }
        }

        /// <summary>
        ///     Set a callback for when you've grabbed the latest page successfully and there are more pages to get.
        /// </summary>
        public MorePagesAvailableCallback morePagesAvailableCallback
        {
            get { return m_morePagesAvailableCallback; }
            set { m_morePagesAvailableCallback = value; }
        }

        /// <summary>
        /// The setter fires morePagesAvailableCallback only when the value actually changes. Each
        /// request resets it to false and sets it true only when a further page exists, so
        /// listeners hear false only when the previous page had more.
        /// </summary>
        public bool morePages
        {
            get { return m_morePages; }
            set
            {
                if (m_morePages != value)
                {
                    m_morePages = value;
                    SetMorePagesAvailable(value);
                }
            }
        }
        
        /// <summary>
        /// The three Set helpers share one shape: they do nothing when no listener is set, and they
        /// log any exception a listener throws so it doesn't escape into the cloud callback or
        /// Update that called them.
        /// </summary>
        private void SetIdlerVisible(bool visible)
        {
            try
            {
                if (idlerVisibleCallback != null)
                {
                    idlerVisibleCallback(visible);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void SetHighscores(ScoreTable scoreTable)
        {
            try
            {
                if (highscoresSetCallback != null)
                {
                    highscoresSetCallback(scoreTable);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void SetMorePagesAvailable(bool morePages)
        {
            try
            {
                if (morePagesAvailableCallback != null)
                {
                    morePagesAvailableCallback(morePages);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        /// <summary>
        /// Sets up visibility for gamecenter buttons
        /// </summary>
        public void setupGCShowingButtons()
        {
            if (loggedIntoGameCenter)
            {
            }
        }

        /// <summary>
        /// Pulls the board from position 1 into the local score store, then shows the first page of
        /// the local list. With friends it asks for NUM_FRIENDS_TO_LOAD records limited to the
        /// friends list; otherwise it asks for pageSize records with no list.
        /// </summary>
        public void getAndSyncLeaderboard(string family, string seed, string playerColor="", int pageSize=10, bool useFriends = true)
        {

            // The idler is shown here, and the callback hides it again on both success and
            // failure.
            SetIdlerVisible(true);
            waitTime = Time.time + 0.5f;
            lastRequestedBoard = new ScoreBoardIdentity(family, seed, 0);
            morePages = false;

            GetLeaderboardCallback getLeaderboardCallback = delegate(LeaderboardResults results) {
                var Success = results.Success;
                var Message = results.Message;
                var Records = results.Records;

                if (Success)
                {

                    int i = 0;
                    // Each fetched record is cached locally. The local player's row, recognised by
                    // the service alias, is stored under CURRENT_LOCAL_USER, and every other row
                    // under its friend display name.
                    foreach (LeaderboardRecord record in Records)
                    {
                        i++;
                        if (record.UserId == LocalHighscoreListManager.serviceAlias)
                        {
                            localScores.submitScore(record.Score,
                                LocalHighscoreListManager.CURRENT_LOCAL_USER,
                                    family, seed, record.Provider);
                        }
                        else
                        {
                            localScores.submitScore(record.Score,
                                LocalHighscoreListManager.Friends_List.getDisplayName(record.UserId), 
                                    family, seed, record.Provider);
                        }
                        if (LocalHighscoreListManager.verbose)
                        {
                            Debug.Log("Added Record " + i + ": " + record.UserName + " - " + record.Score); 
                        }
                    }

                    // The text shown is read back from the local list after the submits, not built
                    // from the raw records.
                    LocalHighscoreList scores = localScores.getScores(family, seed);

                    ReturnData returnData = new ReturnData();
                    // The page is fixed at 0, matching the ScoreBoardIdentity created with page 0
                    // above.
                    returnData.id = family + seed + "0";
                    if (scores != null)
                    {
                        scores.myGroup.saveGroup();
                        returnData.scores = scores.toStringScoresOnly(playerColor,0,pageSize);
                        returnData.names = scores.toStringNamesOnly(playerColor,0,pageSize);
                        // More pages exist when the local list holds more than one page; for
                        // example, 12 scores with pageSize 10 sets morePages.
                        if (scores.scores.Count > pageSize)
                        {
                            morePages = true;
                        }
                    }
                    else
                    {
                        returnData.names = "no scores";
                    }
                    scoreReturnData.Add(returnData);
                    SetIdlerVisible(false);
                }
                else
                {
                    // A failed fetch queues "no internet" with a null scores string, which
                    // ScoreTable.SetScores turns into one row of that text with an empty score.
                    ReturnData returnData = new ReturnData();
                    returnData.id = family + seed + "0";
                    returnData.names = "no internet";
                    scoreReturnData.Add(returnData);
                    SetIdlerVisible(false);
                }
            };

            if (useFriends)
            {
                localScores.cloudLeaderboardsManager.GetLeaderboard(seed, family, 1,
                    LocalHighscoreListManager.NUM_FRIENDS_TO_LOAD, LocalHighscoreListManager.SCORE_PLATFORM_FOR_SYNC,
                    LocalHighscoreListManager.Friends_List.getFriendsList(), getLeaderboardCallback);
            }
            else
            {
                localScores.cloudLeaderboardsManager.GetLeaderboard(seed, family, 1,
                    pageSize, LocalHighscoreListManager.SCORE_PLATFORM_FOR_SYNC, null, getLeaderboardCallback);
            }
        }

        /// <summary>
        /// Unlike the other request methods, this answers the given callback directly and leaves
        /// the queue, lastRequestedBoard and morePages untouched. Online is used when downloadType
        /// has the Online flag and a sign-in has been reported. Otherwise the Local flag reads the
        /// local store, and with neither flag it reports failure with an empty record list.
        /// </summary>
        public void getLeaderboardInfo(GetLeaderboardCallback callback, string family, string seed, bool cache, DownloadType downloadType, int page=0, int pageSize=10, bool useFriends = true)
        {

            GetLeaderboardCallback gotScoresCallback = delegate (LeaderboardResults results) {
                var Success = results.Success;
                var Records = results.Records;

                // Records are cached only when the fetch succeeded and cache is true. The caller's
                // callback runs in every case with the results unchanged.
                if (Success && cache)
                {

                    int i = 0;
                    foreach (LeaderboardRecord record in Records)
                    {
                        i++;
                        string userId = (record.UserId == LocalHighscoreListManager.serviceAlias) ? LocalHighscoreListManager.CURRENT_LOCAL_USER : LocalHighscoreListManager.Friends_List.getDisplayName(record.UserId);
                        localScores.submitScore(record.Score,
                                    userId,
                                    family, seed, record.Provider);
                        if (LocalHighscoreListManager.verbose)
                        {
                            Debug.Log("Added Record " + i + ": " + record.UserName + " - " + record.Score);
                        }
                    }
                }
                callback(results);
            };

            if ((downloadType & DownloadType.Online)==DownloadType.Online && loggedIntoGameCenter)
            {
                string[] friendsList = null;
                if (useFriends)
                {
                    friendsList = LocalHighscoreListManager.Friends_List.getFriendsList();
                }
                // Asks for pageSize + 1 records starting at position page*pageSize + 1, so page 2
                // with pageSize 10 asks for 11 records from position 21.
                localScores.cloudLeaderboardsManager.GetLeaderboard(seed, family, (page * pageSize) + 1,
                    pageSize + 1, LocalHighscoreListManager.SCORE_PLATFORM_FOR_SYNC, friendsList, gotScoresCallback);
            }
            else if ((downloadType & DownloadType.Local)==DownloadType.Local)
            {
                LocalHighscoreList scores = localScores.getScores(family, seed);
                ArrayList tmpList = new ArrayList();

                if (scores != null)
                {
                    int i = 0;
                    foreach (LocalHighscore score in scores.scores)
                    {
                        // Keeps zero-based positions from page*pageSize up to, but not including,
                        // the next page's start; page 2 with pageSize 10 keeps indices 20 through
                        // 29.
                        if (page * pageSize <= i && i < (page * pageSize) + pageSize)
                        {
                            // Local entries carry the stored name as both user id and user name.
                            tmpList.Add(new LeaderboardRecord(score.name, score.name, score.score, score.platform));
                        }
                        i++;
                    }
                }

                // Success means at least one score fell inside the page, so a missing list or a
                // page past the end reports failure.
                callback(new LeaderboardResults(tmpList.Count > 0, "Grabbed local scores", tmpList));
            }
            else
            {
                callback(new LeaderboardResults(false, "No records found", null));
            }
        }

        /// <summary>
        /// Builds a page from the local store with no network call. The idler is hidden rather than
        /// shown, but delivery still waits for Update and waitTime.
        /// </summary>
        public void getLocalPage(string family, string seed, string playerColor = "", int page = 0, int pageSize = 10)
        {
            SetIdlerVisible(false);
            waitTime = Time.time + 0.5f;

            LocalHighscoreList scores = localScores.getScores(family, seed);
            lastRequestedBoard = new ScoreBoardIdentity(family, seed, page);
            morePages = false;

            ReturnData returnData = new ReturnData();
            returnData.id = family + seed + page;
            if (scores != null)
            {
                returnData.scores = scores.toStringScoresOnly(playerColor, page, pageSize);
                returnData.names = scores.toStringNamesOnly(playerColor, page, pageSize);

                // More pages exist when the list runs past this page's end; with page 1 and
                // pageSize 10, that needs more than 20 scores.
                if (scores.scores.Count > (page * pageSize) + pageSize)
                {
                    morePages = true;
                }
            }
            else
            {
                returnData.names = "no scores";
            }

            scoreReturnData.Add(returnData);
        }

        /// <summary>
        /// Fetches one cloud page and formats the names and scores itself instead of going through
        /// the local store.
        /// </summary>
        public void getAndDisplayLeaderboard(string family, string seed, string playerColor = "", int page = 0,
            int pageSize = 10)
        {
            SetIdlerVisible(true);
            waitTime = Time.time + 0.5f;
            // When the manager reports no sign-in, an error table goes out at once through
            // SetHighscores. This skips the queue and leaves lastRequestedBoard unchanged.
            if (!localScores.cloudLeaderboardsManager.loggedIn()) //Early exit if we're not online
            {
                SetHighscores(ScoreTable.SetError(new ScoreBoardIdentity(family, seed, page), "No Internet", string.Empty));
                SetIdlerVisible(false);
                return;
            }

            lastRequestedBoard = new ScoreBoardIdentity(family, seed, page);
            // Asks for one record more than a page; that extra record is never shown and only sets
            // morePages. Example: page 0 with pageSize 10 asks for 11 records from position 1.
            localScores.cloudLeaderboardsManager.GetLeaderboard(seed, family, (page * pageSize) + 1,
                pageSize + 1, LocalHighscoreListManager.SCORE_PLATFORM_FOR_SYNC, null,
                delegate(LeaderboardResults results)
                {
                    var success = results.Success;
                    var message = results.Message;
                    var records = results.Records;
                    Debug.Log((success ? "Success received" : "Failed!") + " with message: " + message);

                    ReturnData returnData = new ReturnData();
                    returnData.id = family + seed + page;
                    // Reset inside the callback, so the flag reflects this response rather than
                    // the moment of the request.
                    morePages = false;
                    if (success)
                    {

                        // temp gathers "name, score" lines for the log only, while tempNames and
                        // tempScores become the queued columns.
                        string temp = string.Empty;
                        string tempNames = string.Empty;
                        string tempScores = string.Empty;
                        int i = 0;

                        Debug.Log("List len: " + records.Count);

                        foreach (object o in records)
                        {
                            // i counts the rows added; once pageSize rows are in, every later
                            // record only sets morePages.
                            if (i <= pageSize - 1)
                            {
                                LeaderboardRecord record = (LeaderboardRecord) o;
                                if (record != null)
                                    i++;
                                // A newline goes before every row except the first, keeping names
                                // and scores aligned line by line for ScoreTable.SetScores.
                                if (temp != string.Empty)
                                {
                                    temp += "\n";
                                    tempNames += "\n";
                                    tempScores += "\n";
                                }
                                Debug.Log("" + record.UserId + " " + i + ", " + pageSize + "----");
                                // The local player's row reads "You". When playerColor is given,
                                // that row is wrapped in a "<#color>...</color>" tag in both the
                                // names and scores columns.
                                if (record.UserId == LocalHighscoreListManager.serviceAlias)
                                {
                                    if (playerColor != string.Empty)
                                    {
                                        temp += "<#" + playerColor + ">" + "You, " + record.Score + "</color>";
                                        tempNames += "<#" + playerColor + ">" + "You" + "</color>";
                                        tempScores += "<#" + playerColor + ">" + record.Score + "</color>";
                                    }
                                    else
                                    {
                                        temp = temp + "You, " + record.Score;
                                        tempNames += "You";
                                        tempScores += record.Score;
                                    }

                                }
                                else
                                {
                                    temp += LocalHighscoreListManager.Friends_List.getDisplayName(record.UserId) + ", " + record.Score;
                                    tempNames += LocalHighscoreListManager.Friends_List.getDisplayName(record.UserId);
                                    tempScores += record.Score;
                                }
                            }
                            else
                                morePages = true;
                        }

                        Debug.Log("Printing " + family + " " + seed + " scores:\n" + temp);
                        returnData.names = tempNames;
                        returnData.scores = tempScores;
                        // A successful but empty page is queued as "no scores", so the listener
                        // still gets one row.
                        if (returnData.names == string.Empty)
                            returnData.names = "no scores";
                    }
                    else
                    {
                        returnData.names = "no internet";
                    }
                    scoreReturnData.Add(returnData);
                    SetIdlerVisible(false);
                });
        }

        /// <summary>
        /// Resets sign-in state, creates the result queue and zeroes waitTime after the base
        /// singleton setup.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            loggedIntoGameCenter = false;
            scoreReturnData = new List<ReturnData>();
            waitTime = 0;
        }

        private void Start()
        {
            // Subscribes to the auth result event on TournamentsManager, which is the only place
            // in this class that sign-in status comes from.
            TournamentsManager.Instance.gameCenterAuthFinished += OnAuthFinished;
        }

        private void Update()
        {
            // Delivers queued results from the frame loop once at least one entry is waiting and
            // waitTime has passed.
            if (scoreReturnData != null && scoreReturnData.Count > 0 && Time.time > waitTime)
            {
                Debug.Log(lastRequestedBoard + "_____" + scoreReturnData.Count);
                // Only the entry matching the latest request is sent, at most once because of the
                // break. The whole queue is then emptied and lastRequestedBoard reset, so entries
                // arriving while no board is requested are cleared on the next pass.
                foreach (ReturnData data in scoreReturnData)
                {
                    if (lastRequestedBoard != null && data.id == lastRequestedBoard.id)
                    {
                        Debug.Log(data.id + " / / / / " + lastRequestedBoard);
                        SetHighscores(ScoreTable.SetScores(lastRequestedBoard, data.names, data.scores));
                        break;
                    }
                }
                scoreReturnData.Clear();
                lastRequestedBoard = null;

                Debug.Log("Set - " + lastRequestedBoard);
            }
        }

        /// <summary>
        /// On success it marks the player signed in, logs the PlayGamesPlatform user id and display
        /// name, and runs setupGCShowingButtons; on failure it marks the player signed out.
        /// </summary>
        private void OnAuthFinished(bool success)
        {
            Debug.Log("Logged in to GC: " + success);
            if (success == true)
            {
                setLoggedIntoGamecenter(true);
                Debug.Log("Player auth ID: " + PlayGamesPlatform.Instance.GetUserId() + "\nAlias: " +
                          PlayGamesPlatform.Instance.GetUserDisplayName());
                setupGCShowingButtons();
            }
            else
            {
                Debug.Log("Player auth failed");
                setLoggedIntoGamecenter(false);
            }
        }

        /// <summary>
        /// Sets the flag read by the online check in getLeaderboardInfo. On sign-in it registers
        /// the PlayGamesPlatform display name for both of the first two arguments, with the
        /// platform string "android". The re-submission check runs on sign-in and sign-out alike.
        /// </summary>
        public void setLoggedIntoGamecenter(bool loggedIn)
        {
            loggedIntoGameCenter = loggedIn;
            if (loggedIn)
            {
                LocalHighscoreListManager.SetServiceInfo(PlayGamesPlatform.Instance.GetUserDisplayName(),
                    PlayGamesPlatform.Instance.GetUserDisplayName(), "android");
            }
            Debug.Log("loggedIntoGameCenter: " + loggedIntoGameCenter);
            localScores.checkForScoresToReSubmit();
        }
    }
}
