/*
 * Drives the Vegas and True Grit wagering modes on top of SiegeManager. It unlocks their menu
 * entries from saved progress, switches the game HUD between point and dollar displays, and runs a
 * bet window where the player picks one of nine wager levels. Start builds the per-level tables of
 * clear bonuses, costs and savings requirements, and updateInfoText, betUp, betDown and enterBet
 * all index them with currentWagerLevel. A bet moves from showBetWindow through betUp and betDown
 * to enterBet, which charges manager.totalVegasSavings, zeroes cashMultiplier and closes the
 * window. Saved banks, high scores, clear counts and one-time notification flags are read through
 * ObscuredPrefs.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine.SocialPlatforms;

public class VegasModeController : MonoBehaviour
{

	/// <summary>
	/// Forces the Vegas unlock in updateTeaserText regardless of saved clears or whether the teaser
	/// is still showing.
	/// </summary>
	public bool fakeVegas;
	/// <summary>
	/// Forces the True Grit unlock in updateTeaserText regardless of high score and teaser state.
	/// </summary>
	public bool fakeGrit;

    [Header("-------------------------------------------------------------")]
    [Space(4)]

    public SiegeManager manager;
	public GameObject content;
	public GameObject moveDownForVegas;
	public GameObject sidebar;
	public TextMeshPro clearBonus;
	public TextMeshPro handValues;
	public TextMeshPro tx_MainMenuCurrentBank;
	public TextMeshPro tx_MainMenuCurrentBankGrit;
	/// <summary>
	/// Multiplier that Update shows in the HUD; enterBet zeroes it and addToMultiplier accumulates
	/// onto it.
	/// </summary>
	public ObscuredFloat cashMultiplier;
	/// <summary>
	/// Index into rowClearBonus, wagerCosts and wagerRequirements, kept within 0–8 by betUp and
	/// betDown.
	/// </summary>
	public ObscuredInt currentWagerLevel;
	public ObscuredBool madeWager;
	public tk2dSprite newGameBG;
	public TextMeshPro newGameText;
	public Color newGameTextNormalColor;
	public Color newGameBGResetColor;
	public TextMeshPro[] fifties;
	public TextMeshPro[] onehundreds;
	public TextMeshPro[] onefifties;
	/// <summary>
	/// Set by showResetConfirmation and cleared by setupResetBox and reset, so a freshly shown
	/// reset box starts unconfirmed.
	/// </summary>
	public bool showingResetConfirmation;
	public TextMeshPro jackpotText;

	public GameObject betWindow;
	public TextMeshPro betValue;
	public TextMeshPro betBonus;
	public GameObject betUpButton;
	public TextMeshPro betUpButtonText;
	public tk2dSprite betUpButtonArt;
	public Button butUpButton_btn;
	public GameObject betDownButton;
	public TextMeshPro betDownButtonText;
	public tk2dSprite betDownButtonArt;
	public Button butDownButton_btn;

	public GameObject socialShareDisable;
	public Button socialShareButtonDisable;


	public GameObject mainMenuHeight;
	public GameObject TrueGritTeaser;
	public GameObject VegasModeTeaser;
	public GameObject[] pushDownForVegasMode;
	public GameObject[] pushDownForTrueGritMode;
	public GameObject VegasMode;
	public GameObject TrueGritMode;
	public TextMeshPro vegasTeaser;

	/// <summary>
	/// Resting Y of the open bet window; Start overwrites any value set in the inspector.
	/// </summary>
	public float betWindowY;


	public TextMeshPro gritModeNameText;
	public Button gritModeButton;
	/// <summary>
	/// Set once the grit bank is spent with no pending wager; after that setupMainMenuText leaves
	/// the grit bank label alone, so its "Final Bank" text stays.
	/// </summary>
	private ObscuredBool gritDead;


	/// <summary>
	/// Indexed [wager level, column]. Columns 0–2 are the pile values shown on the fifties,
	/// onehundreds and onefifties labels and in wagerInfo. Column 3 is the multiplier clear bonus
	/// shown in betBonus.
	/// </summary>
	public ObscuredFloat[,] rowClearBonus;
	/// <summary>
	/// Savings that enterBet deducts for each wager level.
	/// </summary>
	public ObscuredInt[] wagerCosts;
	/// <summary>
	/// Minimum savings betUp requires before moving to that level; the first three are low enough
	/// that an indebted bank can still bet.
	/// </summary>
	public ObscuredInt[] wagerRequirements;

	public PileBonusInfo[] wagerInfo;
	public PileBonus[] bonuses;
	public Transform scoreBox;
	public Transform multiplierBox;

	/// <summary>
	/// Limits the main-menu height adjustment in updateTeaserText to one run per controller
	/// lifetime.
	/// </summary>
	bool appliedMoveDown = false;
	void Start ()
	{
		appliedMoveDown = false;
		betWindowY = 3.581859f;
		gritDead = false;
		// reset runs before the tables below exist, so nothing it calls may read rowClearBonus,
		// wagerCosts or wagerRequirements.
		reset();
		int amount = 9;
		rowClearBonus = new ObscuredFloat[amount, 4];
		rowClearBonus [0, 0] = 0;
		rowClearBonus [0, 1] = 0.25f;
		rowClearBonus [0, 2] = 0.5f;
		rowClearBonus [0, 3] = 1.5f;

		rowClearBonus [1, 0] = 0;
		rowClearBonus [1, 1] = 0.45f;
		rowClearBonus [1, 2] = 0.75f;
		rowClearBonus [1, 3] = 4;

		rowClearBonus [2, 0] = 0;
		rowClearBonus [2, 1] = 0.65f;
		rowClearBonus [2, 2] = 1.25f;
		rowClearBonus [2, 3] = 9;

		rowClearBonus [3, 0] = 0;
		rowClearBonus [3, 1] = 2;
		rowClearBonus [3, 2] = 4;
		rowClearBonus [3, 3] = 20;

		rowClearBonus [4, 0] = 0;
		rowClearBonus [4, 1] = 2.5f;
		rowClearBonus [4, 2] = 10;
		rowClearBonus [4, 3] = 40;

		rowClearBonus [5, 0] = -40;
		rowClearBonus [5, 1] = 10;
		rowClearBonus [5, 2] = 100;
		rowClearBonus [5, 3] = 450;

		rowClearBonus [6, 0] = -100;
		rowClearBonus [6, 1] = 20;
		rowClearBonus [6, 2] = 200;
		rowClearBonus [6, 3] = 1400;

		rowClearBonus [7, 0] = -300;
		rowClearBonus [7, 1] = 40;
		rowClearBonus [7, 2] = 400;
		rowClearBonus [7, 3] = 3200;

		rowClearBonus [8, 0] = -1000;
		rowClearBonus [8, 1] = 260;
		rowClearBonus [8, 2] = 1000;
		rowClearBonus [8, 3] = 6500;

        wagerCosts = new ObscuredInt[amount];
        wagerCosts[0] = 50;
        wagerCosts[1] = 100;
        wagerCosts[2] = 200;
        wagerCosts[3] = 500;
        wagerCosts[4] = 1000;
        wagerCosts[5] = 10000;
        wagerCosts[6] = 25000;
        wagerCosts[7] = 50000;
        wagerCosts[8] = 100000;

        wagerRequirements = new ObscuredInt[amount];
        wagerRequirements[0] = -100000;
        wagerRequirements[1] = -100000;
        wagerRequirements[2] = -100000;
        wagerRequirements[3] = 1000;
        wagerRequirements[4] = 1500;
        wagerRequirements[5] = 10000;
        wagerRequirements[6] = 25000;
        wagerRequirements[7] = 50000;
        wagerRequirements[8] = 100000;


		updateTeaserText();

	}

	/// <summary>
	/// Picks a color code for the tournament streak multiplier: below 2 gives the first, exactly 5
	/// the second, and anything else (for example 2 or 3) the third.
	/// </summary>
	public string getStreakBonusColor()
	{
		/*
		 * "BE3A46"; M1
		 * "E7B25E"; M5
		 * "94B77B"; M2
		*/
		if(manager.getStreakBonusMult() < 2) return "BE3A46";
		if(manager.getStreakBonusMult() == 5) return "E7B25E";
		return "94B77B";
	}

	void Update()
	{
		// Writes only while the Vegas HUD is visible; setupHUDForVegas toggles content.
		if(content.activeSelf == true)
		{
			if(manager.getModeName() == "tournament") clearBonus.text = "<#" + getStreakBonusColor() + ">x" + manager.getStreakBonusMult();
			else
			{
				string color = string.Empty;
				// Chooses a color tag by multiplier band. For example, 0.5 gets the first tag, 1
				// the second, 2.5 or exactly 3 the last, and 3.5 no tag, so the label keeps its
				// default color.
				if(cashMultiplier < 1)
				{
					color = "<#BE3A46>";
				}
				else if(cashMultiplier == 1)
				{
					color = "<#aaaaaa>";
				}
				else if(cashMultiplier > 3)
				{
					color = string.Empty;
				}
				else
				{
					color = "<#94B77B>";
				}
				clearBonus.text = color + "x" + ((float)cashMultiplier).ToCommaStringDecimal();
			}
		}
	}

	public void setupMainMenuText()
	{
		// Banks default to 500 when nothing has been saved, matching the $500 reset amount shown
		// by setupResetBox.
		var sav = ObscuredPrefs.GetInt("vegasStateTotalSavings_vegas", 500);
		var sav_grit = ObscuredPrefs.GetInt("vegasStateTotalSavings_grit", 500);

		var highscore = ObscuredPrefs.GetInt("highscore_vegas", 0);
		var highscore_grit = ObscuredPrefs.GetInt("highscore_grit", 0);

		// Skipped once gritDead is set, so the "Final Bank" text written by updateTeaserText is
		// not overwritten.
		if((bool)gritDead == false)
		{
			if(sav_grit > 0)
			{
				tx_MainMenuCurrentBankGrit.text = "Current Bank: <#94B77B>$" + sav_grit.ToCommaString();
			}
			else if(sav_grit == 0)
			{
				tx_MainMenuCurrentBankGrit.text = "Current Bank: <#393939>$" + sav_grit.ToCommaString();
			}
			else
			{
				// Negative banks put the minus before the dollar sign, so -250 is shown as -$250.
				tx_MainMenuCurrentBankGrit.text = "Current Bank: <#5b0e15>-$" + (sav_grit * -1).ToCommaString();
			}
		}
		

		if(sav > 0)
		{
			tx_MainMenuCurrentBank.text = "Current Bank: <#94B77B>$" + sav.ToCommaString();
		}
		else if(sav == 0)
		{
			tx_MainMenuCurrentBank.text = "Current Bank: <#393939>$" + sav.ToCommaString();
		}
		else
		{
			tx_MainMenuCurrentBank.text = "Current Bank: <#BE3A46>-$" + (sav * -1).ToCommaString();
		}

		if(highscore > 0)
		{
			// The closing color tag ends the bank's color before the separator and best score are
			// appended.
			tx_MainMenuCurrentBank.text = tx_MainMenuCurrentBank.text + "</color>  <#aaaaaa>/</color>  Best: <#94B77B>$" + highscore.ToCommaString();
		}

		if(highscore_grit > 0 && (bool)gritDead == false)
		{
			tx_MainMenuCurrentBankGrit.text = tx_MainMenuCurrentBankGrit.text + "</color>  <#aaaaaa>/</color>  Best: <#94B77B>$" + highscore_grit.ToCommaString();
		}
	}

	public void reset()
	{
		// Hides the Vegas HUD and returns the panel it moved to its normal height.
		setupHUDForVegas(false);
		newGameBG.gameObject.SetActive(true);
		newGameText.text = "New Game";
		newGameText.color = newGameTextNormalColor;
		newGameBG.color = Color.white;
		manager.txt_highscore.color = manager.bonusColor;
		handValues.text =  	"150<size=70%>pts</size>\n100<size=70%>pts</size>\n90<size=70%>pts</size>\n70<size=70%>pts</size>\n50<size=70%>pts</size>\n30<size=70%>pts</size>\n20<size=70%>pts</size>\n10<size=70%>pts</size>";
		showingResetConfirmation = false;
		sidebar.transform.localPosition = sidebar.transform.localPosition.MoveYTo(0);
		// Tournament mode shows doubled pile bonuses, +100/+200/+300 instead of +50/+100/+150. In
		// wager modes, updateInfoText later replaces these with table values.
		if(manager.getModeName() == "tournament")
		{
			foreach(TextMeshPro f in fifties) f.text = "+100";
			foreach(TextMeshPro o in onehundreds) o.text = "+200";
			foreach(TextMeshPro o in onefifties) o.text = "+300";
		}
		else
		{
			foreach(TextMeshPro f in fifties) f.text = "+50";
			foreach(TextMeshPro o in onehundreds) o.text = "+100";
			foreach(TextMeshPro o in onefifties) o.text = "+150";
		}

		// Point-mode bonuses head to the score box; setupVegas sends them to the multiplier box
		// instead.
		foreach(PileBonus p in bonuses)
		{
			p.scoreLocation = scoreBox;
		}

		// Sends the bet window off screen; its completion handler also restores dynamic pile
		// spacing.
		hideBetWindow();
		foreach(HandManager m in manager.piles) m.dynamicSpacing = true;

	}

	public void updateTeaserText()
	{
		var highscore = ObscuredPrefs.GetInt("highscore_vegas", 0);

		// The active-teaser check lets the unlock run only while the teaser is still shown, so the
		// -2 shift is not repeated on later calls. fakeVegas skips that check.
		if((ObscuredPrefs.GetInt("totalClears_single", 0) >= 3 && VegasModeTeaser.activeSelf == true) || fakeVegas == true)
		{
			VegasModeTeaser.SetActive(false);

			VegasMode.SetActive(true);
			TrueGritTeaser.SetActive(true);
			foreach(GameObject push in pushDownForVegasMode)
			{
				push.transform.localPosition = push.transform.localPosition.AddYTo(-2.0f);
			}

			// Marks each statistics view for rebuilding, since the set of unlocked modes changed.
			foreach(StatisticsHandler s in manager.statistics) s.setup = false;

			// The saved flag limits the unlock notification to a single showing across sessions.
			if(ObscuredPrefs.GetInt("showedVegasNotification", 0) == 0)
			{
				manager.achievements.showUnlockedVegas();
				ObscuredPrefs.SetInt("showedVegasNotification", 1);
				ObscuredPrefs.Save();
			}


		}
		else
		{
			var clears = ObscuredPrefs.GetInt("totalClears_single", 0);
			Debug.Log(clears);
			// Uses singular wording only when one clear remains; with 0 clears the text reads "Get
			// 3 more Clears".
			if(clears == 2)
			{
				vegasTeaser.text = "Get " + (3 - clears) + " more Clear in Single Deck to Unlock<#ffffff><b> Vegas Mode";
			}
			else
			{
				vegasTeaser.text = "Get " + (3 - clears) + " more Clears in Single Deck to Unlock<#ffffff><b> Vegas Mode";
			}
		}

		// && binds tighter than ||, so this reads (score at least 800 and grit teaser shown and
		// Vegas teaser hidden) or fakeGrit. Because the Vegas unlock above hides its teaser and
		// shows the grit teaser, both modes can unlock in one call.
		if(highscore >= 800 && TrueGritTeaser.activeSelf == true && VegasModeTeaser.activeSelf == false || fakeGrit == true)
		{
			if(ObscuredPrefs.GetInt("showedGritNotification", 0) == 0)
			{
				manager.achievements.showUnlockedGrit();
				ObscuredPrefs.SetInt("showedGritNotification", 1);
				ObscuredPrefs.Save();
			}
			TrueGritTeaser.SetActive(false);
			TrueGritMode.SetActive(true);
			foreach(GameObject push in pushDownForTrueGritMode)
			{
				push.transform.localPosition = push.transform.localPosition.AddYTo(-0.5f);
			}
			manager.showTutorialGrit();

			foreach(StatisticsHandler s in manager.statistics) s.setup = false;
		}


		// Runs whenever the grit teaser is hidden, and checks whether the grit bank has run out
		// for good.
		if(TrueGritTeaser.activeSelf == false)
		{
			var sav_grit = ObscuredPrefs.GetInt("vegasStateTotalSavings_grit", 500);
			var sav1 = ObscuredPrefs.GetInt("savestate_grit", 0);
			var saveExists = ObscuredPrefs.GetInt("vegasStateExists_grit", 0);
			bool wageredOnGrit = false;
			// Only a saved game can hold a pending wager, so its madeWager flag is read from the
			// serialized state.
			if(saveExists == 1)
			{
				GameStateVegasAdditional gameState = null;
				gameState = PlayerPrefsSerializer.Load<GameStateVegasAdditional>("savestateDataVegas_grit");
				wageredOnGrit = gameState.madeWager;
			}

			if(sav_grit <= 0)
			{
				// Grit is over when the bank is at or below zero and there is either no saved game
				// or a saved game with no wager on it.
				if(sav1 == 0 || (sav1 == 1 && wageredOnGrit == false)) //Dead!
				{
					//Game was over. Can't have more wagers.
					gritModeNameText.text = "<#383838><s>True Grit Mode</s>";
					gritModeButton.behaveLikeButton = false;
					gritModeButton.enabled = false;
					gritDead = true;

					// sav_grit is at most zero here, so negating it gives the magnitude: -250 is
					// shown as -$250 and 0 as $0.
					tx_MainMenuCurrentBankGrit.text = "Final Bank: <#5b0e15>" + (sav_grit < 0 ? "-$" : "$") + (sav_grit * -1).ToCommaString();
					var highscore_grit = ObscuredPrefs.GetInt("highscore_grit", 0);
					tx_MainMenuCurrentBankGrit.text = tx_MainMenuCurrentBankGrit.text + "</color>  <#aaaaaa>/</color>  Best: <#94B77B>$" + highscore_grit.ToCommaString();
				}
			}
		}

		// Each branch sets an absolute Y chosen by device shape, whether a game has started and
		// which teasers remain. Outside tall iPhones, nothing is set while the Vegas teaser is
		// shown.
		if(appliedMoveDown == false)
		{
			appliedMoveDown = true;
			if(Platform2.isiPhoneTall())
			{
				if(manager.gameStarted == true)
				{
					if(VegasModeTeaser.activeSelf == false)
					{
						if(TrueGritTeaser.activeSelf == false)
						{
							mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(-0.98f);	
						}
						else
						{
							mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(-0.79f);	
						}
					}
					else
					{
						mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(-1.22f);	
					}
					
				}
				else
				{
					if(VegasModeTeaser.activeSelf == false)
					{
						if(TrueGritTeaser.activeSelf == false)
						{
							mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(-0.66f);
						}
						else
						{
							mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(-0.82f);	
						}
					}
					else
					{
						mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(-1.22f);
					}
				}
			}
			else
			{
				if(manager.gameStarted == true)
				{
					if(VegasModeTeaser.activeSelf == false)
					{
						if(TrueGritTeaser.activeSelf == false)
						{
							mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(0.2f);
						}
						else
						{
							mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(-0.1f);
						}
					}
				}
				else
				{
					if(VegasModeTeaser.activeSelf == false)
					{
						if(TrueGritTeaser.activeSelf == false)
						{
							mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(0.37f);
						}
						else
						{
							mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(0.1f);
						}
					}
				}
			}
			// These device adjustments are relative to the Y just set. For example, 0.37 on an
			// iPad becomes -0.78, and on an iPhone X the net change is -0.7.
			if(Platform2.isiPad())
			{
				mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(mainMenuHeight.transform.localPosition.y - 1.15f);
			}
			else if(Platform2.isiPhoneX())
			{
				mainMenuHeight.transform.localPosition = mainMenuHeight.transform.localPosition.MoveYTo(mainMenuHeight.transform.localPosition.y - 1.5f + 0.8f);
			}
		}
		

	}

	/// <summary>
	/// Switches the board into wager play; this must run after Start because updateInfoText reads
	/// rowClearBonus.
	/// </summary>
	public void setupVegas()
	{
		if(Platform2.isiPhoneTall())
		{
			sidebar.transform.localPosition = sidebar.transform.localPosition.MoveYTo(0.97f);
		}
		// Piles use fixed spacing during wager setup; hideBetWindowComplete and spreadPiles turn
		// dynamic spacing back on.
		foreach(HandManager m in manager.piles)
		{
			m.dynamicSpacing = false;
			m.cardSpacing = -1;
		}
		socialShareDisable.SetActive(false);
		socialShareButtonDisable.enabled = false;
		socialShareButtonDisable.behaveLikeButton = false;
		setupHUDForVegas(true);
		// Dollar payouts replace the point values that reset writes.
		handValues.text = "$40\n$20\n$10\n$8\n$5\n$3\n$2\n$1";
		setupResetBox();
		// True Grit hides the reset box entirely, so only Vegas offers a reset of winnings here.
		if(manager.getModeName() == "True Grit Mode")
		{
			newGameBG.gameObject.SetActive(false);
		}
		else
		{
			newGameBG.gameObject.SetActive(true);	
		}
		

		foreach(PileBonus p in bonuses)
		{
			p.scoreLocation = multiplierBox;
		}


		// Level 1 selects the $100 cost and the second row of rowClearBonus for the labels.
		currentWagerLevel = 1;
		updateInfoText();
	}

	public void setupHUDForVegas(bool show)
	{
		if(show == true)
		{
			content.SetActive(true);
			// Moves the panel down to make room for the multiplier HUD.
			moveDownForVegas.transform.localPosition = moveDownForVegas.transform.localPosition.MoveYTo(-1.6f);
		}
		else
		{
			content.SetActive(false);
			moveDownForVegas.transform.localPosition = moveDownForVegas.transform.localPosition.MoveYTo(0);
		}
	}

	/// <summary>
	/// Returns wager state to no wager at level 1, the same level setupVegas starts from.
	/// </summary>
	public void resetVegasGame()
	{
		madeWager = false;
		currentWagerLevel = 1;
	}

	public void setupResetBox()
	{
		// Mid-game the reset is offered directly; before a game starts, the text ties it to
		// watching an ad.
		if(manager.gameStarted == true)
		{
			newGameText.text = "<size=74%>Reset Vegas Total Winnings to $500";
		}
		else
		{
			newGameText.text = "<size=64%>Watch an Ad to Reset Vegas Winnings to $500";
		}	
		newGameText.color = Color.white;
		newGameBG.color = newGameBGResetColor;
		showingResetConfirmation = false;
	}

	public void showResetConfirmation()
	{
		// Second step of the reset prompt: the same styling as setupResetBox, but with the flag
		// set instead of cleared.
		newGameText.text = "<size=74%>Tap again to confirm permanent reset.";
		newGameText.color = Color.white;
		newGameBG.color = newGameBGResetColor;
		showingResetConfirmation = true;
	}

	public void addToMultiplier(float value)
	{
		cashMultiplier = cashMultiplier + value;
	}


	public void showBetWindow()
	{
		// Starts at level 0, whose cost of 50 matches the label set here.
		currentWagerLevel = 0;
		betValue.text = "BET $50";
		updateInfoText();

		// Until the overview tutorial is done, both level buttons stay dimmed and the window is
		// neither activated nor animated here.
		if(manager.doneTutorialVegasOverview == false)
		{
			setDownButtonEnabled(false);
			setUpButtonEnabled(false);
		}
		else
		{
			setDownButtonEnabled(false);
			setUpButtonEnabled(true);
			// Starts below the screen at -3 and rises to betWindowY over half a second.
			betWindow.transform.localPosition = betWindow.transform.localPosition.MoveYTo(-3.0f);
			// Cancelling first stops a pending hide tween from finishing and deactivating the
			// window after it opens.
			LeanTween.cancel(betWindow);
			LeanTween.moveLocalY(betWindow, betWindowY, 0.5f).setEase(LeanTweenType.easeOutCirc).setOnComplete(showPileValues);
			betWindow.SetActive(true);
		}
	}

	public void showPileValues()
	{
		// Staggers each entry by 0.05 s after a 0.02 s lead, so entry 3 starts at 0.17 s.
		for(int i = 0; i < wagerInfo.Length; i++)
		{
			wagerInfo[i].animationDelay = 0.02f + (i * 0.05f);
			wagerInfo[i].moveIn();
		}
	}

	public void hideBetWindow()
	{
		// Snaps to the open position first, so the slide out always starts from the same place,
		// even when the window was not shown, as when reset calls this.
		betWindow.transform.localPosition = betWindow.transform.localPosition.MoveYTo(betWindowY);
		for(int i = 0; i < wagerInfo.Length; i++)
		{
			wagerInfo[i].animationDelay = (i * 0.05f);
			wagerInfo[i].moveOut();
		}
		// The 0.4 s delay lets the staggered pile values leave before the window itself slides to
		// -3.
		LeanTween.moveLocalY(betWindow, -3.0f, 0.5f).setDelay(0.4f).setEase(LeanTweenType.easeOutCirc).setOnComplete(hideBetWindowComplete);
	}

	public void hideBetWindowComplete()
	{
		betWindow.SetActive(false);
		// The deal sound plays only when the game view is showing and a wager mode is active.
		if(manager.cameraOnGame == true)
		{
			if(manager.getModeName() == "Vegas Mode" || manager.getModeName() == "True Grit Mode")
			{
				manager.audio.PlayOneShot(manager.fx_deal[2]);	
			}
			
		}
		// Restores the spacing that setupVegas fixed and refreshes each pile's bonus display.
		foreach(HandManager p in manager.piles)
		{
			p.dynamicSpacing = true;
			p.updateBonusFor(0.5f);
		}
	}

	public void hideBetInfo()
	{
		for(int i = 0; i < wagerInfo.Length; i++)
		{
			// Unlike hideBetWindow, removes every entry at once with no stagger.
			wagerInfo[i].hideImmediately();
		}
	}

	public void enterBet()
	{
		//Here we do "BET" logic on the Siege Manager
		var cost = wagerCosts[currentWagerLevel];
		// No balance check is made, so savings can fall below zero: 30 minus a 50 bet leaves -20,
		// shown as -$20 on the menu.
		manager.totalVegasSavings = manager.totalVegasSavings - cost;
		// Each wager starts the multiplier from zero; addToMultiplier then grows it during play.
		cashMultiplier = 0.0f;
		addToMultiplier(0.0f);

		madeWager = true;
		// During the overview tutorial, the window stays open and nothing is saved.
		if(manager.doneTutorialVegasOverview == true)
		{
			manager.saveVegasState();
			hideBetWindow();
			manager.setTotalVegasSavingsText();
		}
	}

	public void spreadPiles()
	{
		foreach(HandManager p in manager.piles)
		{
			p.dynamicSpacing = true;
		}
	}

	private void betUp()
	{
		// The first raise finishes the second overview tutorial, stored through PlayerPrefs rather
		// than ObscuredPrefs.
		if(manager.doneTutorialVegasOverview2 == false)
		{
			PlayerPrefs.SetInt("doneTutorialVegasOverview2", 1);
			manager.doneTutorialVegasOverview2 = true;
			manager.tutorialVegasOverview2.SendMessage("doComplete");
		}

		// Raises only if a next level exists and savings meet its requirement. With 1,200 saved,
		// level 2 can rise to 3 (needs 1,000) but not to 4 (needs 1,500).
		if((currentWagerLevel + 1) < wagerRequirements.Length && manager.totalVegasSavings >= wagerRequirements[currentWagerLevel + 1])
		{
			currentWagerLevel = currentWagerLevel + 1;
		}

		var cost = wagerCosts[currentWagerLevel];
		betValue.text = "BET $" + ((float)cost).ToCommaStringDecimal();
		setUpButtonEnabled(false);
		// Re-checks against the new level, so the up button is lit only if another raise would
		// succeed.
		if((currentWagerLevel + 1) < wagerRequirements.Length && manager.totalVegasSavings >= wagerRequirements[currentWagerLevel + 1])
		{
			setUpButtonEnabled(true);
		}
		// After a raise there is always a lower level, so down is enabled.
		setDownButtonEnabled(true);
		updateInfoText();
	}
	private void betDown()
	{
		// Level 0 is the floor; pressing down there only refreshes the display.
		if((currentWagerLevel - 1) >= 0)
		{
			currentWagerLevel = currentWagerLevel - 1;
		}

		var cost = wagerCosts[currentWagerLevel];
		betValue.text = "BET $" + ((float)cost).ToCommaStringDecimal();
		setDownButtonEnabled(false);
		if((currentWagerLevel - 1) >= 0)
		{
			setDownButtonEnabled(true);
		}
		// Up is re-enabled unconditionally after a lowering.
		setUpButtonEnabled(true);
		updateInfoText();
	}
	private void setDownButtonEnabled(bool enabled)
	{
		if(enabled == true)
		{
			betDownButtonArt.color = Color.white;
			betDownButtonText.color = Color.white;
		}
		else
		{
			// Disabled buttons are drawn at 25% opacity, and the Button component is switched off
			// as well.
			var color = Color.white;
			color.a = 0.25f;
			betDownButtonArt.color = color;
			betDownButtonText.color = color;
		}
		butDownButton_btn.enabled = enabled;
	}
	private void setUpButtonEnabled(bool enabled)
	{
		if(enabled == true)
		{
			betUpButtonArt.color = Color.white;
			betUpButtonText.color = Color.white;
		}
		else
		{
			var color = Color.white;
			color.a = 0.25f;
			betUpButtonArt.color = color;
			betUpButtonText.color = color;
		}
		butUpButton_btn.enabled = enabled;
	}

	public void updateInfoText()
	{
		// Column 3 of the current level is the multiplier clear bonus, for example 1.5 at level 0
		// and 6500 at level 8.
		betBonus.text = "Multiplier Clear Bonus: <#FCCD32>+" + ((float)rowClearBonus[currentWagerLevel, 3]).ToCommaStringDecimal();

		for(int i = 0; i < wagerInfo.Length; i++)
		{
			wagerInfo[i].animationDelay = i * 0.03f;
			// Maps entries in threes to columns: entries 0–2 show column 2, 3–5 show column 1 and
			// 6–8 show column 0. A tenth entry would give column -1, so wagerInfo holds at most
			// nine.
			int row = 2 - Mathf.FloorToInt(i/3);

			// Values at or above zero get a plus sign and one of three color tags by size (above
			// 1, above 0, or zero). For example, level 0 column 2 shows +0.5 with the middle tag.
			if(rowClearBonus[currentWagerLevel, row] >= 0)
			{
				if(rowClearBonus[currentWagerLevel, row] > 1)
				{
					wagerInfo[i].swapText("+<#FCCD32>" + ((float)rowClearBonus[currentWagerLevel, row]).ToCommaStringDecimal());
				}
				else if(rowClearBonus[currentWagerLevel, row] > 0)
				{
					wagerInfo[i].swapText("+<#94B77B>" + ((float)rowClearBonus[currentWagerLevel, row]).ToCommaStringDecimal());
				}
				else
				{
					wagerInfo[i].swapText("+<#BE3A46>" + ((float)rowClearBonus[currentWagerLevel, row]).ToCommaStringDecimal());
				}
				
			}
			else
			{
				if(rowClearBonus[currentWagerLevel, row] > 1)
				{
					wagerInfo[i].swapText("-<#FCCD32>" + ((float)rowClearBonus[currentWagerLevel, row] * -1).ToCommaStringDecimal());
				}
				else if(rowClearBonus[currentWagerLevel, row] > 0)
				{
					wagerInfo[i].swapText("-<#94B77B>" + ((float)rowClearBonus[currentWagerLevel, row] * -1).ToCommaStringDecimal());
				}
				else
				{
					wagerInfo[i].swapText("-<#BE3A46>" + ((float)rowClearBonus[currentWagerLevel, row] * -1).ToCommaStringDecimal());
				}
				
			}

			// Columns 0, 1 and 2 overwrite the pile-value labels that reset set. At level 5, the
			// fifties show -40, onehundreds +10 and onefifties +100.
			if(rowClearBonus[currentWagerLevel, 0] >= 0)
			{
				foreach(TextMeshPro f in fifties) f.text = "+" + ((float)rowClearBonus[currentWagerLevel, 0]).ToCommaStringDecimal();
			}
			else
			{
				foreach(TextMeshPro f in fifties) f.text = "-" + ((float)rowClearBonus[currentWagerLevel, 0] * -1).ToCommaStringDecimal();
			}

			if(rowClearBonus[currentWagerLevel, 1] >= 0)
			{
				foreach(TextMeshPro f in onehundreds) f.text = "+" + ((float)rowClearBonus[currentWagerLevel, 1]).ToCommaStringDecimal();
			}
			else
			{
				foreach(TextMeshPro f in onehundreds) f.text = "-" + ((float)rowClearBonus[currentWagerLevel, 1] * -1).ToCommaStringDecimal();
			}

			if(rowClearBonus[currentWagerLevel, 2] >= 0)
			{
				foreach(TextMeshPro f in onefifties) f.text = "+" + ((float)rowClearBonus[currentWagerLevel, 2]).ToCommaStringDecimal();
			}
			else
			{
				foreach(TextMeshPro f in onefifties) f.text = "-" + ((float)rowClearBonus[currentWagerLevel, 2] * -1).ToCommaStringDecimal();
			}
		}
	}
}
