/*
 * Fills a statistics panel for one game mode from records saved in ObscuredPrefs and, when the
 * Play Games player is signed in, requests that player's entries on the mode's Score, Time and
 * Clears leaderboards. loadStatistics first subscribes this instance's handlers to SiegeManager's
 * static success and failure events. Each request callback then forwards a valid result to the
 * success event and an invalid one to the failure event, and hideStatistics removes the
 * subscriptions. The success handler saves the player's rank under a per-mode key picked from the
 * board's name. For vegas and grit the three rows show money totals instead.
 */
using UnityEngine;

using tk2dRuntime;
using tk2dRuntime.TileMap;

using System;


using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class Statistics : MonoBehaviour
{

	public SiegeManager manager;
	public string modeName;
	public ExtendedStatistics extendedStats;

	public TextMeshPro tx_score;
	public TextMeshPro tx_score_rank;
	public TextMeshPro tx_time;
	public TextMeshPro tx_time_rank;
	public TextMeshPro tx_clears;
	public TextMeshPro tx_clears_rank;
	public TextMeshPro tx_leastTrashes;
	public TextMeshPro tx_totalGames;



	private void loadScore(string modeName)
	{
	}

	/// <summary>
	/// Each call adds one more subscription per handler and hideStatistics removes one, so calls
	/// must be paired or each loaded board reaches the handlers more than once. Because the events
	/// are static, a subscribed instance also receives results requested by other instances.
	/// </summary>
	private void loadStatistics()
	{
		SiegeManager.onLoadScoresSuccess += onLoadScoresSuccess;
		SiegeManager.onLoadScoresFailure += onLoadScoresFailure;

		// Exact, case-sensitive match; any other modeName takes the score, time and clears branch.
		bool isVegasOrGrit = modeName == "vegas" || modeName == "grit";
		if (!isVegasOrGrit)
		{
			int highscore = ObscuredPrefs.GetInt("highscore_" + modeName);
			tx_score.text = highscore + "";
			if (PlayGamesPlatform.Instance.IsAuthenticated())
			{
				tx_score_rank.text = "";

				Debug.Log("[Zalmevel] LOOKIN FOR SCORES ON: " + manager.getLeaderboardID(modeName, "Score"));
				// Asks for up to 100 public all-time rows around the player; the callback can run
				// after this method returns, even after hideStatistics.
				PlayGamesPlatform.Instance.LoadScores(manager.getLeaderboardID(modeName, "Score"), LeaderboardStart.PlayerCentered, 100, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) =>
				{
					// The null checks skip dispatch when nothing is subscribed, as after
					// hideStatistics, instead of invoking a null delegate.
					if (data.Valid && SiegeManager.onLoadScoresSuccess != null)
					{
						SiegeManager.onLoadScoresSuccess(data);
					}
					else if (!data.Valid && SiegeManager.onLoadScoresFailure != null)
					{
						SiegeManager.onLoadScoresFailure(data.Id, data.Status.ToString());
					}
				}
				);
			}
			else
			{
				tx_score_rank.text = "";
			}

			//best time
			float bestTime = ObscuredPrefs.GetFloat("bestTime_" + modeName, 999999);
			// 999999 is the default passed just above, so a mode with no saved time shows "n/a".
			if (bestTime == 999999)
			{
				tx_time.text = "n/a";
			}
			else
			{
				//round it to the nearest hundreth.
				bestTime = Mathf.Round(bestTime * 100) / 100;
				// For example, 63.456 becomes 6345.6, rounds to 6346 and shows as 63.46.
				tx_time.text = bestTime + "";
			}

			if (PlayGamesPlatform.Instance.IsAuthenticated())
			{
				tx_time_rank.text = "";

				PlayGamesPlatform.Instance.LoadScores(manager.getLeaderboardID(modeName, "Time"), LeaderboardStart.PlayerCentered, 100, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) =>
				{
					if (data.Valid && SiegeManager.onLoadScoresSuccess != null)
					{
						SiegeManager.onLoadScoresSuccess(data);
					}
					else if (!data.Valid && SiegeManager.onLoadScoresFailure != null)
					{
						SiegeManager.onLoadScoresFailure(data.Id, data.Status.ToString());
					}
				}
				);
			}
			else
			{
				tx_time_rank.text = "";
			}
			//total clears
			int totalClears = ObscuredPrefs.GetInt("totalClears_" + modeName, 0);
			tx_clears.text = totalClears + "";


			if (PlayGamesPlatform.Instance.IsAuthenticated())
			{
				tx_clears_rank.text = "";
				PlayGamesPlatform.Instance.LoadScores(manager.getLeaderboardID(modeName, "Clears"), LeaderboardStart.PlayerCentered, 100, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) =>
				{
					if (data.Valid && SiegeManager.onLoadScoresSuccess != null)
					{
						SiegeManager.onLoadScoresSuccess(data);
					}
					else if (!data.Valid && SiegeManager.onLoadScoresFailure != null)
					{
						SiegeManager.onLoadScoresFailure(data.Id, data.Status.ToString());
					}
				}
				);
			}
			else
			{
				tx_clears_rank.text = "";
			}
		}
		else
		{
			//Vegas or Grit - load the other stats.

			int highscore = ObscuredPrefs.GetInt("highscore_" + modeName);
			// The stored highscore gets a dollar sign and ToCommaString formatting.
			tx_score.text = "$" + highscore.ToCommaString();
			if (PlayGamesPlatform.Instance.IsAuthenticated())
			{
				tx_score_rank.text = "";

				// These boards are read from the top rows, not around the player; the success
				// handler takes the player's own entry from PlayerScore instead.
				PlayGamesPlatform.Instance.LoadScores(manager.getLeaderboardID(modeName, "Score"), LeaderboardStart.TopScores, 100, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) =>
				{
					if (data.Valid && SiegeManager.onLoadScoresSuccess != null)
					{
						SiegeManager.onLoadScoresSuccess(data);
					}
					else if (!data.Valid && SiegeManager.onLoadScoresFailure != null)
					{
						SiegeManager.onLoadScoresFailure(data.Id, data.Status.ToString());
					}
				}
				);
			}
			else
			{
				tx_score_rank.text = "";
			}

			// In these modes the time row holds the biggest win.
			int biggestWin = ObscuredPrefs.GetInt("biggestWin_" + modeName, 0);
			tx_time.text = "$" + biggestWin.ToCommaString();

			if (!PlayGamesPlatform.Instance.IsAuthenticated())
			{
				tx_time_rank.text = "";
			}
			else
			{
				PlayGamesPlatform.Instance.LoadScores(manager.getLeaderboardID(modeName, "Time"), LeaderboardStart.TopScores, 100, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) =>
				{
					if (data.Valid && SiegeManager.onLoadScoresSuccess != null)
					{
						SiegeManager.onLoadScoresSuccess(data);
					}
					else if (!data.Valid && SiegeManager.onLoadScoresFailure != null)
					{
						SiegeManager.onLoadScoresFailure(data.Id, data.Status.ToString());
					}
				}
				);
			}
			//total clears
			int lifetimeWins = ObscuredPrefs.GetInt("lifetimeWins_" + modeName, 0);
			// In these modes the clears row holds lifetime wins.
			tx_clears.text = "$" + lifetimeWins.ToCommaString();
			if (PlayGamesPlatform.Instance.IsAuthenticated())
			{
				tx_clears_rank.text = "";
				PlayGamesPlatform.Instance.LoadScores(manager.getLeaderboardID(modeName, "Clears"), LeaderboardStart.TopScores, 100, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) =>
				{
					if (data.Valid && SiegeManager.onLoadScoresSuccess != null)
					{
						SiegeManager.onLoadScoresSuccess(data);
					}
					else if (!data.Valid && SiegeManager.onLoadScoresFailure != null)
					{
						SiegeManager.onLoadScoresFailure(data.Id, data.Status.ToString());
					}
				}
				);
			}
			else
			{
				tx_clears_rank.text = "";
			}
		}

		//least trash piles
		int leastTrashPiles = ObscuredPrefs.GetInt("leastTrashes_" + modeName, 999);
		// 999 is the default passed above and shows "n/a"; zero gets an exclamation mark, so 0
		// shows "0!" while 4 shows "4". This part runs for every mode.
		if (leastTrashPiles == 999)
		{
			tx_leastTrashes.text = "n/a";
		}
		else if (leastTrashPiles == 0)
		{
			tx_leastTrashes.text = leastTrashPiles + "!";
		}
		else
		{
			tx_leastTrashes.text = leastTrashPiles + "";
		}

		//total games
		int totalGames = ObscuredPrefs.GetInt("totalGamesFinished_" + modeName, 0);
		tx_totalGames.text = totalGames + "";
	}

	/// <summary>
	/// StatisticsHandler sends this while the panel is still active, before sliding it closed.
	/// Removes one subscription per handler, so later responses reach this instance only if an
	/// earlier load was not matched by a hide.
	/// </summary>
	private void hideStatistics()
	{
		SiegeManager.onLoadScoresSuccess -= onLoadScoresSuccess;
		SiegeManager.onLoadScoresFailure -= onLoadScoresFailure;
	}

	private void openExtendedStats()
	{
		extendedStats.show(this);
	}

	/// <summary>
	/// Picks the stat by substring of the leaderboard id, testing "Score", then "Time", then
	/// "Clears", so an id containing several goes to the first match. The rank is stored and saved
	/// whether positive or not.
	/// </summary>
	void OnPlayerScoreLoaded(GK_PlayerScoreLoadedResult result)
	{
		if (result.IsSucceeded)
		{
			int rank = result.loadedScore.rank;

			if (result.loadedScore.leaderboardId.Contains("Score"))
			{
				if (rank > 0)
				{
					string difference = "";
					int previousRank = ObscuredPrefs.GetInt("Score_LastGCRank_" + modeName, -1);
					// New rank minus stored rank, with -1 assumed when none is stored: 12 after 9
					// gives "(+3)", 7 after 9 gives "(-2)", a first rank of 5 gives "(+6)", and
					// equal ranks leave it empty.
					int differenceValue = rank - previousRank;
					if (differenceValue > 0)
					{
						difference = "<size=70%><#94B77B>(+" + differenceValue + ")</color>";
					}
					else if (differenceValue < 0)
					{
						difference = "<size=70%><#DA6E54>(" + differenceValue + ")</color>";
					}


					ObscuredPrefs.SetInt("Score_LastGCRank_" + modeName, rank);
					ObscuredPrefs.Save();
					tx_score_rank.text = "";
				}
				else
				{
					tx_score_rank.text = "";
					ObscuredPrefs.SetInt("Score_LastGCRank_" + modeName, rank);
					ObscuredPrefs.Save();
				}
			}
			else if (result.loadedScore.leaderboardId.Contains("Time"))
			{
				if (rank > 0)
				{
					string difference = "";
					int previousRank = ObscuredPrefs.GetInt("Time_LastGCRank_" + modeName, -1);
					int differenceValue = rank - previousRank;
					if (differenceValue > 0)
					{
						difference = "<size=70%><#94B77B>(+" + differenceValue + ")</color>";
					}
					else if (differenceValue < 0)
					{
						difference = "<size=70%><#DA6E54>(" + differenceValue + ")</color>";
					}


					ObscuredPrefs.SetInt("Time_LastGCRank_" + modeName, rank);
					ObscuredPrefs.Save();
					tx_time_rank.text = "";
				}
				else
				{
					tx_time_rank.text = "";
					ObscuredPrefs.SetInt("Time_LastGCRank_" + modeName, rank);
					ObscuredPrefs.Save();
				}
			}
			else if (result.loadedScore.leaderboardId.Contains("Clears"))
			{
				if (rank > 0)
				{
					string difference = "";
					int previousRank = ObscuredPrefs.GetInt("Clears_LastGCRank_" + modeName, -1);
					int differenceValue = rank - previousRank;
					if (differenceValue > 0)
					{
						difference = "<size=70%><#94B77B>(+" + differenceValue + ")</color>";
					}
					else if (differenceValue < 0)
					{
						difference = "<size=70%><#DA6E54>(" + differenceValue + ")</color>";
					}


					ObscuredPrefs.SetInt("Clears_LastGCRank_" + modeName, rank);
					ObscuredPrefs.Save();
					tx_clears_rank.text = "";
				}
				else
				{
					tx_clears_rank.text = "";
					ObscuredPrefs.SetInt("Clears_LastGCRank_" + modeName, rank);
					ObscuredPrefs.Save();
				}
			}
		}
	}

	/// <summary>
	/// Picks the stat from the name manager returns for data.Id, testing "Score", "Time" and
	/// "Clears" in that order. Both branches of each case store the new rank, so the saved rank
	/// always ends up equal to the loaded one.
	/// </summary>
	private void onLoadScoresSuccess(LeaderboardScoreData data)
	{
		IScore[] scores = data.Scores;
		Debug.Log("[Zalmevel] We got " + scores.Length + " scores");

		//now get the player's score:
		IScore myScore = data.PlayerScore;

		// The null-conditional accesses keep this log from throwing when the result has no entry
		// for the player.
		Debug.Log("[Zalmevel] Leaderboard " + manager.getLeaderboardNameFromID(myScore?.leaderboardID) + "  " + myScore?.leaderboardID + " rank: " + myScore?.rank + " : " + myScore?.formattedValue);

		// A missing player entry counts as rank 0.
		int newRank = myScore != null ? myScore.rank : 0;
		string leaderboardNameFromID = manager.getLeaderboardNameFromID(data.Id);
		//We're keeping track of the GC rank internally, too.
		if (leaderboardNameFromID.Contains("Score"))
		{
			// Ranks 1 to 99 take this branch; 0, negatives and 100 or more take the else branch,
			// which stores them as well.
			if (newRank > 0 && newRank < 100)
			{
				int previousRank = ObscuredPrefs.GetInt("Score_LastGCRank_" + modeName, 0);

				ObscuredPrefs.SetInt("Score_LastGCRank_" + modeName, newRank);
				ObscuredPrefs.Save();
			}
			else
			{
				ObscuredPrefs.SetInt("Score_LastGCRank_" + modeName, newRank);
				ObscuredPrefs.Save();
			}
		}
		else if (leaderboardNameFromID.Contains("Time"))
		{
			if (newRank > 0 && newRank < 100)
			{
				int previousRank = ObscuredPrefs.GetInt("Time_LastGCRank_" + modeName, 0);

				ObscuredPrefs.SetInt("Time_LastGCRank_" + modeName, newRank);
				ObscuredPrefs.Save();
			}
			else
			{
				ObscuredPrefs.SetInt("Time_LastGCRank_" + modeName, newRank);
				ObscuredPrefs.Save();
			}
		}
		else if (leaderboardNameFromID.Contains("Clears"))
		{
			if (newRank > 0 && newRank < 100)
			{
				string difference = "";
				int previousRank = ObscuredPrefs.GetInt("Clears_LastGCRank_" + modeName, 0);

				ObscuredPrefs.SetInt("Clears_LastGCRank_" + modeName, newRank);
				ObscuredPrefs.Save();
			}
			else
			{
				ObscuredPrefs.SetInt("Clears_LastGCRank_" + modeName, newRank);
				ObscuredPrefs.Save();
			}
		}
	}

	/// <summary>
	/// Only logs; the rank text keeps whatever loadStatistics set.
	/// </summary>
	private void onLoadScoresFailure(string leaderboardId, string error)
	{
		Debug.Log("[Zalmevel] Could not load leaderboard " + leaderboardId + ": " + error);
	}


	/// <summary>
	/// Values ending in 11, 12 or 13 within a hundred take "th" first, so 112 gives "th" while 102
	/// gives "nd", 21 gives "st" and 23 gives "rd".
	/// </summary>
	private string getEndingForNum(int num)
	{
		if (num % 100 == 11 || num % 100 == 12 || num % 100 == 13)
		{
			return "th";
		}

		int lastDigit;
		// From 10 up, num / 10 is integer division, so 57 - 5 * 10 = 7, the last digit; smaller
		// values, negatives included, are used as they are, so -1 falls through to "th".
		if (num < 10)
			lastDigit = num;
		else
			lastDigit = num - (Mathf.FloorToInt(num / 10) * 10);

		if (lastDigit == 1)
			return "st";
		if (lastDigit == 2)
			return "nd";
		if (lastDigit == 3)
			return "rd";

		return "th";

	}
}
