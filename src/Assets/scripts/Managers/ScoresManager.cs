/*
 * Reports tournament medal counts to Game Center leaderboards through ISN_GKScore. After
 * TournamentsManager reports a successful sign-in, it listens to the gold, silver and bronze
 * EventPrefs keys. Each change submits that count to its own leaderboard and also flags the
 * combined score, which Update submits at most once per frame. OnDestroy removes the auth
 * subscription and the EventPrefs listeners.
 */
using PridaLia;
using Library.Scripts.Utils;
using SA.Foundation.Templates;
using SA.iOS.GameKit;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Tournament.Scripts.LocalHighscoreData.iOS;

namespace Library.Scripts.Managers
{
  public class ScoresManager : Singleton<ScoresManager>
  {
    public const string GoldTournament = "insta_golds";
    public const string SilverTournament = "insta_silvers";
    public const string BronzeTournament = "insta_bronzes";
    public const string CombinedTournament = "insta_combined";

    /// <summary>
    /// Holds the listener registered for each EventPrefs key, so it can be removed on a repeated
    /// sign-in or on destroy.
    /// </summary>
    private Dictionary<string, UnityAction<string>> actions = new Dictionary<string, UnityAction<string>>();

    /// <summary>
    /// Set by any medal change and cleared in Update after the combined score is sent, so several
    /// changes in one frame lead to one submission.
    /// </summary>
    private bool medalCountChanged { get; set; }

    protected override void Awake()
    {
      base.Awake();
      TournamentsManager.Instance.gameCenterAuthFinished += GameCenterManager_OnAuthFinished;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      TournamentsManager.Instance.gameCenterAuthFinished -= GameCenterManager_OnAuthFinished;
      EventPrefs.RemoveListener("tournament.Gold", MedalCountChanged);
      EventPrefs.RemoveListener("tournament.Silver", MedalCountChanged);
      EventPrefs.RemoveListener("tournament.Bronze", MedalCountChanged);

      foreach(var action in actions)
      {
        EventPrefs.RemoveListener(action.Key, action.Value);
      }

      actions.Clear();
    }

    private void GameCenterManager_OnAuthFinished(bool success)
    {
      if(success)
      {
        GamecenterHandler.Instance.setLoggedIntoGamecenter(true);
        SiegeManager.Instance.enableGamecenterButtons();

        // Forces one combined-score submission on the first Update after sign-in.
        medalCountChanged = true;
        EventPrefs.AddListener("tournament.Gold", MedalCountChanged, false);
        EventPrefs.AddListener("tournament.Silver", MedalCountChanged, false);
        EventPrefs.AddListener("tournament.Bronze", MedalCountChanged, false);

        AddTournamentListener("tournament.Gold", GoldTournament);
        AddTournamentListener("tournament.Silver", SilverTournament);
        AddTournamentListener("tournament.Bronze", BronzeTournament);
      }
      else
      {
        GamecenterHandler.Instance.setLoggedIntoGamecenter(false);
        SiegeManager.Instance.disableGamecenterButtons();
      }
    }

    private void Update()
    {
      MedalCountChangedUpdate();
    }

    private void MedalCountChangedUpdate()
    {
      if(!medalCountChanged)
      {
        return;
      }

      medalCountChanged = false;
      SubmitScore(CombinedTournament, TournamentsManager.combinedScore);
    }

    private void MedalCountChanged(string id)
    {
      medalCountChanged = true;
    }

    private void AddTournamentListener(string prefs, string leaderboard)
    {
      // Reads the count stored under the key and submits it only when it is above zero, so an
      // unset or zero count is not reported.
      UnityAction<string> reportScore = id =>
      {
        var score = EventPrefs.GetInt(id, 0);

        if(score > 0)
        {
          SubmitScore(leaderboard, score);
        }
      };

      AddTournamentListener(prefs, reportScore);
    }

    /// <summary>
    /// Reports the current value once right away, then replaces any listener already stored for the
    /// key, so repeated sign-ins do not stack duplicate reports.
    /// </summary>
    private void AddTournamentListener(string prefs, UnityAction<string> reportScore)
    {
      reportScore(prefs);
      if(actions.ContainsKey(prefs))
      {
        EventPrefs.RemoveListener(prefs, actions[prefs]);
      }
      EventPrefs.AddListener(prefs, reportScore, true);
      actions[prefs] = reportScore;
    }

    private void SubmitScore(string leaderboard, int score)
    {
      Debug.Log("Submitting " + score + " to leaderboard: " + leaderboard);
      var _score = new ISN_GKScore(leaderboard);
      _score.Value = score;
      // The result of the report is only written to the log.
      _score.Report((SA_Result result) =>
      {
        if(result.IsSucceeded)
        {
          Debug.Log("Score Report Success");
        }
        else
        {
          Debug.Log("Score Report failed! Code: " + result.Error.Code + " Message: " + result.Error.Message);
        }
      });
    }
  }
}
