/*
 * Keeps an inspector-set list of achievements. Start merges flags saved in ObscuredPrefs. achieve
 * marks one, saves it locally and through SiegeManager's cloud data, reports it when Play Games is
 * signed in, and queues an on-screen notice. show and hide toggle a checklist that
 * updateNumComplete builds. The bet and mode methods only raise unlock notices through
 * NotificationsManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using Library.Scripts.Managers;
using PridaLia;
using TMPro;
using UnityEngine;

[Serializable]
public class Achievement
{
	public string appleID;
	public string title;
	public bool achieved;
}

public class AchievementHandler : MonoBehaviour
{
	public Achievement[] achievements;
	public GameObject list;
	public TextMeshPro listText;
	public TextMeshPro notice;
	public float noticeSeconds = 3f;
	public bool showingList;

	private readonly Queue<string> notices = new Queue<string>();

	private void Start()
	{
		foreach(Achievement achievement in achievements)
		{
			// |= keeps a flag already set in the inspector; a stored 1 under "achievement_" plus
			// the appleID sets it, and any other value leaves it as it was.
			achievement.achieved |= ObscuredPrefs.GetInt("achievement_" + achievement.appleID, 0) == 1;
		}
		updateNumComplete();
	}

	public void achieve(string id)
	{
		// The appleID is also the id passed to Play Games and to gamecenterReportAchievement; an
		// unknown id only logs a warning.
		Achievement achievement = Array.Find(achievements, a => a.appleID == id);
		if(achievement == null)
		{
			Debug.LogWarning("No achievement " + id);
			return;
		}
		// Returning early keeps an achievement from being saved, reported or announced twice.
		if(achievement.achieved)
		{
			return;
		}
		achievement.achieved = true;
		ObscuredPrefs.SetInt("achievement_" + achievement.appleID, 1);
		ObscuredPrefs.Save();
		// When signed out, the flag is still saved but nothing is reported; ensureAchievementsSent
		// reports every achieved one later.
		if(PlayGamesPlatform.Instance.IsAuthenticated())
		{
			report(achievement);
		}
		Singleton<SiegeManager>.Instance.cloudDataManager.saveAchievements();
		updateNumComplete();
		showNotice("Achievement Unlocked!\n" + achievement.title);
	}

	public void ensureAchievementsSent()
	{
		foreach(Achievement achievement in achievements)
		{
			if(achievement.achieved)
			{
				report(achievement);
			}
		}
	}

	private void report(Achievement achievement)
	{
		PlayGamesPlatform.Instance.ReportProgress(achievement.appleID, 100.0, success => { });
		Singleton<SiegeManager>.Instance.gamecenterReportAchievement(achievement.appleID);
	}

	public void updateNumComplete()
	{
		int complete = 0;
		string lines = "";
		foreach(Achievement achievement in achievements)
		{
			if(achievement.achieved)
			{
				complete++;
			}
			// With two achievements where only the first is achieved, the text reads "1/2
			// complete", then "[x] " plus the first title and "[ ] " plus the second, each on its
			// own line.
			lines += "\n" + (achievement.achieved ? "[x] " : "[ ] ") + achievement.title;
		}
		listText.text = complete + "/" + achievements.Length + " complete" + lines;
	}

	public void show()
	{
		updateNumComplete();
		list.SetActive(true);
		showingList = true;
	}

	public void hide()
	{
		list.SetActive(false);
		showingList = false;
	}

	public void show500Bet()
	{
		showBet("$500", "$1,000");
	}

	public void show1000Bet()
	{
		showBet("$1,000", "$1,500");
	}

	public void show10000Bet()
	{
		showBet("$10,000", "$10,000");
	}

	public void show25000Bet()
	{
		showBet("$25,000", "$25,000");
	}

	public void show50000Bet()
	{
		showBet("$50,000", "$50,000");
	}

	public void show100000Bet()
	{
		showBet("$100,000", "$100,000");
	}

	public void showUnlockedVegas()
	{
		NotificationsManager.Instance.DisplayUnlockableNotice("Vegas Mode", "For clearing the table 3 times in Single Deck.");
	}

	public void showUnlockedGrit()
	{
		NotificationsManager.Instance.DisplayUnlockableNotice("True Grit Mode", "For a bank of $800 in Vegas Mode.");
	}

	private void showBet(string bet, string bank)
	{
		NotificationsManager.Instance.DisplayUnlockableNotice(bet + " Bets", "For a bank of " + bank + ".");
	}

	private void showNotice(string text)
	{
		notices.Enqueue(text);
		// Only the notice that makes the queue one long starts the coroutine; later ones wait for
		// the running coroutine to reach them.
		if(notices.Count == 1)
		{
			StartCoroutine(showNotices());
		}
	}

	private IEnumerator showNotices()
	{
		while(notices.Count > 0)
		{
			notice.text = notices.Peek();
			notice.gameObject.SetActive(true);
			yield return new WaitForSeconds(noticeSeconds);
			notice.gameObject.SetActive(false);
			// Dequeuing after the notice is hidden keeps the queue non-empty while a notice shows,
			// so showNotice never starts a second coroutine.
			notices.Dequeue();
		}
	}
}
