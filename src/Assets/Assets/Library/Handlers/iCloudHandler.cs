/*
 * Keeps per-mode stats, Vegas and Grit savings, achievements and medal counts in step between
 * local ObscuredPrefs or TournamentsManager and the iCloud key-value store. Reads come either from
 * refreshiCloudData or from external-change notifications, and both go through
 * OnCloudDataReceivedAction. When a key holds a value, that value is merged into local storage by
 * keeping the better figure, and the merged local state is then written back to the cloud. When
 * the key is missing and was requested by name, local state is uploaded for the keys the switch
 * handles. The save methods upload nothing until Start has set inited.
 */
using System;
using Library.Scripts.Managers;
using SA.iOS.Foundation;
using System.IO;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class iCloudHandler : MonoBehaviour
{
	public AchievementHandler achievementsManager;
	public SiegeManager manager;
	/// <summary>
	/// Set in Start. saveAchievements, saveVegasMode and saveMode skip the upload while it is
	/// false, although each still logs.
	/// </summary>
	private bool inited;

	private void Awake()
	{
		// Pulls the store before listening; OnDestroy removes the same listener so a destroyed
		// handler is no longer called.
		ISN_NSUbiquitousKeyValueStore.Synchronize();
		ISN_NSUbiquitousKeyValueStore.StoreDidChangeExternallyNotification.AddListener(StoreDidChangeExternally);
	}

	private void OnDestroy()
	{
		ISN_NSUbiquitousKeyValueStore.StoreDidChangeExternallyNotification.RemoveListener(StoreDidChangeExternally);
	}

	private void StoreDidChangeExternally(ISN_NSStoreDidChangeExternallyNotification result)
	{
		Debug.Log("Updating reason " + result.Reason);
		Debug.Log("Number of updated ISN_NSKeyValueObject " + result.UpdatedData.Count);
		foreach (ISN_NSKeyValueObject data in result.UpdatedData)
		{
			// An empty testKey means a missing or empty entry matches no case in the missing-value
			// switch, so external removals change nothing locally; present entries are dispatched
			// by data.Key.
			this.OnCloudDataReceivedAction(data, string.Empty);
		}
	}

	private void Start()
	{
		inited = true;
	}

	public void saveAchievements()
	{
		if(inited)
		{
			// With no achievements array nothing is uploaded.
			if(achievementsManager.achievements != null)
			{
				AchievementData data = new AchievementData();
				// One flag per achievement in array order; loadAchievements relies on the same
				// indexing.
				data.storedAchievements = new bool [achievementsManager.achievements.Length];
				for(int i = 0; i < achievementsManager.achievements.Length; i++)
				{
					data.storedAchievements[i] = achievementsManager.achievements[i].achieved;
				}

				// The key must match the "Achievements" case in OnCloudDataReceivedAction and the
				// key requested in refreshiCloudData.
				ISN_NSUbiquitousKeyValueStore.SetBytes("Achievements", PlayerPrefsSerializer.EncodeToBytes(data));
			}
		}
		Debug.Log("saved achievements");
	}
	
	/// <summary>
	/// Merges cloud flags with an OR, so syncing can only add achievements: cloud false with local
	/// true stays true, and cloud true with local false becomes true.
	/// </summary>
	private void loadAchievements(MemoryStream value)
	{
		if(achievementsManager.achievements != null)
		{
			AchievementData data = PlayerPrefsSerializer.LoadFromMemoryStream<AchievementData>(value) as AchievementData;
			// Only the overlapping indexes are merged; extra entries on either side are left as
			// they are.
			for(int i = 0; i < Mathf.Min(data.storedAchievements.Length, achievementsManager.achievements.Length); i++)
			{
				achievementsManager.achievements[i].achieved = (data.storedAchievements[i] || achievementsManager.achievements[i].achieved);
				if(achievementsManager.achievements[i].achieved)
				{
					// Mirrors earned achievements into ObscuredPrefs under achievement_ plus the
					// appleID; the key is only ever set to 1 here.
					ObscuredPrefs.SetInt("achievement_" + achievementsManager.achievements[i].appleID, 1);
				}
			}

			// Recount after the merge so the completed total reflects newly adopted flags.
			achievementsManager.updateNumComplete();


		}
	}


	/// <summary>
	/// Unlike loadMode, savings are not merged by best value: the copy with the later save ticks
	/// wins. For example, cloud ticks of 500 against local ticks of 400 adopt the cloud total,
	/// while equal ticks keep the local one.
	/// </summary>
	private void loadVegasMode(string modeName, MemoryStream value) {
		VegasModeData data = PlayerPrefsSerializer.LoadFromMemoryStream<VegasModeData>(value) as VegasModeData;

		Debug.Log("loading " + modeName + ": their ticks: " + data.lastSaveTicks + "    /   my ticks: " + ObscuredPrefs.GetLong("vegasSaveTicks_" + modeName, 0));
		if (data.lastSaveTicks > ObscuredPrefs.GetLong("vegasSaveTicks_" + modeName, 0))
		{
			Debug.Log("setting total savings to: " + data.totalSavings);
			ObscuredPrefs.SetInt ("vegasStateTotalSavings_" + modeName, data.totalSavings);
			ObscuredPrefs.SetLong("vegasSaveTicks_" + modeName, data.lastSaveTicks);
			ObscuredPrefs.Save();
			// The menu text is refreshed only when the local savings actually changed.
			manager.vegasManager.setupMainMenuText();
		}
	}

	public void saveVegasMode(string modeName) {

		if(inited)
		{
			
			VegasModeData data = new VegasModeData();
			// -9999999 marks "no savings stored locally". In that case nothing is uploaded, so the
			// cloud copy is not replaced by the placeholder.
			data.totalSavings = ObscuredPrefs.GetInt ("vegasStateTotalSavings_" + modeName, -9999999);
			// The timestamp that loadVegasMode compares across devices; each save stamps the
			// current local time.
			data.lastSaveTicks = DateTime.Now.Ticks;
			if(data.totalSavings != -9999999)
			{
				// Stored under the mode name plus "Savings", e.g. "vegas" becomes "vegasSavings",
				// which matches the savings cases in OnCloudDataReceivedAction.
				ISN_NSUbiquitousKeyValueStore.SetBytes(modeName + "Savings", PlayerPrefsSerializer.EncodeToBytes(data));
			}
			
			
			
			
			
		}
		Debug.Log("saved vegas Mode " + modeName);
		

	}


	/// <summary>
	/// Merges each field by keeping the better of cloud and local: the higher value for scores,
	/// wins and counts, and the lower value for times, turns and trashes.
	/// </summary>
	private void loadMode(string modeName, MemoryStream value) {
		ModeData data = PlayerPrefsSerializer.LoadFromMemoryStream<ModeData>(value) as ModeData;


		if (data.bestScore > ObscuredPrefs.GetInt("highscore_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("highscore_" + modeName, data.bestScore);
		}
			
		// For vegas and grit, bestTime carries the biggest win as a whole number, because saveMode
		// fills it from the integer biggestWin_ entry; other modes carry a float time.
		if(modeName == "vegas" || modeName == "grit")
		{
			// 999999 is the "no time" default that saveMode writes for non-Vegas modes, so it is
			// never taken as a win.
			if(data.bestTime != 999999 && data.bestTime > ObscuredPrefs.GetInt("biggestWin_" + modeName, 0))
			{
				ObscuredPrefs.SetInt ("biggestWin_" + modeName, Mathf.FloorToInt(data.bestTime));
			}
			if(data.lifetimeClears > ObscuredPrefs.GetInt("lifetimeWins_" + modeName, 0))
			{
				ObscuredPrefs.SetInt ("lifetimeWins_" + modeName, data.lifetimeClears);
			}
		}
		else
		{
			// Lower is better; the default of 999999 means no time is recorded yet, so any real
			// time replaces it.
			if(data.bestTime < ObscuredPrefs.GetFloat ("bestTime_" + modeName, 999999))
			{
				ObscuredPrefs.SetFloat ("bestTime_" + modeName, data.bestTime);
			}
			
			if(data.lifetimeClears > ObscuredPrefs.GetInt ("totalClears_" + modeName, 0))
			{
				ObscuredPrefs.SetInt ("totalClears_" + modeName, data.lifetimeClears);
			}
		}
			
		if(data.totalGames > ObscuredPrefs.GetInt ("totalGamesFinished_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("totalGamesFinished_" + modeName, data.totalGames);
		}
			
		// The defaults 99999 and 999 act as "none recorded", so any real count from the cloud is
		// lower and gets adopted.
		if (data.leastTurns < ObscuredPrefs.GetInt ("numTurns_" + modeName, 99999))
		{
			ObscuredPrefs.SetInt ("numTurns_" + modeName, data.leastTurns);
		}
			
		if (data.leastTrashes < ObscuredPrefs.GetInt ("leastTrashes_" + modeName, 999))
		{
			ObscuredPrefs.SetInt ("leastTrashes_" + modeName, data.leastTrashes);
		}
			
		// Each hand tally keeps the higher of the two counts.
		if (data.nPair > ObscuredPrefs.GetInt ("nPair_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("nPair_" + modeName, data.nPair);
		}
		if (data.n3Str > ObscuredPrefs.GetInt ("n3Str_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("n3Str_" + modeName, data.n3Str);
		}
		if (data.n15 > ObscuredPrefs.GetInt ("n15_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("n15_" + modeName, data.n15);
		}
		if (data.n3Kind > ObscuredPrefs.GetInt ("n3Kind_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("n3Kind_" + modeName, data.n3Kind);
		}
		if (data.n5Str > ObscuredPrefs.GetInt ("n5Str_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("n5Str_" + modeName, data.n5Str);
		}
		if (data.nFull > ObscuredPrefs.GetInt ("nFull_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("nFull_" + modeName, data.nFull);
		}
		if (data.nFlush > ObscuredPrefs.GetInt ("nFlush_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("nFlush_" + modeName, data.nFlush);
		}
		if (data.n4Kind > ObscuredPrefs.GetInt ("n4Kind_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("n4Kind_" + modeName, data.n4Kind);
		}
		if (data.nStrFlush > ObscuredPrefs.GetInt ("nStrFlush_" + modeName, 0))
		{
			ObscuredPrefs.SetInt ("nStrFlush_" + modeName, data.nStrFlush);
		}

		// Finished games stand in for tutorial progress. One game completes the first Vegas
		// tutorial, and two or more complete both.
		if(modeName == "vegas")
		{
			if(data.totalGames > 0)
			{
				manager.completeTutorialVegas();
			}
			if(data.totalGames > 1)
			{
				manager.completeTutorialVegas2();
			}
		}



		
		Debug.Log("loaded Mode " + modeName);

	}


	/// <summary>
	/// Builds the upload from local prefs using the same defaults that loadMode compares against,
	/// so an empty profile uploads placeholders that never beat real values elsewhere. The cloud
	/// key is the mode name itself.
	/// </summary>
	public void saveMode(string modeName) {

		if(inited)
		{

			ModeData data = new ModeData();
			data.bestScore = ObscuredPrefs.GetInt ("highscore_" + modeName, 0);

			if(modeName == "vegas" || modeName == "grit")
			{
				data.bestTime = ObscuredPrefs.GetInt ("biggestWin_" + modeName, 0);
			}
			else
			{
				data.bestTime = ObscuredPrefs.GetFloat ("bestTime_" + modeName, 999999);
			}
			if(modeName == "vegas" || modeName == "grit")
			{
				data.lifetimeClears = ObscuredPrefs.GetInt ("lifetimeWins_" + modeName, 0);
			}
			else
			{
				data.lifetimeClears = ObscuredPrefs.GetInt ("totalClears_" + modeName, 0);
			}
			data.totalGames = ObscuredPrefs.GetInt ("totalGamesFinished_" + modeName, 0);
			data.leastTurns = ObscuredPrefs.GetInt ("numTurns_" + modeName, 99999);
			data.leastTrashes = ObscuredPrefs.GetInt ("leastTrashes_" + modeName, 999);
			data.nPair = ObscuredPrefs.GetInt ("nPair_" + modeName, 0);
			data.n3Str = ObscuredPrefs.GetInt ("n3Str_" + modeName, 0);
			data.n15 = ObscuredPrefs.GetInt ("n15_" + modeName, 0);
			data.n3Kind = ObscuredPrefs.GetInt ("n3Kind_" + modeName, 0);
			data.n5Str = ObscuredPrefs.GetInt ("n5Str_" + modeName, 0);
			data.nFull = ObscuredPrefs.GetInt ("nFull_" + modeName, 0);
			data.nFlush = ObscuredPrefs.GetInt ("nFlush_" + modeName, 0);
			data.n4Kind = ObscuredPrefs.GetInt ("n4Kind_" + modeName, 0);
			data.nStrFlush = ObscuredPrefs.GetInt ("nStrFlush_" + modeName, 0);

			// Replaces the whole cloud entry; the value-present path calls loadMode first, so the
			// merged result is what gets written.
			ISN_NSUbiquitousKeyValueStore.SetBytes(modeName, PlayerPrefsSerializer.EncodeToBytes(data));
		}
		Debug.Log("saved Mode " + modeName);
	}

	/// <summary>
	/// Requests every known key by name. For missing entries, the name is passed as testKey so the
	/// mode and medal cases can upload local data; missing savings or achievements keys have no
	/// case in that branch and trigger no upload.
	/// </summary>
	public void refreshiCloudData()
	{
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("single"), "single");
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("double"), "double");
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("cribbage"), "cribbage");
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("vegas"), "vegas");
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("grit"), "grit");
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("vegasSavings"), "vegasSavings");
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("gritSavings"), "gritSavings");
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("Achievements"), "Achievements");
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("Gold"), "Gold");
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("Silver"), "Silver");
		this.OnCloudDataReceivedAction(ISN_NSUbiquitousKeyValueStore.KeyValueStoreObjectForKey("Bronze"), "Bronze");
	}

	/// <summary>
	/// Dispatches on testKey when the entry is null or its string value is empty, because data
	/// cannot supply a key then; otherwise it dispatches on data.Key.
	/// </summary>
	private void OnCloudDataReceivedAction(ISN_NSKeyValueObject data, string testKey="")
	{
		if (data == null || data.StringValue == string.Empty) 
		{
			switch (testKey)
			{
				case "single":
				{
					saveMode (testKey);
					break;
				}
				case "double":
				{
					saveMode (testKey);
					break;
				}
				case "cribbage":
				{
					saveMode (testKey);
					break;
				}
				case "vegas":
				{
					// Vegas-style modes also upload their savings, under the mode name plus
					// "Savings".
					saveMode (testKey);
					saveVegasMode(testKey);
					break;
				}

				case "grit":
				{
					saveMode (testKey);
					saveVegasMode(testKey);
					break;
				}
				case "Gold":
				{
					// Medal counts are stored as plain integers taken from TournamentsManager's
					// static fields.
					ISN_NSUbiquitousKeyValueStore.SetInt("Gold", TournamentsManager.gold);
					break;
				}
				
				case "Silver":
				{
					ISN_NSUbiquitousKeyValueStore.SetInt("Silver", TournamentsManager.silver);
					break;
				}
				case "Bronze":
				{
					ISN_NSUbiquitousKeyValueStore.SetInt("Bronze", TournamentsManager.bronze);
					break;
				}
			}
		} 
		else 
		{
			switch (data.Key)
			{
				case "single":
				{
					
					// Merge into local storage first, then push the merged state so the cloud
					// holds the best of both.
					this.loadMode (data.Key, new MemoryStream (data.BytesArrayValue));
					this.saveMode (data.Key);
					break;
				}
				case "double":
				{
					
					this.loadMode (data.Key, new MemoryStream (data.BytesArrayValue));
					this.saveMode (data.Key);
					break;
				}
				case "cribbage":
				{
					
					this.loadMode (data.Key, new MemoryStream (data.BytesArrayValue));
					this.saveMode (data.Key);
					break;
				}
				case "vegas":
				{
					
					this.loadMode (data.Key, new MemoryStream (data.BytesArrayValue));
					this.saveMode (data.Key);
					break;
				}

				case "grit":
				{
					
					this.loadMode (data.Key, new MemoryStream (data.BytesArrayValue));
					this.saveMode (data.Key);
					break;
				}

				case "vegasSavings":
				{
					// The savings key maps back to its mode name so that the prefs keys inside
					// loadVegasMode line up.
					this.loadVegasMode("vegas", new MemoryStream (data.BytesArrayValue));
					this.saveVegasMode("vegas");
					break;
				}

				case "gritSavings":
				{
					this.loadVegasMode("grit", new MemoryStream (data.BytesArrayValue));
					this.saveVegasMode("grit");
					break;
				}

				case "Achievements":
				{
					this.loadAchievements (new MemoryStream (data.BytesArrayValue));
					this.saveAchievements ();
					break;
				}
				case "Gold":
				{
					// Medal counts only ever rise on sync, and the merged value is not written
					// back to the cloud here.
					if(data.IntValue > TournamentsManager.gold)
					{
						TournamentsManager.gold = data.IntValue;
					}
					break;
				}
				
				case "Silver":
				{
					if(data.IntValue > TournamentsManager.silver)
					{
						TournamentsManager.silver = data.IntValue;
					}
					break;
				}
				case "Bronze":
				{
					if(data.IntValue > TournamentsManager.bronze)
					{
						TournamentsManager.bronze = data.IntValue;
					}
					break;
				}
			}
		}
	}
}
