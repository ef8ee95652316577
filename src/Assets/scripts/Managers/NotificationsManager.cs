/*
 * Runs the notices shown at launch and on resume for the tournament game. It detects a version
 * change, can show an update popup, then scans the local tournament highscore lists for finished
 * tournaments and fetches their leaderboards. Awake and resuming from pause both go through
 * HandleStartupProcess, which finishes the update notice before it starts the tournament
 * collection. The collection merges the player's local best into each leaderboard, ranks the
 * player and counts gold, silver and bronze. TryDisplayFinishedTournaments then adds those counts
 * to TournamentsManager and marks the seeds as checked in a list saved through
 * PlayerPrefsSerializer. The class also wraps the popup and highscore panels and a Google Play
 * login prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PridaLia;
using GooglePlayGames;
using Tournament.Scripts.LocalHighscoreData;
using Tournament.Scripts.LocalHighscoreData.iOS;
using Library.Scripts.UI;
using Library.Scripts.UI.Displays;
using Library.Scripts.UI.TournamentsCompletePanel;
using Library.Scripts.Utils;
using UnityEngine;

namespace Library.Scripts.Managers
{
  public class NotificationsManager : Singleton<NotificationsManager>
  {
    #region Class Variables

    /// <summary>
    /// Persistence key for the list of tournament seeds whose results have already been counted, so
    /// a seed is not tallied again on a later launch.
    /// </summary>
    private const string AlreadyCheckedTournamentsId = "NotificationsManager.AlreadyCheckedTournaments";
    /// <summary>
    /// EventPrefs key holding the app version last acknowledged; it is compared against
    /// Application.version to detect an update.
    /// </summary>
    public const string LastUpdateInfoVersion = "Last Update Info Version";

    [SerializeField]
    private HighscorePanel m_highscorePanel;
    [SerializeField]
    private PopupPanel m_popup;
    [SerializeField]
    private Coroutine m_getTournamentResultsCoroutine;
    [SerializeField]
    private GamecenterHandler m_gamecenterHandler;

    /// <summary>
    /// Filled lazily by alreadyCheckedTournaments and null until that property is first read.
    /// </summary>
    private List<string> m_alreadyCheckedTournaments;
    #endregion

    #region Properties

    public bool allowTournamentPopups { get; set; }
    private static LocalHighscoreListManager highscoreManager
    { get { return LocalHighscoreListManager.Instance; } }
    private HighscorePanel highscorePanel
    { get { return m_highscorePanel; } }
    private PopupPanel popup
    { get { return m_popup; } }
    private Coroutine getTournamentResultsCoroutine
    {
      get
      { return m_getTournamentResultsCoroutine; }
      set
      { m_getTournamentResultsCoroutine = value; }
    }
    private GamecenterHandler gamecenterHandler
    { get { return m_gamecenterHandler; } }
    private Coroutine collectFinishedTournamentsCoroutine { get; set; }
    private Coroutine startUpProcessCoroutine { get; set; }

    /// <summary>
    /// Loads the saved list on first access; if nothing was saved, or loading gives null, an empty
    /// list is used instead, so callers never get null.
    /// </summary>
    public List<string> alreadyCheckedTournaments
    {
      get
      {
        if(m_alreadyCheckedTournaments == null)
        {
          m_alreadyCheckedTournaments = PlayerPrefsSerializer.Load<List<string>>(AlreadyCheckedTournamentsId);

          if(m_alreadyCheckedTournaments == null)
          {
            m_alreadyCheckedTournaments = new List<string>();
          }
        }

        return m_alreadyCheckedTournaments;
      }
    }

    /// <summary>
    /// Set to true only by CheckIfGameWasUpdated, when the first or second version part differs;
    /// TryAndShowUpdateInfoAsync reads it.
    /// </summary>
    private bool gameHasBeenUpdated { get; set; }


    #endregion

    #region Private Functions

    /// <summary>
    /// Writes the whole current list, so it must run after new seeds are added for them to survive
    /// a restart.
    /// </summary>
    private void SaveAlreadyCheckedTournaments()
    {
      PlayerPrefsSerializer.Save(AlreadyCheckedTournamentsId, alreadyCheckedTournaments);
    }

    protected override void Awake()
    {
      base.Awake();

      // The ObscuredPrefs crypto key from Settings is applied before the update check and the
      // startup sequence run.
      CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetNewCryptoKey(
        SingletonScriptableObject<Settings>.instance.obscuredCryptoKey);

      CheckIfGameWasUpdated();
      HandleStartupProcess();
    }

    /// <summary>
    /// Resuming from pause reruns the startup sequence; HandleStartupProcess ignores the call while
    /// an earlier run is still going.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
      if(!paused)
      {
        HandleStartupProcess();
      }
    }

    /// <summary>
    /// Decides whether this launch is a fresh install or an update. A launch counts as new only if
    /// neither the configured first-download PlayerPrefs key nor the stored version exists, and a
    /// new launch just records the current version without any update notice.
    /// </summary>
    private void CheckIfGameWasUpdated()
    {
      bool newGame = true;

      if(!string.IsNullOrEmpty(SingletonScriptableObject<Settings>.instance.checkIfFirstDownloadKey))
      {
        if(PlayerPrefs.HasKey(SingletonScriptableObject<Settings>.instance.checkIfFirstDownloadKey))
        {
          newGame = false;
        }
      }

      if(EventPrefs.HasKey(LastUpdateInfoVersion))
      {
        newGame = false;
      }

      if(newGame)
      {
        EventPrefs.SetString(LastUpdateInfoVersion, Application.version);
      }
      else if(EventPrefs.GetString(LastUpdateInfoVersion, string.Empty) != Application.version)
      {
        // For an existing player whose stored version differs, only the first two dot-separated
        // parts are compared. Example: stored 1.4.2 and current 1.5.0 differ at index 1, so
        // gameHasBeenUpdated becomes true; 1.4.2 against 1.4.3 matches on both parts, so no notice
        // is shown and the stored version stays 1.4.2. When only the first-download key exists, no
        // version is stored, and "1.0" is compared instead.
        var lastUpdateVersionString = EventPrefs.GetString(LastUpdateInfoVersion, "1.0");
        var lastUpdateVersion = lastUpdateVersionString.Split('.');
        var currentUpdateVersion = Application.version.Split('.');

        // Only check first + second for now.
        for(int i = 0; i < 2; i++)
        {
          // Parts beyond either array's length are skipped, so a version with a single part is
          // compared only on its first part.
          if(currentUpdateVersion.Length > i && lastUpdateVersion.Length > i && currentUpdateVersion[i] != lastUpdateVersion[i])
          {
            gameHasBeenUpdated = true;
            break;
          }
        }
      }
    }

    /// <summary>
    /// The stored coroutine handle acts as the guard: a call made while a run is in progress
    /// returns without starting another.
    /// </summary>
    private void HandleStartupProcess()
    {
      if(startUpProcessCoroutine != null)
      {
        return;
      }

      startUpProcessCoroutine = StartCoroutine(HandleStartupProcessAsync());
    }

    /// <summary>
    /// Finishes the update notice before starting tournament collection, so the update popup is
    /// answered before any results popup appears.
    /// </summary>
    private IEnumerator HandleStartupProcessAsync()
    {
      yield return TryAndShowUpdateInfoAsync();
      StartCollectingFinishedTournaments();
      // A frame on, so that a startup that ran through at once has had its coroutine stored.
      yield return null;
      startUpProcessCoroutine = null;
    }

    /// <summary>
    /// Shows the update popup only when the version changed and Settings holds update text, then
    /// waits until a button is pressed; which button was pressed is not used. The current version
    /// is stored afterwards even when the text is empty, so the same change is not reported again
    /// once the popup has been answered.
    /// </summary>
    private IEnumerator TryAndShowUpdateInfoAsync()
    {
      if(gameHasBeenUpdated)
      {
        if(!string.IsNullOrEmpty(SingletonScriptableObject<Settings>.instance.updateText))
        {
          var finishedDisplaying = false;

          Display(
            Application.version + " Update!",
            SingletonScriptableObject<Settings>.instance.updateText,
            response =>
            {
              finishedDisplaying = true;
            },
            "Leave a review",
            "Close");

          yield return new WaitUntil(() => finishedDisplaying);
        }

        EventPrefs.SetString(LastUpdateInfoVersion, Application.version);
      }
    }

    /// <summary>
    /// Stops any collection still in progress and starts a fresh one, so each startup run ends in a
    /// single results pass.
    /// </summary>
    private void StartCollectingFinishedTournaments()
    {
      if(collectFinishedTournamentsCoroutine != null)
      {
        StopCoroutine(collectFinishedTournamentsCoroutine);
        collectFinishedTournamentsCoroutine = null;
      }

      collectFinishedTournamentsCoroutine = StartCoroutine(CollectFinishedTournamentsCoroutine());
    }

    // Checks through Tournament's system of getting the results via the highscore class.
    private IEnumerator CollectFinishedTournamentsCoroutine()
    {
      // Gathers the per-leaderboard placements and medal counts for every finished tournament
      // found in this pass.
      var info = new TournamentsCompleteInfo();

      if(highscoreManager.groups != null && highscoreManager.groups.ContainsKey("tournament"))
      {
        var group = highscoreManager.groups["tournament"];
        var h = group.highscoreLists;

        // Loops over a copy because the loop yields while it waits for leaderboards, and the live
        // dictionary may change in that time; changing a Dictionary during enumeration throws.
        var listCopy = new List<KeyValuePair<string, LocalHighscoreList>>(h);

        foreach(var pair in listCopy)
        {
          // The seed is the text before the first space of the list key. A key is processed only
          // when the group holds at least four lists, its seed is itself a key of the lists, and
          // that seed has not been counted before.
          var seed = pair.Key.Split(' ')[0];

          // Only get ones that are finished.
          if(h.Count >= 4 && h.ContainsKey(seed) && !alreadyCheckedTournaments.Contains(seed))
          {
            if(TournamentUtils.IsTournamentFinished(seed))
            {
              // Counts leaderboard callbacks, successful or not; the wait loop below runs until it
              // equals the number of tournament leaderboards.
              var response = 0;
              var family = TournamentUtils.GetFamily(seed);
              var coroutines = new List<Coroutine>();

              foreach(var leaderboard in SingletonScriptableObject<GameMechanicsController>.instance.tournamentLeaderboards)
              {
                // Sends one request per configured leaderboard, named TOURNAMENT_ + seed + _ +
                // leaderboard; all requests are started before any waiting, so they run side by
                // side.
                coroutines.Add(StartCoroutine(highscoreManager.GetLeaderboardCoroutine("TOURNAMENT_" + seed + "_" + leaderboard, results =>
                  {
                  if(results.Success)
                  {
                    // The local best is read from the tournament group, first under the service
                    // alias and then under the current local user; a negative result means no
                    // score, which leaves the value null.
                    var localPlayerScore = default(int?);

                    if(highscoreManager.groups != null && highscoreManager.groups.ContainsKey(family))
                    {
                      var tournamentGroup = highscoreManager.groups["tournament"];
                      var localBestScore = tournamentGroup.getBestScoreForName(LocalHighscoreListManager.serviceAlias, seed);

                      if(localBestScore >= 0)
                      {
                        localPlayerScore = localBestScore;
                      }
                      else
                      {
                        localBestScore = tournamentGroup.getBestScoreForName(LocalHighscoreListManager.CURRENT_LOCAL_USER, seed);

                        if(localBestScore >= 0)
                        {
                          localPlayerScore = localBestScore;
                        }
                      }
                    }

                    var accountedRecords = new List<LeaderboardRecord>();
                    var hasPlayerRecord = false;

                    // The player's server record is replaced by the local best when the local
                    // score is higher. Example: server 120 and local 150 give a record of 150,
                    // while server 150 and local 120 keep 150.
                    foreach(LeaderboardRecord record in results.Records)
                    {
                      if(record.UserId == LocalHighscoreListManager.serviceAlias)
                      {
                        hasPlayerRecord = true;

                        if(localPlayerScore != null && localPlayerScore.Value > record.Score)
                        {
                          accountedRecords.Add(new LeaderboardRecord(record.UserId, record.UserName, localPlayerScore.Value,
                            record.Provider));
                          continue;
                        }
                      }

                      accountedRecords.Add(record);
                    }

                    // If the server has no record for the player but a local score exists, a
                    // record is added so the player can still be ranked.
                    if(!hasPlayerRecord && localPlayerScore != null)
                    {
                      accountedRecords.Add(new LeaderboardRecord(LocalHighscoreListManager.serviceAlias,
                        LocalHighscoreListManager.serviceAlias,
                        localPlayerScore.Value, "ios"));
                    }

                    // Sorts by score, highest first; List.Sort is not stable, so records with
                    // equal scores keep no fixed order.
                    accountedRecords.Sort((a, b) =>
                            {
                              if(a.Score > b.Score) return -1;
                              else if(a.Score < b.Score) return 1;
                              else return 0;
                            });

                    // Placement is the player's 1-based position in the sorted list. If the player
                    // is absent it ends as the record count plus one, and a player score of zero
                    // or less forces it to 11.
                    var placement = 1;

                    foreach(LeaderboardRecord record in accountedRecords)
                    {
                      if(record.UserId == LocalHighscoreListManager.serviceAlias)
                      {
                        if(record.Score <= 0)
                        {
                          placement = 11;
                        }

                        break;
                      }

                      placement++;
                    }

                    info.tournamentResults.Add(new TournamentResultsInfo(seed, placement));

                    // Medals are given only when at least four records were ranked, with places 1,
                    // 2 and 3 mapping to gold, silver and bronze. Example: scores 500, 300 (the
                    // player), 200 and 100 give placement 2 and one silver.
                    if(accountedRecords.Count >= 4)
                    {
                      if(placement <= 1) info.gold++;
                      else if(placement <= 2) info.silver++;
                      else if(placement <= 3) info.bronze++;
                    }
                  }
                  else
                  {
                    Debug.Log(results.Success);
                  }

                  response++;
                })));
              }

              // Waits frame by frame until every leaderboard callback has incremented response,
              // then moves on to the next seed.
              while(response < SingletonScriptableObject<GameMechanicsController>.instance.tournamentLeaderboards.Length)
              {
                yield return null;
              }
            }
          }
        }
      }

      // Runs even when nothing was found, so the checked list is still saved.
      TryDisplayFinishedTournaments(info);
    }

    #endregion

    #region Public Functions

    public void ShowStamps(int previouslyCollectedCount, int newCollectedCount, int total, int[] showVideosOnCollectedCounts)
    {
    }

    public void Display(string text)
    {
    }

    public void Display(string text, float displayTime)
    {
    }

    public void DisplayHighscore(string leaderboardName, string seed, string displayName, bool cache,
      DownloadType downloadType, bool paging, bool allowFriends = false)
    {
      highscorePanel.Display(leaderboardName, seed, displayName, cache, downloadType, paging, allowFriends);
    }

    public void Display(string title, string text, Action okAction, string okText)
    {
      popup.Display(title, text, okAction, okText);
    }

    public void Display(string title, string text, Color color, Action okAction, string okText)
    {
      popup.Display(title, text, color, okAction, okText);
    }

    public void Display(string title, string text, Action<bool> responseAction, string responseOneText, string responseTwoText)
    {
      popup.Display(title, text, responseAction, responseOneText, responseTwoText);
    }

    /// <summary>
    /// Adds this pass's medals to the TournamentsManager totals, marks each reported seed as
    /// checked and then shows one catch-up popup. A seed with several leaderboards has one result
    /// per leaderboard, so it is added to the list that many times. The list is saved whether or
    /// not anything was added.
    /// </summary>
    private void TryDisplayFinishedTournaments(TournamentsCompleteInfo info)
    {
      if(info != null)
      {
        if(info.tournamentResults.Count > 0)
        {
          TournamentsManager.gold += info.gold;
          TournamentsManager.silver += info.silver;
          TournamentsManager.bronze += info.bronze;

          foreach(var result in info.tournamentResults)
          {
            alreadyCheckedTournaments.Add(result.tournamentID);
          }

          ClearNotifications();
          popup.Display("Catching up:", info.GetBadges(false), info.GetInfo(), null);
        }
      }

      SaveAlreadyCheckedTournaments();
    }

    private void ClearNotifications()
    {
    }

    /// <summary>
    /// Runs loggedInAction at once when Play Games is already authenticated. Otherwise the player
    /// is asked to log in: whichever button is pressed, the answer goes to GameCenterLoginResponse
    /// and then gameCenterPopupDismissed runs if one was given, and loggedInAction is not run on
    /// that path.
    /// </summary>
    public void DoActionIfLoggedInToGameCenter(Action loggedInAction, Action gameCenterPopupDismissed = null)
    {
      if(PlayGamesPlatform.Instance.IsAuthenticated())
      {
        if(loggedInAction != null)
        {
          loggedInAction();
        }
      }
      else
      {
        // Display this information on the screen, if they say OK, then try a login!
        Display(ElevenTools.Localize("Google Play Required"), ElevenTools.Localize("To play Instant Tournaments, Google Play is required. Please click Ok to log in."), allow =>
        {
          GameCenterLoginResponse(allow);

          if(gameCenterPopupDismissed != null)
          {
            gameCenterPopupDismissed();
          }
        }, ElevenTools.Localize("Ok"), ElevenTools.Localize("Nevermind"));
      }
    }

    /// <summary>
    /// On agreement, subscribes the auth handler to the TournamentsManager event and passes that
    /// event delegate to Authenticate as its callback, so the handler receives the result;
    /// declining does nothing.
    /// </summary>
    private void GameCenterLoginResponse(bool allow)
    {
      // Were trying again and they wanted it? Awesome, set it up.
      if(allow)
      {
        TournamentsManager.allowedGameCenterLogin = true;
        TournamentsManager.Instance.gameCenterAuthFinished += GameCenterManager_OnAuthFinished;
        PlayGamesPlatform.Instance.Authenticate(TournamentsManager.Instance.gameCenterAuthFinished);
      }
    }

    /// <summary>
    /// Records the login result, turns the game-center buttons on or off to match, and unsubscribes
    /// itself so a later login prompt does not attach a second copy.
    /// </summary>
    private void GameCenterManager_OnAuthFinished(bool obj)
    {
      GamecenterHandler.Instance.setLoggedIntoGamecenter(obj);
      if(obj)
      {
        SiegeManager.Instance.enableGamecenterButtons();
      }
      else
      {
        SiegeManager.Instance.disableGamecenterButtons();
      }
      TournamentsManager.Instance.gameCenterAuthFinished -= GameCenterManager_OnAuthFinished;

      TournamentsManager.allowedGameCenterLogin = true;
    }

    public void CreateNotification(string tournamentId)
    {
      //Check to see dictionary contained in highscore group 
      if(highscoreManager.groups != null && highscoreManager.groups.ContainsKey("tournament"))
      {
        LocalHighscoreListGroup group = highscoreManager.groups["tournament"];
        Dictionary<string, LocalHighscoreList> highscoreLists = group.highscoreLists;

        if(highscoreLists.Count == 0)
        {
          return;
        }

        string strFinalNotificationString = ("{0} Complete").Localize(TournamentUtils.GetDisplayName(tournamentId));

        //Collect expiry time
        DateTime expireTime = TournamentUtils.GetDateTimeOfResults(tournamentId);
      }
    }

    private IEnumerator WaitForRemoteResponse(string tempTournamentId)
    {
      yield return null;
    }

    /// <summary>
    /// Puts the item name and how it was unlocked on separate lines with a blank line between, in a
    /// one-button popup that has no action.
    /// </summary>
    public void DisplayUnlockableNotice(string unlockableName, string howWasItUnlocked)
    {
      Display(ElevenTools.Localize("You got a present!"), unlockableName + "\n\n" + howWasItUnlocked, null,
        ElevenTools.Localize("Awesome!"));
    }

    #endregion
  }
}
