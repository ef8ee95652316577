/*
 * Runs a nine-pile card game as a scene-wide singleton. It deals from a deck, lets the player
 * build a hand from pile top cards, and scores or trashes that hand. It also saves and restores
 * each mode's game, records statistics and achievements, and talks to Google Play Games and Game
 * Center. Control enters through the goto* methods, which set modeName and tryAgainTarget and
 * clear the table. They then either restore a save with loadState or slide the camera down and
 * call a newGame* method. Each newGame* method hands a startGame* callback to adHandler, and that
 * callback calls dealGame and then setupGameDefaults. During play, addCardToHand,
 * removeCardFromHand and cashIn all funnel through checkPayout. After a second with no action,
 * Update calls checkForHands, which spots game over and starts endGameIn. Every stored key ends in
 * modeName, so modeName must be set before any load, save or deal.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Library.Scripts.Managers;
using Library.Scripts.Utils;
using Prime31;
using SA.iOS.GameKit;
using SA.Foundation.Templates;
using System;
using System.Collections;
using System.Collections.Generic;
using PridaLia;
using Tournament.Scripts.LocalHighscoreData;
using Tournament.Scripts.LocalHighscoreData.iOS;
using Library.Scripts.UI.Displays;
using VELBEZO;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using GooglePlayGames.BasicApi;
using Noodle.Gdpr;
using Noodle.Gdpr.UI;

/// <summary>
/// Derives from Singleton&lt;SiegeManager&gt;, so other scripts reach this one instance. Awake must
/// call base.Awake for that registration to happen.
/// </summary>
public class SiegeManager : Singleton<SiegeManager> {

	[Header("-------------------------------------------------------------")]
	[Space(4)]
	public VegasModeController	VegasManager;

	[Header("-------------------------------------------------------------")]
	[Space(4)]
	public AudioMixerGroup audioGroup;
	public FallingCardManager fallingCardManager;
	public UnlockManager unlockManager;
	public iCloudHandler cloudDataManager;
	/// <summary>
	/// Slid vertically between y = 21.8, where the main menu is in view, and y = 0, where the table
	/// is in view. Start, moveCameraDown and moveCameraUp all rely on those two values.
	/// </summary>
	public GameObject camera;
	public GameObject background;
	public GameObject mainMenu;
	public GameObject optionsMenu;
	public GameObject seededMenu;
	public GameObject sideBar;
	public GameOverManager gameOverManager;
	public PauseMenuManager pauseMenuManager;
	public SeededDeckSetManager seededManager;
	public AchievementHandler achievements;
	public AdHandler adHandler;
	public TextMeshPro txt_score;
	public TextMeshPro txt_highscore;
	public TextMeshPro txt_hand;
	public TextMeshPro txt_mode;
	public TextMeshPro GO_gameStyleText;
	public TextMeshPro GO_scoreText;
	public TextMeshPro GO_timeText;
	public TextMeshPro GO_totalClearText;
	/// <summary>
	/// One of two trash icons. Both sit at trashInPosition while trashes are available and at
	/// trashOutPosition when used; this one stays in only while ditchesRemaining is above 1.
	/// </summary>
	public GameObject trashReusable;
	/// <summary>
	/// The second trash icon. It stays at trashInPosition while ditchesRemaining is above 0 and is
	/// the last one to slide out.
	/// </summary>
	public GameObject trash;
	public GameObject newGameButton;

	public MovableButton cashInButton;

	/// <summary>
	/// Number of trashes left, from 0 to 2. setupGameDefaults sets it to 2, a trash in cashIn
	/// lowers it by 1, and each scored hand raises it back by one step up to 2.
	/// </summary>
	public ObscuredInt ditchesRemaining;
	/// <summary>
	/// Set in cashIn when a hand is scored while no trash was left, which brings one trash back.
	/// </summary>
	public bool doubleDitched;

	/// <summary>
	/// True only while a game is on the table and accepting input. clearOldGame and
	/// clearOldGameAnimated do nothing unless it is set, and saveState only writes while it is set.
	/// </summary>
	public bool gameReady = false;
	bool playDeal = true;

	public Color bonusColor;
	public Color trashColor;
	public Color scoreColor;
	public Color noColor;

	public Color posVegas;
	public Color negVegas;
	public Color zeroVegas;

	public Transform dealPoint;

	public CardDeck Deck;
	/// <summary>
	/// Expected to hold nine piles. init places them in a three-by-three grid, loadState maps saved
	/// names "Pile 0" to "Pile 8" to these indices, and topCards is sized to match.
	/// </summary>
	public HandManager[] piles;
	/// <summary>
	/// Holds the single bonus card. Its suit is copied into bonusSuit when dealCardDefToPile places
	/// it with row -1.
	/// </summary>
	public HandManager bonusCard;
	public HandManager trashPile;
	public HandManager scoringHand;
	BestHandFinder bestHandFinder;
	/// <summary>
	/// Set after any deal or cash-in; Update then runs checkForHands once, after one idle second,
	/// and checkForHands clears the flag.
	/// </summary>
	bool haventUpdatedHandCheck;
	/// <summary>
	/// Scratch array refilled by checkForHands with each pile's top card, or null for an empty
	/// pile, in pile order.
	/// </summary>
	CardInfo[] topCards;
	PayoutTable payoutTable;
	/// <summary>
	/// Suit of the current bonus card. checkPayout passes it to checkHandForSuit to decide whether
	/// a hand pays double.
	/// </summary>
	public int bonusSuit;

	/// <summary>
	/// The mode name constants are used both as suffixes on every ObscuredPrefs key and as
	/// leaderboard selectors. The tournament mode is spelled as the literal "tournament" throughout
	/// instead.
	/// </summary>
	public const string doubleSeededModeName = "doubleSeeded";
	public const string singleSeededModeName = "singleSeeded";
	public const string doubleModeName = "double";
	public const string vegasModeName = "vegas";
	public const string gritModeName = "grit";
	public const string singleModeName = "single";
	public const string cribbageModeName = "cribbage";

	/// <summary>
	/// Real score of the current game. In Vegas and Grit the on-screen figure, showScore, counts up
	/// towards it in Update.
	/// </summary>
	public ObscuredInt score;
	int showScore;
	int highscore;

	/// <summary>
	/// Local x positions the trash icons tween between when they become available or used.
	/// </summary>
	float trashInPosition = 5.56f;
	float trashOutPosition = 7.5f;

	/// <summary>
	/// Index of the card back design, kept in the range 0 to 24 by nextCardBackground and
	/// prevCardBackground. A separate value is kept for night mode.
	/// </summary>
	public ObscuredInt cardBGPattern = 0;

	public bool twitterShare = true;

	/// <summary>
	/// Vegas or Grit bank, loaded per mode with a default of 500. It is changed by winnings in
	/// endGameIn and shown by setTotalVegasSavingsText.
	/// </summary>
	public ObscuredInt totalVegasSavings;

	#region Vegas Setup
	/// <summary>
	/// Points the currently selected hand would earn, recomputed by checkPayout on every change;
	/// cashIn adds it to score outside Vegas and Grit.
	/// </summary>
	int haul;
	public ObscuredInt totalClears;
	ObscuredInt totalGamesStarted;
	ObscuredInt totalGamesFinished;
	/// <summary>
	/// Despite the name, endGameIn adds each finished game's score to this value, so it holds a
	/// running sum per mode.
	/// </summary>
	ObscuredInt avgScore;
	/// <summary>
	/// Fewest trashes used in any table clear for the mode. It defaults to 999 so that the first
	/// clear sets it.
	/// </summary>
	ObscuredInt leastTrashes;
	ObscuredInt numTrashes;
	public ObscuredInt biggestWin;
	public ObscuredInt lifetimeWins;
	/// <summary>
	/// The counters from here to nStrFlush count hand types within one game. endGameIn adds the
	/// stored lifetime totals to them before writing them back.
	/// </summary>
	ObscuredInt numTurns;
	ObscuredInt nPair;
	ObscuredInt n3Str;
	ObscuredInt n15;
	ObscuredInt n3Kind;
	ObscuredInt n5Str;
	ObscuredInt nFull;
	ObscuredInt nFlush;
	ObscuredInt n4Kind;
	ObscuredInt nStrFlush;

	/// <summary>
	/// Elapsed play time in seconds; -1 means the game has not started. cashIn sets it to 0 on the
	/// first action, and Update then advances it while the game is unpaused and not over.
	/// </summary>
	public ObscuredFloat time;
	/// <summary>
	/// Best clear time for the mode. The default of 999999 marks that no time has been set, and
	/// checkThatBestScoresAreSubmitted uses it to skip the time leaderboard.
	/// </summary>
	public ObscuredFloat bestTime;
	#endregion

	/// <summary>
	/// Tournament streak; each cash-in adds one and a one-card trash resets it to 0.
	/// getStreakBonusMult turns it into a multiplier from 1 to 5.
	/// </summary>
	public int streakBonus;

	/// <summary>
	/// Current mode, used as the suffix for all saved keys. It is null until the first goto* or
	/// startGame* call sets it.
	/// </summary>
	ObscuredString modeName;

	#region Audio
	/// <summary>
	/// Set after init has created the AudioSource and loaded the clips. Every playSND_* method
	/// checks it first, because the clips are null before then.
	/// </summary>
	bool inited = false;
	/// <summary>
	/// Whether the selected hand contains the bonus suit. checkPayout sets it, and
	/// reColorSelections and cashIn read it.
	/// </summary>
	bool handIncludesBonus;
	AudioClip fx_score, fx_trash, fx_select, fx_select2, fx_select3, fx_deselect;
	public AudioClip fx_select4;
	public AudioClip[] fx_deal;
	/// <summary>
	/// Track which hand sizes have been seen since the selection was last empty, so that the
	/// three-card sound rises in pitch only after a two-card hand.
	/// </summary>
	bool scoredA2, scoredA3, scoredA45;
	public AudioClip pileComplete;
	public AudioSource audio;
	#endregion

	public GameObject cardPrefab;

	/// <summary>
	/// Time.time of the first cash-in. dealGame sets it to -1 and cashIn fills it on the first
	/// action.
	/// </summary>
	float gameStartTime;

	/// <summary>
	/// Time.time of the last cash-in or bonus-card deal; Update waits one second past it before
	/// checking for hands.
	/// </summary>
	float lastActionTime;

	#region Tutorial
	public bool showingTutorial = false;
	public bool handListOpen = false;
	public bool doneTutorialCards = false;
	bool doingIntroTutorial = false;
	public bool doneTutorialTryIt = false;
	bool doneTutorialBonus = false;
	bool doneTutorialTrash = false;
	bool executedTutorialTrash = false;
	bool doneTutorialTrashPost = false;
	bool doneTutorialPilesClear = false;
	bool doneTutorialCribbage = false;
	bool doneTutorialGrit = false;
	public bool doneTutorialVegasOverview = false;
	public bool doneTutorialVegasOverview2 = false;
	bool doneTutorialVegasJackpot = false;
	public bool doneTutorialVegasHandRequirement = false;

	public bool doneTutorialVegasZero = false;
	public bool doneTutorialInsta = false;
	public bool doneTutorial5CardBonus = false;

	public TutorialStep tutorialCards;
	public TutorialStep tutorialTryIt;
	public TutorialStep tutorialBonus;
	public TutorialStep tutorialTrash;
	public TutorialStep tutorialTrashPost;
	public TutorialStep tutorialPilesClear;
	public TutorialStep tutorialCribbage;
	public TutorialStep tutorialComplete;
	public TutorialStep tutorialGrit;
	public TutorialStep tutorialVegasOverview;
	public TutorialStep tutorialVegasOverviewCard2;
	public TutorialStep tutorialVegasHandRequirement;
	public TutorialStep tutorialVegasJackpot;
	public TutorialStep tutorialVegasOverview2;

	public TutorialStep tutorialVegasZero;
	public TutorialStep tutorialInsta;
	public TutorialStep tutorial5CardBonus;
	#endregion

	#region iOS GC

	/// <summary>
	/// Reset to 10000 by Start, resetTutorial and moveCameraUp. addCardToHand adds 0.5 to it, and
	/// cashIn sets it to Time.time plus 10.
	/// </summary>
	public float waitTimeForHintsTutorial;

	/// <summary>
	/// Static events raised by the Google Play authentication callbacks and by sign-out. Start
	/// subscribes the local handlers to them.
	/// </summary>
	public static authenticationSucceededEventDelegate authenticationSucceededEvent;
	public static authenticationFailedEventDelegate authenticationFailedEvent;
	public static userSignedOutEventDelegate userSignedOutEvent;
	public static submitScoreSucceededEventDelegate submitScoreSucceededEvent;
	public static submitScoreFailedEventDelegate submitScoreFailedEvent;
	public static onLoadScoresSuccessDelegate onLoadScoresSuccess;
	public static onLoadScoresFailureDelegate onLoadScoresFailure;

	/// <summary>
	/// Action run when an animated clear finishes. Each goto* sets it to the mode's newGame*
	/// method; tryAgain and endGameIn may replace it with moveCameraUp to return to the menu
	/// instead.
	/// </summary>
	Action tryAgainTarget;
	/// <summary>
	/// enableGamecenterButtons shows gcButtons once a game has been started and shows gcBackup
	/// otherwise. disableGamecenterButtons hides both sets.
	/// </summary>
	public GameObject[] gcButtons;
	public GameObject[] gcBackup;
	/// <summary>
	/// Set when Start is skipping authentication during the intro tutorial, so that the next
	/// moveCameraUp authenticates once.
	/// </summary>
	bool initGamecenterLater;
	#endregion

	#region Statistics
	public StatisticsHandler[] statistics;
	#endregion

	#region Option
	[HideInInspector]public bool loggedIntoGamecenter;
	public bool nightMode;
	public GameObject privacyButtonInMenu;
	public TextMeshPro tx_nightModeValue;
	public TextMeshPro tx_lowMotionValue;
	public TextMeshPro tx_conserveBatteryValue;
	public TextMeshPro tx_socialNetwork;

	public tk2dSprite[] socialShareButtons;

	public tk2dSprite handInfoBG;
	public TextMeshPro handListButton;
	public TextMeshPro tryAgainButton;

	[SerializeField]
	private bool m_cameraOnGame;
	/// <summary>
	/// Whether the camera is on the table. The setter also blocks tournament popups while it is
	/// true, so it must be assigned through the property rather than the backing field.
	/// </summary>
	public bool cameraOnGame
	{
		get
		{
			return m_cameraOnGame;
		}
		private set {
			m_cameraOnGame = value;
			NotificationsManager.Instance.allowTournamentPopups = !m_cameraOnGame;
		}
	}

	[SerializeField] private TournamentsPanel m_tournamentsPanel;
	private TournamentsPanel tournamentsPanel {
		get { return m_tournamentsPanel; }
	}
	[SerializeField] private HighscorePanel m_highScorePanel;
	public HighscorePanel highScorePanel {
		get { return m_highScorePanel; }
	}
	#endregion

	#region Tutorial
	public TutorialIndicator i_bounus, i_trashes, i_jackpot;
	#endregion

	/// <summary>
	/// Total cards left in all piles, computed by checkForHands. A value of 0 means the table was
	/// cleared, which endGameIn treats as a win.
	/// </summary>
	public int tCards;

	//Bool to pause game
	public bool paused = false;
	//Obscured bool that starts off as false unless its Prefs bool in Start is true
	public ObscuredBool gameStarted;

	/// <summary>
	/// Value of the last card trashed onto an equal card, used for a repeated-trash achievement; -1
	/// means none.
	/// </summary>
	public int lastTrashedCard;

	public AnimationCurve clearCardsCurve;
	public tk2dSprite audioSliderCardback;

	//Overlay for the Main Menu button that becomes visible when you start a game.
	public tk2dSprite gameMainMenuButtonOverlay;

	//Low Motion mode
	public bool lowMotion = false;

	//Random quit button that for some reason is always resized regardless of trying to not resize it.
	public Transform hackyQuitTransformFix;

	public VegasModeController vegasManager;

	//For setting up the vegas mode when you first go to the game.
	bool justStartedNewGame;

	//Low Battery mode
	bool conserveBattery;

	//Bool that shows the Options menu was open.
	bool showingOptions = false;

	#region SeededMode
	/// <summary>
	/// Deck seed for the seeded modes. Labels show seed + 1 for single decks and seed - 10000 + 1
	/// for double decks, so seed 10003 displays as #4.
	/// </summary>
	public int seed;
	/// <summary>
	/// Id of the tournament in play. moveCameraUp uses it to show the tournament panel and then
	/// empties it.
	/// </summary>
	public string tournamentId;
	#endregion

	//Tutorial for when the game user has already purchased the In-App
	bool doneTutorialAlreadyPurchased = false;
	TutorialStep tutorialAlreadyPurchased;

	/// <summary>
	/// Sets up the singleton before any other script asks for it, then calls LeanTween.init with a
	/// capacity of 800 before any tween starts.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		LeanTween.init(800);
	}

	/// <summary>
	/// The approvedGamecenter preference defaults to 10, meaning it has never been set. On that
	/// first call it is set to 0 but authentication still runs. A stored 0 skips authentication,
	/// while the 1 that OnAuthFinished stores after a success makes later calls authenticate again.
	/// </summary>
	void initGamecenter()
	{
		int appIDCheck = PlayerPrefs.GetInt("approvedGamecenter", 10);
		if (appIDCheck > 0)
		{
			if (appIDCheck == 10)
			{
				PlayerPrefs.SetInt("approvedGamecenter", 0);
				PlayerPrefs.Save();
			}
			TournamentsManager.Instance.authenticateGameCenter();
		}
	}

	/// <summary>
	/// Reports an integer score to a Game Center leaderboard through ISN_GKScore. The callback only
	/// logs success or the error code and message.
	/// </summary>
	public void gamecenterReportScore(int score, string leaderboard)
	{
		var gkScore = new ISN_GKScore(leaderboard);

		gkScore.Value = score;

		gkScore.Report((result) => {
			if(result.IsSucceeded) {
				Debug.Log ("Score Report Success");
			} else {
				Debug.Log("Score Report failed! Code: " + result.Error.Code + " Message: " + result.Error.Message);
			}
		});
	}

	/// <summary>
	/// Time overload, sending hundredths of a second. For example, 12.345 times 100 floors to 1234.
	/// </summary>
	public void gamecenterReportScore(float score, string leaderboard)
	{
		gamecenterReportScore(Mathf.FloorToInt(score *100f), leaderboard);
	}

	/// <summary>
	/// Always reports the achievement as 100 percent complete, so partial progress cannot be sent
	/// through here.
	/// </summary>
	public void gamecenterReportAchievement(string achievementName)
	{
		var achievement = new ISN_GKAchievement(achievementName);
		achievement.PercentComplete = 100;
		achievement.Report((result) => {
			if(result.IsSucceeded) {
				Debug.Log ("Achievement reported");
			} else {
				Debug.Log("Achievement report failed! Code: " + result.Error.Code + " Message: " + result.Error.Message);
			}
		});
	}

	/// <summary>
	/// Sets up the menu and options on launch. It then either shows the main menu for returning
	/// players or starts the intro tutorial for first-time players.
	/// </summary>
	void Start () {
		// The overlay over the in-game menu button starts invisible; moveCameraDown later fades it
		// to about 0.196 alpha.
		gameMainMenuButtonOverlay.color = gameMainMenuButtonOverlay.color.NewAlpha(0f);

		HapticFeedbackIOS.initSelectionFeedback();
		HapticFeedbackIOS.initNotificationFeedback();
		HapticFeedbackIOS.initImpactFeedback(2);

		// OnAuthFinished runs whenever the tournament manager finishes its Game Center login.
		TournamentsManager.Instance.gameCenterAuthFinished += OnAuthFinished;

		// Starts paused and not ready because no cards exist yet; a deal or load sets these flags
		// later.
		cameraOnGame = false;
		paused = true;
		gameReady = false;
		waitTimeForHintsTutorial = 10000f;
		showingTutorial = false;
		handListOpen = false;

		nightMode = PlayerPrefs.GetInt ("nightMode", 0) == 0 ? false : true;
		setNightMode (nightMode);

		// The Google Play option label is looked up by object name, so renaming that object breaks
		// every place that sets its text.
		var googlePlayObject = GameObject.Find("GooglePlayOptionText");
		var googleText = googlePlayObject.GetComponent<TextMeshPro>();

		lowMotion = PlayerPrefs.GetInt ("lowMotion", 0) == 0 ? false : true;
		setLowMotion(lowMotion);

		twitterShare = PlayerPrefs.GetInt ("twitterShare", 1) == 0 ? false : true;

		// Google sign-in is attempted unless noGooglePlay was stored as 1, which happens after a
		// sign-out or a failed authentication.
		bool useGamecenter = (PlayerPrefs.GetInt ("noGooglePlay", 0) == 0 ? true : false);

		conserveBattery = PlayerPrefs.GetInt ("conserveBattery", 0) == 0 ? false : true;
		setConserveBattery(conserveBattery);

		loggedIntoGamecenter = false;

		// Analytics and ads start inside the consent callback, so they begin only after the GDPR
		// answer is known. Flurry gets a session only when tracking is allowed.
		GdprConsentPopupWindow.ShowIfRequired (trackingAllowed =>
			{
				if(trackingAllowed)
				{
					FlurryAnalytics.startSession ("YOUR_FLURRY_API_KEY");
				}
				Heyzap.HeyzapAds.SetGdprConsent (trackingAllowed);
				adHandler.init();
				NoodleNewsClient.StartSession ("google", !trackingAllowed);

				privacyButtonInMenu.SetActive (Gdpr.IsGdprApplicable);
			});


		// Wires the static authentication and score events to this instance's handlers. The
		// sign-in code in Start, moveCameraUp and toggleGooglePlaySignIn raises them.
		authenticationSucceededEvent += new authenticationSucceededEventDelegate(onGoogleAuthenticationSuccess);
		authenticationFailedEvent += new authenticationFailedEventDelegate(onGoogleAuthenticationFailure);
		userSignedOutEvent += new userSignedOutEventDelegate(userSignedOut);
		submitScoreSucceededEvent += new submitScoreSucceededEventDelegate(onSubmitScoreSucceeded);
		submitScoreFailedEvent += new submitScoreFailedEventDelegate(onSubmitScoreFailure);

		// setMenuAnchors only reads and logs the aspect ratio.
		setMenuAnchors();

		StartCoroutine (checkNoodleNewsPopUps ());

		// gameStarted becomes true only if a previous session stored gameStarted = 1.
		// enableGamecenterButtons uses it to choose which button set to show.
		gameStarted = false;

		//Test for already playing the game...
		if (ObscuredPrefs.GetInt ("gameStarted", 0) == 1) {
			gameStarted = true;
		}

		// Day and night card backs are stored separately; night defaults to design 9 and day to
		// design 0.
		if (nightMode) {
			cardBGPattern = ObscuredPrefs.GetInt ("cardBackgroundNight", 9);
		} else {
			cardBGPattern = ObscuredPrefs.GetInt ("cardBackground", 0);
		}

		// The card back preview's sprite is found by the name "cardBack" plus the index, so design
		// 7 looks up "cardBack7".
		audioSliderCardback.SetSprite (audioSliderCardback.GetSpriteIdByName ("cardBack" + cardBGPattern));

		//Set up tutorial variables for game
		executedTutorialTrash = Convert.ToBoolean(PlayerPrefs.GetInt("executedTutorialTrash", 0));
		doneTutorialCards = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialCards", 0));
		doneTutorialTryIt = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialTryIt", 0));
		doneTutorialBonus = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialBonus", 0));
		doneTutorialTrash = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialTrash", 0));
		doneTutorialTrashPost = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialTrashPost", 0));
		doneTutorialPilesClear = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialPilesClear", 0));
		doneTutorialCribbage = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialCribbage", 0));
		doneTutorialVegasJackpot = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialVegasJackpot", 0));
		doneTutorialVegasOverview = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialVegasOverview", 0));
		doneTutorialVegasOverview2 = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialVegasOverview2", 0));
		doneTutorialVegasHandRequirement = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialVegasHandRequirement", 0));

		doneTutorialInsta = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialInsta", 0));
		doneTutorial5CardBonus = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorial5CardBonus", 0));
		doneTutorialVegasZero = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialVegasZero", 0));
		doneTutorialGrit = Convert.ToBoolean(PlayerPrefs.GetInt("doneTutorialGrit", 0));



		// unlockManager must be initialised before vegasManager builds the menu and teaser text.
		unlockManager.init();
		vegasManager.setupMainMenuText();
		vegasManager.updateTeaserText();

		doingIntroTutorial = false;

		//Check if they've made it past the tutorial.. if so, we can wait until they're back in the main menu before initing google but, if not we have to do it now for the very first cards you draw
		if (doneTutorialCards) {
			initGamecenterLater = false;
			if(useGamecenter)
			{
				GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) => {
					if (success) {
						if (authenticationSucceededEvent != null) {
							authenticationSucceededEvent.Invoke(GooglePlayGames.PlayGamesPlatform.Instance.GetUserId());
						}
					}
					else {
						if (authenticationFailedEvent != null) {
							authenticationFailedEvent.Invoke(string.Empty);
						}
					}
				});

			}
			else
			{
				googleText.text = "SIGN IN";
			}

			// Places the camera on the menu at y = 21.8 and the sidebar at x = 4, the same values
			// moveCameraUp tweens to.
			var campos = camera.transform.position;
			campos.y = 21.8f;
			camera.transform.position = campos;
			var sidebarPos = sideBar.transform.localPosition;
			sidebarPos.x = 4f;
			sideBar.transform.localPosition = sidebarPos;
			GamesOverlayManager.SetVisible(true);

			fallingCardManager.init();
		}
		else {
			// Intro path: the camera is parked at x = -13, y = 0, to the side of the table;
			// dealGame later slides it to x = 0 while doingIntroTutorial is set.
			doingIntroTutorial = true;
			tryAgainTarget = new Action (newGameSingle);
			initGamecenterLater = true;
			var campos = camera.transform.position;
			campos.y = 0f;
			campos.x = -13f;
			camera.transform.position = campos;
			var sidebarPos = sideBar.transform.localPosition;
			sidebarPos.x = -1.05f;
			sideBar.transform.localPosition = sidebarPos;

			fallingCardManager.init();
			// Falling cards are paused at once because the tutorial game starts on the table
			// instead of the menu.
			fallingCardManager.pause();

			// The 0.1 second delay lets the rest of startup finish, including Update's first call
			// to init, before the tutorial deals.
			StartCoroutine (launchFunctionIn (.1f, startIntroTutorial));
		}
	}

	/// <summary>
	/// Waits two seconds after startup, then shows any push campaign and, if one is pending, a
	/// creative.
	/// </summary>
	IEnumerator checkNoodleNewsPopUps()
	{
		yield return new WaitForSeconds (2f);
		Debug.Log ("[Zalmevel] SHOWING STUFF");
		NoodleNewsClient.ShowPushCampaign ();
		if (NoodleNewsClient.HasPendingCreative ()) {
			Debug.Log ("[Zalmevel] we has creative");
			NoodleNewsClient.ShowCreative ();
		}
	}

	/// <summary>
	/// Reopens the consent popup from the privacy button; the empty callback means a new answer
	/// does not restart any services here.
	/// </summary>
	public void privacyPressed()
	{
		GdprConsentPopupWindow.Show ((trackingAllowed) => {});
	}

	private void setMenuAnchors()
	{
		AspectRatio aspectRatio = AspectRatios.GetAspectRatio ();
		Debug.Log ("[Zalmevel] ASPECT RATIO: " + aspectRatio);
	}

	public void openMoreGames()
	{
		NoodleNewsClient.ShowMoreGames();
	}

	private void onSubmitScoreFailure (string leaderboardId, string error) {
		Debug.Log ("[Zalmevel] Error submitting score to " + leaderboardId + ": " + error);
	}

	private void onSubmitScoreSucceeded (string leaderboardId, Dictionary<string, object> data) {
		Debug.Log ("[Zalmevel] Successfully submitted score to " + leaderboardId);
	}

	/// <summary>
	/// Handles sign-out. It clears the logged-in flag, hides all leaderboard buttons and relabels
	/// the option "SIGN IN". It also stores noGooglePlay = 1 so later launches do not sign in on
	/// their own.
	/// </summary>
	private void userSignedOut()
	{
		GamecenterHandler.Instance.setLoggedIntoGamecenter(false);
		var googlePlayObject = GameObject.Find("GooglePlayOptionText");
		var googleText = googlePlayObject.GetComponent<TextMeshPro>();
		disableGamecenterButtons();
		googleText.text = "SIGN IN";
		PlayerPrefs.SetInt("noGooglePlay", 1);
	}

	/// <summary>
	/// After a Google sign-in, resubmits every mode's stored best values and achievements, then
	/// shows the leaderboard buttons.
	/// </summary>
	private void onGoogleAuthenticationSuccess (string userID) {
		GamecenterHandler.Instance.setLoggedIntoGamecenter(true);
		Debug.Log ("[Zalmevel] Google initialization succeeded. User: " + userID);
		checkAllScoresSubmitted();
		enableGamecenterButtons();
	}

	/// <summary>
	/// A failed sign-in stores noGooglePlay = 1, so Start will not try again automatically on the
	/// next launch.
	/// </summary>
	private void onGoogleAuthenticationFailure (string error) {
		Debug.Log ("[Zalmevel] Google initialization failed: " + error);
		PlayerPrefs.SetInt("noGooglePlay", 1);
	}

	/// <summary>
	/// Starts the first-run tutorial game in single mode, at this point modeName is still null.
	/// newGameSingle therefore takes its adHandler.insert branch, since the score &lt; 100 shortcut
	/// only applies once modeName is single.
	/// </summary>
	void startIntroTutorial()
	{
		gameMainMenuButtonOverlay.color = gameMainMenuButtonOverlay.color.NewAlpha(0.19607843f);
		doingIntroTutorial = true;

		tryAgainTarget = new Action (newGameSingle);
		initGamecenterLater = true;
		tryAgainTarget = new Action (newGameSingle);
		txt_mode.text = "SINGLE";
		// init normally runs on Update's first frame; this check covers the case where the
		// tutorial starts before that frame.
		if (!inited) {
			init ();
			inited = true;
		}
		// clearOldGame does nothing while gameReady is false, as it is on a fresh launch.
		clearOldGame ();
		newGameSingle ();
	}

	/// <summary>
	/// Drops the saved table for the current mode so a finished or restored game is not offered
	/// again.
	/// </summary>
	void clearState()
	{
		ObscuredPrefs.DeleteKey("savestateData_" + modeName);
		ObscuredPrefs.SetInt ("savestate_" + modeName, 0);
		ObscuredPrefs.Save ();
	}

	/// <summary>
	/// Removes the saved Vegas extras for the current mode. In Vegas it also hides the bet window
	/// if no wager was placed.
	/// </summary>
	void clearVegasState()
	{
		ObscuredPrefs.DeleteKey("savestateDataVegas_" + modeName);
		ObscuredPrefs.SetInt("vegasStateExists_" + modeName, 0);
		ObscuredPrefs.Save();
		if (modeName == vegasModeName && !vegasManager.madeWager) {
			vegasManager.hideBetWindow ();
		}
	}

	/// <summary>
	/// Stores the multiplier, wager flag and wager level as one serialized object. It stores the
	/// bank and a timestamp in ticks as separate ObscuredPrefs keys. The vegasStateExists_ flag set
	/// here is what loadVegasState checks.
	/// </summary>
	public void saveVegasState()
	{
		GameStateVegasAdditional curGameVegas = new GameStateVegasAdditional ();
		curGameVegas.currentMultiplier = (float) vegasManager.cashMultiplier;
		curGameVegas.madeWager = vegasManager.madeWager;
		curGameVegas.wagerLevel = vegasManager.currentWagerLevel;

		ObscuredPrefs.SetInt("vegasStateTotalSavings_" + modeName, totalVegasSavings);
		ObscuredPrefs.SetLong("vegasSaveTicks_" + modeName, DateTime.Now.Ticks);
		ObscuredPrefs.SetInt ("vegasStateExists_" + modeName, 1);

		ObscuredPrefs.Save ();
		PlayerPrefsSerializer.Save ("savestateDataVegas_" + modeName, curGameVegas);
		vegasManager.setupMainMenuText ();
		Debug.Log ("Vegas Mode Saved Value: " + totalVegasSavings
			       + " Mode: " + modeName
			       + " Ticks: " + ObscuredPrefs.GetLong("vegasSaveTicks_" + modeName, 0));
	}

	/// <summary>
	/// Stores the tournament id, the seed derived from it and the current streak, so
	/// tryLoadTournamentState can resume the same deal with the same multiplier.
	/// </summary>
	void saveTournamentState()
	{
		ObscuredPrefs.SetString("tournamentseedName", tournamentId);
		ObscuredPrefs.SetInt("tournamentseed", TournamentUtils.GetTournamentSeed(tournamentId));
		ObscuredPrefs.SetInt("tournamentstreakBonus", streakBonus);
	}

	/// <summary>
	/// Saves nothing unless a game is in progress and not over, so a finished or cleared table is
	/// never written.
	/// </summary>
	void saveState()
	{
		if (gameReady && !gameOverManager.gameover) {
			//Save basic state
			GameState curGame = new GameState ();
			curGame.remainingDitches = ditchesRemaining;
			curGame.score = score;
			curGame.time = time;
			curGame.cards = new List<CardDef> ();
			curGame.numTrashes = numTrashes;
			curGame.numTurns = numTurns;
			curGame.nPair = nPair;
			curGame.n3Str = n3Str;
			curGame.n15 = n15;
			curGame.n3Kind = n3Kind;
			curGame.n5Str = n5Str;
			curGame.nFull = nFull;
			curGame.nFlush = nFlush;
			curGame.n4Kind = n4Kind;
			curGame.nStrFlush = nStrFlush;

			//Go through every card and append to the save
			foreach (HandManager pile in piles) {
				foreach (CardInfo card in pile.cards) {
					curGame.cards.Add (card.def);
				}
			}
			foreach (CardInfo card in trashPile.cards) {
				curGame.cards.Add (card.def);
			}

			//Get the bonus card
			curGame.cards.Add (bonusCard.cards [0].def);


			ObscuredPrefs.SetInt ("savestate_" + modeName, 1);
			PlayerPrefsSerializer.Save ("savestateData_" + modeName, curGame);

			// Vegas and Grit also save their multiplier and bank, and the tournament saves its id
			// and streak.
			if (modeName == vegasModeName || modeName == gritModeName) {
				saveVegasState ();
			} else if (modeName == "tournament") {
				saveTournamentState ();
			}

			// Seeded modes also store which seed was in play, so loadSeededState only resumes a
			// save made with the same seed.
			if (modeName == singleSeededModeName || modeName == doubleSeededModeName) {
				saveSeededState (modeName);
			}
		}
	}

	/// <summary>
	/// Restores the Vegas or Grit extras for the current mode, or resets them to defaults if none
	/// were saved. Either way the bank is read from storage, defaulting to 500.
	/// </summary>
	public void loadVegasState()
	{
		int stateExists = ObscuredPrefs.GetInt("vegasStateExists_" + modeName, 0);
		if (stateExists == 1) {
			GameStateVegasAdditional curGameVegasAdditional = null;

			curGameVegasAdditional = PlayerPrefsSerializer.Load<GameStateVegasAdditional> ("savestateDataVegas_" + modeName);

			// The multiplier is zeroed and then restored through addToMultiplier rather than
			// assigned directly.
			vegasManager.cashMultiplier = 0f;
			vegasManager.addToMultiplier (curGameVegasAdditional.currentMultiplier);
			vegasManager.madeWager = curGameVegasAdditional.madeWager;

			// A placed wager means the piles were already spread for betting, so that layout is
			// restored.
			if (vegasManager.madeWager) {
				vegasManager.spreadPiles ();
			}
			vegasManager.currentWagerLevel = curGameVegasAdditional.wagerLevel;
			vegasManager.jackpotText.text = "<size=80%>MULTIPLIER</size>";
			totalVegasSavings = ObscuredPrefs.GetInt("vegasStateTotalSavings_" + modeName, 500);

		} else {
			vegasManager.madeWager = false;
			vegasManager.currentWagerLevel = 0;
			vegasManager.cashMultiplier = 0f;
			vegasManager.jackpotText.text = "<size=80%>MULTIPLIER</size>";
			totalVegasSavings = ObscuredPrefs.GetInt("vegasStateTotalSavings_" + modeName, 500);
		}

		setTotalVegasSavingsText ();
	}

	/// <summary>
	/// Returns true only if a tournament id is saved and its results time is at or after the
	/// current tournament time. Otherwise it switches to the present tournament id and discards the
	/// streak.
	/// </summary>
	bool tryLoadTournamentState()
	{
		tournamentId = ObscuredPrefs.GetString("tournamentseedName");
		streakBonus = 0;
		if ((string.IsNullOrEmpty(tournamentId)) || !(TournamentUtils.Current.HasValue && TournamentUtils.GetDateTimeOfResults(tournamentId) >= TournamentUtils.Current.Value))
		{
			tournamentId = TournamentUtils.GetPresentTournamentId();
			return false;
		}
		streakBonus = ObscuredPrefs.GetInt("tournamentstreakBonus", 0);
		return true;
	}

	/// <summary>
	/// Maps the streak to a multiplier: 0 gives 1, 1 gives 2, 2 gives 3, 3 gives 4, and 4 or more
	/// gives 5. Negative values fall through to 1, so the result is always between 1 and 5.
	/// </summary>
	public int getStreakBonusMult()
	{
		if (streakBonus == 0) {
			return 1;
		}
		if (streakBonus == 1) {
			return 2;
		}
		if (streakBonus == 2) {
			return 3;
		}
		if (streakBonus == 3) {
			return 4;
		}
		if (streakBonus >= 4) {
			return 5;
		}
		return 1;
	}

	/// <summary>
	/// Tries to rebuild the saved table for modeName and returns true on success. The caller must
	/// set modeName first, since every key depends on it.
	/// </summary>
	bool loadState()
	{
		clearOldGame();

		// Loads this mode's highscore and stat defaults before the save is read, so the loaded
		// values below overwrite the zeroed counters.
		setupGameDefaults();
		Debug.Log ("Loading State");

		// Vegas and Grit resume only if savestate_ is set; their extras are loaded either way. The
		// tournament ignores savestate_ and resumes only when tryLoadTournamentState accepts the
		// saved id. Seeded modes need both the flag and a matching seed.
		int stateExists = ObscuredPrefs.GetInt("savestate_" + modeName, 0);
		if (modeName == vegasModeName || modeName == gritModeName) {
			loadVegasState();
			//doesn't really load anything, just loads the one time progress you made last game before cashing in.
			//the more vital elements are linked to the play button.
		} else if (modeName == "tournament") {
			if (tryLoadTournamentState())
			{
				stateExists = 1;
			}
			else
			{
				stateExists = 0;
			}
		}
		if (modeName == singleSeededModeName || modeName == doubleSeededModeName) {
			stateExists = loadSeededState (modeName);
		}
		if (stateExists == 1) {
			justStartedNewGame = false;
			if (modeName == cribbageModeName) {
				scoringHand.cribbageMode = true;
			} else {
				scoringHand.cribbageMode = false;
			}
			GameState curGame = null;

			curGame = PlayerPrefsSerializer.Load<GameState>("savestateData_" + modeName);

			//Clear the game again, 'cause yep
			clearOldGame();
			// showScore jumps to the loaded score, so the Vegas count-up in Update does not replay
			// the whole total.
			score = curGame.score;
			showScore = score;
			time = curGame.time;
			ditchesRemaining = curGame.remainingDitches;
			numTrashes = curGame.numTrashes;
			numTurns = curGame.numTurns;
			nPair = curGame.nPair;
			n3Str = curGame.n3Str;
			n15 = curGame.n15;
			n3Kind = curGame.n3Kind;
			n5Str = curGame.n5Str;
			nFull = curGame.nFull;
			nFlush = curGame.nFlush;
			n4Kind = curGame.n4Kind;
			nStrFlush = curGame.nStrFlush;

			//Move trashes into the right position
			if (ditchesRemaining > 1) {
				if (lowMotion) {
					trashReusable.transform.localPosition = trashReusable.transform.localPosition.MoveXTo(trashInPosition);
				}
				else {
					LeanTween.cancel (trashReusable);
					LeanTween.moveLocalX (trashReusable, trashInPosition, 0.25f).setEase (LeanTweenType.easeOutCirc);
				}
			}

			if (ditchesRemaining > 0) {
				if (lowMotion) {
					trash.transform.localPosition = trash.transform.localPosition.MoveXTo(trashInPosition);
				}
				else {
					LeanTween.cancel (trash);
					LeanTween.moveLocalX (trash, trashInPosition, 0.25f).setEase (LeanTweenType.easeOutCirc);
				}
			}

			//Deal all them cards
			foreach (CardDef loadedCard in curGame.cards) {

				HandManager hand = null;
				if (loadedCard.Pile == "Pile 0") {
					hand = piles[0];
				}
				else if (loadedCard.Pile == "Pile 1") {
					hand = piles[1];
				}
				else if (loadedCard.Pile == "Pile 2") {
					hand = piles[2];
				}
				else if (loadedCard.Pile == "Pile 3") {
					hand = piles[3];
				}
				else if (loadedCard.Pile == "Pile 4") {
					hand = piles[4];
				}
				else if (loadedCard.Pile == "Pile 5") {
					hand = piles[5];
				}
				else if (loadedCard.Pile == "Pile 6") {
					hand = piles[6];
				}
				else if (loadedCard.Pile == "Pile 7") {
					hand = piles[7];
				}
				else if (loadedCard.Pile == "Pile 8") {
					hand = piles[8];
				}
				if (loadedCard.Pile == "BonusCard") {
					hand = bonusCard;
					loadedCard.Row = -1;
					loadedCard.revealed = true;
				}
				if (loadedCard.Pile == "Trash") {
					hand = trashPile;
				}

				dealCardDefToPile(hand, loadedCard.revealed, loadedCard.Row, loadedCard, hand.transform.position.AddXTo(-0.5f));
			}

			// The bonus card is revealed instantly in low-motion mode and with a quick flip
			// otherwise.
			if (lowMotion) {
				bonusCard.cards [0].revealInstant ();
			}
			else {
				bonusCard.cards[0].revealFast();
			}

			// The save is consumed once loaded. It is written again on pause, on quit or when
			// leaving to the menu.
			clearState();

			gameReady = true;
			//Flip any covered cards
			foreach (HandManager pile in piles) {
				// Low-motion mode has no dealing animation to spread piles, so each card is
				// shifted up by dynSpace × (i / count) / 1.8. With dynSpace 0.9 and three cards
				// the shifts are 0, 0.167 and 0.333. i is a float so that i / count does not
				// truncate to 0.
				if (lowMotion) {

					float dynSpace = pile.getDynamicSpacing();
					float i = 0;
					foreach (CardInfo card in pile.cards) {
						card.transform.position = card.transform.position.AddYTo(dynSpace * (i/pile.cards.Count)/(1.8f));
						card.targetPos.y += dynSpace * (i/pile.cards.Count)/(1.8f);
						i++;
					}
				}
				// Only each pile's top card is flipped face up; the cards under it stay as dealt.
				if (pile.cards.Count > 0) {
					if (lowMotion) {

						pile.cards [pile.cards.Count - 1].revealInstant ();
					}
					else {
						pile.cards[pile.cards.Count - 1].revealFast();
					}
				}
			}

			// A restored Vegas or Grit game with no wager reopens the bet window, after the
			// below-zero tutorial if the bank is negative and that tutorial has not been shown.
			if (modeName == vegasModeName || modeName == gritModeName) {
				if(!vegasManager.madeWager)
				{
					if(!doneTutorialVegasZero && totalVegasSavings < 0)
					{
						showTutorialBelowZero ();
					}
					vegasManager.showBetWindow ();
				}
				else
				{
					//had a multiplier, but never made it past showing your card. need to get out of that state
					vegasManager.updateInfoText();
				}
			}

			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns 1 only when the stored seed equals the current seed and a save exists. It also
	/// relabels the mode: single seed 0 shows "#1", double seed 10003 shows "#4".
	/// </summary>
	int loadSeededState(string modeName)
	{
		int seedExists = ObscuredPrefs.GetInt ("savestateseed_" + modeName, -1);
		if (seedExists == seed && ObscuredPrefs.GetInt ("savestate_" + modeName, 0) == 1) {
			if(modeName == singleSeededModeName) txt_mode.text = "S SEED \n#" + (seed+1) ;
			else if(modeName == doubleSeededModeName) txt_mode.text = "D SEED \n#" + (seed-10000+1) ;
			return 1;
		}

		return 0;
	}
	/// <summary>
	/// Records which seed the saved table belongs to; saveState calls it after writing the cards.
	/// </summary>
	void saveSeededState(string modeName)
	{
		ObscuredPrefs.SetInt ("savestateseed_" + modeName, seed);
		ObscuredPrefs.Save ();
	}

	void toggleNightMode()
	{
		setNightMode (!nightMode);
	}
	/// <summary>
	/// Applies and stores night mode. It swaps the trash sprites (9 for night, 4 for day), loads
	/// the card back chosen for that mode, and recolours the hand info panel and text.
	/// </summary>
	void setNightMode(bool isOn)
	{
		nightMode = isOn;
		PlayerPrefs.SetInt ("nightMode", nightMode ? 1 : 0);
		background.GetComponent<BGPatternBuilder> ().setNightMode (nightMode);
		fallingCardManager.setNightMode (nightMode);
		if (nightMode) {
			tx_nightModeValue.text = "On";
			trash.GetComponent<tk2dSprite> ().SetSprite (9);
			trashReusable.GetComponent<tk2dSprite> ().SetSprite (9);

			cardBGPattern = ObscuredPrefs.GetInt("cardBackgroundNight", 9);
			audioSliderCardback.SetSprite (audioSliderCardback.GetSpriteIdByName ("cardBack" + cardBGPattern));

			handInfoBG.color = new Color (0f, 0f, 0f, .56f);
			txt_hand.color = Color.white;
			handListButton.color = new Color (1f, 1f, 1f, 0.53f);

		} else {
			tx_nightModeValue.text = "<size=80%>Off";
			trash.GetComponent<tk2dSprite> ().SetSprite (4);
			trashReusable.GetComponent<tk2dSprite> ().SetSprite (4);

			cardBGPattern = ObscuredPrefs.GetInt("cardBackground", 0);
			audioSliderCardback.SetSprite (audioSliderCardback.GetSpriteIdByName ("cardBack" + cardBGPattern));

			handInfoBG.color = Color.white;
			txt_hand.color = Color.black;
			handListButton.color = new Color (0f, 0f, 0f, 0.53f);
		}
		fallingCardManager.changeBackgrounds ();
	}
	void toggleLowMotion()
	{
		setLowMotion(!lowMotion);
	}
	/// <summary>
	/// Stores low motion and pauses the falling menu cards while it is on; other methods check
	/// lowMotion to snap positions instead of tweening.
	/// </summary>
	void setLowMotion(bool motion)
	{
		lowMotion = motion;
		PlayerPrefs.SetInt ("lowMotion", lowMotion ? 1 : 0);
		if (lowMotion) {
			tx_lowMotionValue.text = "On";
			fallingCardManager.pause ();
		} else {
			tx_lowMotionValue.text = "<size=80%>Off";
			fallingCardManager.unpause ();
		}
	}

	void toggleTwitterShare()
	{
		setTwitterShare (!twitterShare);
	}

	void setTwitterShare(bool twitter)
	{
	}

	public void toggleConserveBattery()
	{
		conserveBattery = !conserveBattery;
		setConserveBattery(conserveBattery);
	}

	/// <summary>
	/// Caps the frame rate at 30 when conserving battery and 60 otherwise. It only stores the flag,
	/// so toggleConserveBattery updates the field before calling it.
	/// </summary>
	public void setConserveBattery(bool conserve)
	{
		PlayerPrefs.SetInt ("conserveBattery", conserve ? 1 : 0);
		if (conserve) {
			tx_conserveBatteryValue.text = "On";
			Application.targetFrameRate = 30;
		} else {
			tx_conserveBatteryValue.text = "<size=80%>Off";
			Application.targetFrameRate = 60;
		}
	}

	/// <summary>
	/// Steps to the next card back, wrapping from 24 to 0. The choice is saved under the night or
	/// day key depending on the current mode.
	/// </summary>
	void nextCardBackground()
	{
		cardBGPattern++;
		if (cardBGPattern > 24) {
			cardBGPattern = 0;
		}

		fallingCardManager.changeBackgrounds ();

		audioSliderCardback.SetSprite (audioSliderCardback.GetSpriteIdByName ("cardBack" + cardBGPattern));

		if (nightMode) {
			ObscuredPrefs.SetInt ("cardBackgroundNight", cardBGPattern);
		} else {
			ObscuredPrefs.SetInt ("cardBackground", cardBGPattern);
		}
		ObscuredPrefs.Save ();
	}
	/// <summary>
	/// Steps to the previous card back, wrapping from 0 to 24.
	/// </summary>
	void prevCardBackground()
	{
		cardBGPattern--;
		if (cardBGPattern < 0) {
			cardBGPattern = 24;
		}
		fallingCardManager.changeBackgrounds ();

		audioSliderCardback.SetSprite (audioSliderCardback.GetSpriteIdByName ("cardBack" + cardBGPattern));

		if (nightMode) {
			ObscuredPrefs.SetInt ("cardBackgroundNight", cardBGPattern);
		} else {
			ObscuredPrefs.SetInt ("cardBackground", cardBGPattern);
		}
		ObscuredPrefs.Save ();
	}

	/// <summary>
	/// Resubmits stored bests for the five main modes, then has the achievement handler recount and
	/// resend its achievements.
	/// </summary>
	void checkAllScoresSubmitted()
	{
		checkThatBestScoresAreSubmitted(singleModeName);
		checkThatBestScoresAreSubmitted(doubleModeName);
		checkThatBestScoresAreSubmitted(cribbageModeName);
		checkThatBestScoresAreSubmitted(vegasModeName);
		checkThatBestScoresAreSubmitted(gritModeName);
		achievements.updateNumComplete();
		achievements.ensureAchievementsSent();
	}

	/// <summary>
	/// Called by the tournament manager when its Game Center login finishes. Success stores
	/// approvedGamecenter = 1, which makes initGamecenter authenticate on later calls, then
	/// resubmits every mode's best values.
	/// </summary>
	private void OnAuthFinished(bool success)
	{
		if (success)
		{
			PlayerPrefs.SetInt("approvedGamecenter", 1);
			PlayerPrefs.Save();
			loggedIntoGamecenter = true;
			checkThatBestScoresAreSubmitted(singleModeName);
			checkThatBestScoresAreSubmitted(doubleModeName);
			checkThatBestScoresAreSubmitted(cribbageModeName);
			checkThatBestScoresAreSubmitted(vegasModeName);
			checkThatBestScoresAreSubmitted(gritModeName);

			string output = "Player Authored ID: " + GooglePlayGames.PlayGamesPlatform.Instance.GetUserId() + "\n" +
				"Alias: " + GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();

			UnityEngine.Debug.Log(output);

			GamecenterHandler.Instance.setLoggedIntoGamecenter(true);

			enableGamecenterButtons();
		}
		else UnityEngine.Debug.Log("Player auth failed");
	}

	/// <summary>
	/// Does nothing unless Google Play reports a signed-in player. Once a game has been started it
	/// swaps the backup buttons for the real ones; before that it shows only the backup set and
	/// leaves gcButtons as they were.
	/// </summary>
	public void enableGamecenterButtons()
	{
		if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
		{
			if (gameStarted)
			{
				foreach (var button in gcButtons)
				{
					button.SetActive(true);
				}
				foreach (var button in gcBackup)
				{
					button.SetActive(false);
				}
			}
			else
			{
				foreach (var button in gcBackup)
				{
					button.SetActive(true);
				}
			}
		}
	}


	/// <summary>
	/// Hides both button sets regardless of sign-in state.
	/// </summary>
	public void disableGamecenterButtons()
	{
		foreach (var button in gcButtons)
		{
			button.SetActive(false);
		}
		foreach (var button in gcBackup)
		{
			button.SetActive(false);
		}
	}

	void openGCSingle()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (singleModeName, "Score"));
	}
	void openGCSingleTime()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (singleModeName, "Time"));
	}
	void openGCSingleClears()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (singleModeName, "Clears"));
	}

	void openGCDouble()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (doubleModeName, "Score"));
	}
	void openGCDoubleTime()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (doubleModeName, "Time"));
	}
	void openGCDoubleClears()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (doubleModeName, "Clears"));
	}

	void openGCFifteens()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (cribbageModeName, "Score"));
	}
	void openGCFifteensTime()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (cribbageModeName, "Time"));
	}
	void openGCFifteensClears()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (cribbageModeName, "Clears"));
	}

	void openGCVegas()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (vegasModeName, "Score"));
	}
	/// <summary>
	/// For Vegas and Grit the "Time" board holds the biggest single win and the "Clears" board
	/// holds lifetime winnings, matching what checkThatBestScoresAreSubmitted sends.
	/// </summary>
	void openGCVegasBestWin()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (vegasModeName, "Time"));
	}
	void openGCVegasLifetimeWinnings()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (vegasModeName, "Clears"));
	}

	void openGCGrit()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (gritModeName, "Score"));
	}
	void openGCGritBestWin()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (gritModeName, "Time"));
	}
	void openGCGritLifetimeWinnings()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboardID (gritModeName, "Clears"));
	}

	/// <summary>
	/// Resends a mode's stored bests to Google Play. Zero values are still reported; the checks
	/// around them only decide whether to log.
	/// </summary>
	void checkThatBestScoresAreSubmitted(string mode)
	{
		// Vegas and Grit send the bank high, the biggest win and the lifetime winnings to the
		// Score, Time and Clears boards.
		if (mode == vegasModeName || mode == gritModeName) {
			int bestValue = ObscuredPrefs.GetInt ("highscore_" + mode, 0);
			int biggestValue = ObscuredPrefs.GetInt ("biggestWin_" + mode, 0);
			int lifetimeValue = ObscuredPrefs.GetInt ("lifetimeWins_" + mode, 0);
			if (bestValue != 0) {
				Debug.Log("[Zalmevel] SUBMITTING SCORE ");
			}
			GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(bestValue, getLeaderboardID (mode, "Score"), (bool success) => {});

			if (biggestValue != 0 && biggestValue != 999999) {
				Debug.Log("[Zalmevel] SUBMITTING SCORE ");
			}
			GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(biggestValue, getLeaderboardID (mode, "Time"), (bool success) => {});

			if (lifetimeValue != 0) {
				Debug.Log("[Zalmevel] SUBMITTING SCORE ");
			}
			GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(lifetimeValue, getLeaderboardID (mode, "Clears"), (bool success) => {});
		} else {
			int bestValue = ObscuredPrefs.GetInt ("highscore_" + mode, 0);
			int clearsVal = ObscuredPrefs.GetInt ("totalClears_" + mode, 0);
			float timeVal = ObscuredPrefs.GetFloat ("bestTime_" + mode, 999999f);
			if (bestValue != 0) {
				Debug.Log("[Zalmevel] SUBMITTING SCORE " + bestValue + " to " +  getLeaderboardID (mode, "Score"));
			}
			GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(bestValue, getLeaderboardID (mode, "Score"), (bool success) => {});

			if (clearsVal != 0) {
				Debug.Log("[Zalmevel] SUBMITTING SCORE ");
			}
			GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(clearsVal, getLeaderboardID (mode, "Clears"), (bool success) => {});

			// The time board is only sent once a real best time replaces the 999999 default. It is
			// sent in milliseconds, so 43.21 seconds goes up as 43210.
			if (timeVal != 999999) {
				Debug.Log("[Zalmevel] SUBMITTING SCORE ");
				GooglePlayGames.PlayGamesPlatform.Instance.ReportScore((long)(timeVal * 1000), getLeaderboardID (mode, "Time"), (bool success) => {});
			}
		}
	}

	private void OnScoreSubmited(ISN_Result result) {
		if(result.IsSucceeded) {
			Debug.Log("Score Submited");
		} else {
			Debug.Log("Score Submit Failed");
		}
	}

	/// <summary>
	/// Signs out when a player is signed in, otherwise signs in. noGooglePlay is stored first, so
	/// the choice persists even if authentication never returns.
	/// </summary>
	public void toggleGooglePlaySignIn () {
		var googlePlayObject = GameObject.Find("GooglePlayOptionText");
		var googleText = googlePlayObject.GetComponent<TextMeshPro>();
		if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) { // Logout
			Debug.Log("Robin- set sign in false");
			PlayerPrefs.SetInt("noGooglePlay", 1);
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			if (userSignedOutEvent != null) {
				userSignedOutEvent();
			}
			disableGamecenterButtons();
			googleText.text = "SIGN IN";
		}
		else { // Login
			Debug.Log("Robin- set sign in true");
			PlayerPrefs.SetInt("noGooglePlay", 0);
			GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) => {
				if (success) {
					if (authenticationSucceededEvent != null) {
						authenticationSucceededEvent.Invoke(GooglePlayGames.PlayGamesPlatform.Instance.GetUserId());
					}
					googleText.text = "SIGN OUT";
				}
				else {
					if (authenticationFailedEvent != null) {
						authenticationFailedEvent.Invoke(string.Empty);
					}
					googleText.text = "SIGN IN";
				}
			});
		}
	}

	/// <summary>
	/// Clears the classic tutorial flags in memory only; the stored keys keep their values, so a
	/// restart shows these tutorials as done again.
	/// </summary>
	public void resetTutorial() {
		waitTimeForHintsTutorial = 10000f;
		doneTutorialTrashPost = doneTutorialTryIt = executedTutorialTrash = doneTutorialCards = doneTutorialBonus = doneTutorialTrash = doneTutorialPilesClear = doneTutorialCribbage = false;
	}
	public void resetTutorialVegas() {
		doneTutorialVegasZero = doneTutorialVegasHandRequirement = doneTutorialVegasJackpot = doneTutorialVegasOverview = doneTutorialVegasOverview2 = false;
	}
	/// <summary>
	/// Marks three Vegas tutorials done both in memory and in PlayerPrefs.
	/// </summary>
	public void completeTutorialVegas()
	{
		doneTutorialVegasHandRequirement = doneTutorialVegasJackpot = doneTutorialVegasOverview = true;
		PlayerPrefs.SetInt("doneTutorialVegasHandRequirement", 1);
		PlayerPrefs.SetInt("doneTutorialVegasJackpot", 1);
		PlayerPrefs.SetInt("doneTutorialVegasOverview", 1);
	}
	public void completeTutorialVegas2()
	{
		doneTutorialVegasOverview2 = true;
		PlayerPrefs.SetInt("doneTutorialVegasOverview2", 1);
	}

	/// <summary>
	/// One-time setup. It creates the AudioSource routed to audioGroup, loads the sound clips from
	/// Resources, positions the nine piles and creates the hand evaluators.
	/// </summary>
	void init()
	{
		audio = this.gameObject.AddComponent (typeof(AudioSource)) as AudioSource;
		audio.outputAudioMixerGroup = audioGroup;
		fx_score = Resources.Load ("sounds/score") as AudioClip;
		fx_trash = Resources.Load ("sounds/trash") as AudioClip;
		fx_deal = new AudioClip[4];
		fx_deal[0] = Resources.Load("sounds/deal1") as AudioClip;
		fx_deal[1] = Resources.Load("sounds/deal2") as AudioClip;
		fx_deal[2] = Resources.Load("sounds/deal3") as AudioClip;
		fx_deal[3] = Resources.Load("sounds/deal4") as AudioClip;
		pileComplete = Resources.Load ("sounds/pileComplete") as AudioClip;
		fx_select = Resources.Load ("sounds/sounds2/s") as AudioClip;
		fx_select2 = Resources.Load ("sounds/sounds2/s2") as AudioClip;
		fx_select3 = Resources.Load ("sounds/sounds2/s3") as AudioClip;
		fx_select4 = Resources.Load ("sounds/sounds2/s45") as AudioClip;
		fx_deselect = Resources.Load ("sounds/sounds2/d") as AudioClip;

		int pileIndex = 0;
		foreach (HandManager hand in piles) {
			Vector3 holder = hand.transform.localPosition;
			// Grid spacing is 3.98 units vertically and 2.52 units horizontally. Index 0 goes
			// top-left at (-2.52, 3.98), index 4 at the centre (0, 0) and index 8 bottom-right at
			// (2.52, -3.98), filling rows left to right.
			float height = 5.52f - 1.54f;
			float width = 5.04f/2f;
			if (pileIndex == 0) {
				holder.x = -1 * width;
				holder.y = height;
				holder.z = 0;

			}
			else if (pileIndex == 1) {
				holder.x = 0;
				holder.y = height;
				holder.z = 0;

			}
			else if (pileIndex == 2) {
				holder.x = width;
				holder.y = height;
				holder.z = 0;

			}
			else if (pileIndex == 3) {
				holder.x = -1 * width;
				holder.y = 0;
				holder.z = 0;

			}
			else if (pileIndex == 4) {
				holder.x = 0;
				holder.y = 0;
				holder.z = 0;

			}
			else if (pileIndex == 5) {
				holder.x = width;
				holder.y = 0;
				holder.z = 0;

			}
			else if (pileIndex == 6) {
				holder.x = -1 * width;
				holder.y = -1 * (height);
				holder.z = 0;

			}
			else if (pileIndex == 7) {
				holder.x = 0;
				holder.y = -1 * (height);
				holder.z = 0;

			}
			else if (pileIndex == 8) {
				holder.x = width;
				holder.y = -1 * (height);
				holder.z = 0;

			}
			pileIndex++;
			hand.transform.localPosition = holder;
		}

		scoringHand.init ();

		payoutTable = new PayoutTable ();
		payoutTable.init ();


		bestHandFinder = new BestHandFinder ();
		// Sized for nine piles, matching the grid above.
		topCards = new CardInfo[9];
		haventUpdatedHandCheck = false;
	}

	/// <summary>
	/// Enters the tournament mode. tryAgainTarget returns to the menu, so finishing or retrying
	/// never deals a second game directly.
	/// </summary>
	public void gotoTournament()
	{
		modeName = "tournament";
		tryAgainTarget = new Action (moveCameraUp);
		gameReady = true;
		clearOldGame();
		vegasManager.reset();
		// Tournament play reuses the Vegas HUD, with the jackpot label changed to a five-card
		// bonus.
		vegasManager.setupHUDForVegas(true);
		vegasManager.jackpotText.text = "<size=75%>5 CARD BONUS</size>";

		// Low-motion mode snaps the camera and sidebar to the table at once, because
		// moveCameraDown will not tween them.
		if (lowMotion) {
			camera.transform.localPosition = camera.transform.localPosition.MoveYTo (0f);
			sideBar.transform.localPosition = sideBar.transform.localPosition.MoveXTo (-1.05f);
		}

		// With no save, a new game starts once the camera arrives; with a save the table is
		// already rebuilt, so no callback is needed.
		if (!loadState ()) {
			moveCameraDown (newGameTournament);
		}
		else {
			moveCameraDown (null);
		}
		txt_mode.text = "INSTA";
		// The tournament introduction is shown once and stored so it never repeats.
		if (!doneTutorialInsta) {
			tutorialInsta.show ();
			doneTutorialInsta = true;
			PlayerPrefs.SetInt("doneTutorialInsta", 1);
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// Every goto* method below follows this order: set the mode and retry action, mark the game
	/// ready so clearOldGame acts, clear, then load or deal.
	/// </summary>
	void gotoSingle()
	{
		modeName = singleModeName;
		tryAgainTarget = new Action (newGameSingle);
		gameReady = true;
		clearOldGame();
		vegasManager.reset();

		if (lowMotion) {
			camera.transform.localPosition = camera.transform.localPosition.MoveYTo (0f);
			sideBar.transform.localPosition = sideBar.transform.localPosition.MoveXTo (-1.05f);
		}

		if (!loadState ()) {
			moveCameraDown (newGameSingle);
		}
		else {
			moveCameraDown (null);
		}
		txt_mode.text = "SINGLE";
	}

	void gotoDouble()
	{
		modeName = doubleModeName;
		tryAgainTarget = new Action (newGameDouble);
		gameReady = true;
		clearOldGame();
		vegasManager.reset();

		if (lowMotion) {
			camera.transform.localPosition = camera.transform.localPosition.MoveYTo (0f);
			sideBar.transform.localPosition = sideBar.transform.localPosition.MoveXTo (-1.05f);
		}

		if (!loadState ()) {
			moveCameraDown (newGameDouble);
		}
		else {
			moveCameraDown (null);
		}
		txt_mode.text = "DOUBLE";
	}

	/// <summary>
	/// Only clears the table; it does not set a mode or deal.
	/// </summary>
	void gotoTime()
	{
		clearOldGame ();
	}

	void gotoCribbage()
	{
		modeName = cribbageModeName;
		tryAgainTarget = new Action (newGameCribbage);
		gameReady = true;
		clearOldGame();
		vegasManager.reset();

		if (lowMotion) {
			camera.transform.localPosition = camera.transform.localPosition.MoveYTo (0f);
			sideBar.transform.localPosition = sideBar.transform.localPosition.MoveXTo (-1.05f);
		}

		if (!loadState ()) {
			moveCameraDown (newGameCribbage);
		}
		else {
			moveCameraDown (null);
		}
		txt_mode.text = "FIFTEENS";
	}

	void gotoVegas()
	{
		modeName = vegasModeName;
		tryAgainTarget = new Action (newGameVegas);
		gameReady = true;
		clearOldGame();

		// modeName was set just above, so this branch always calls setupVegas.
		if (modeName == vegasModeName) {
			vegasManager.setupVegas ();
		} else {
			vegasManager.reset();
		}

		if (lowMotion) {
			camera.transform.localPosition = camera.transform.localPosition.MoveYTo (0f);
			sideBar.transform.localPosition = sideBar.transform.localPosition.MoveXTo (-1.05f);
		}

		if (!loadState ()) {
			moveCameraDown (newGameVegas);
		}
		else {
			moveCameraDown (null);
		}
		txt_mode.text = "VEGAS";
	}

	void gotoGrit()
	{
		modeName = gritModeName;
		tryAgainTarget = new Action (newGameGrit);
		gameReady = true;
		clearOldGame();

		// modeName was set to Grit just above, so Grit also runs setupVegas.
		if (modeName == gritModeName) {
			vegasManager.setupVegas ();
		} else {
			vegasManager.reset();
		}

		if (lowMotion) {
			camera.transform.localPosition = camera.transform.localPosition.MoveYTo (0f);
			sideBar.transform.localPosition = sideBar.transform.localPosition.MoveXTo (-1.05f);
		}

		if (!loadState ()) {
			moveCameraDown (newGameGrit);
		}
		else {
			moveCameraDown (null);
		}
		txt_mode.text = "GRIT";
	}

	public void gotoSingleSeeded()
	{
		modeName = singleSeededModeName;
		tryAgainTarget = new Action (newGameSingleSeeded);
		gameReady = true;
		clearOldGame();
		vegasManager.reset();

		if (lowMotion) {
			camera.transform.localPosition = camera.transform.localPosition.MoveYTo (0f);
			sideBar.transform.localPosition = sideBar.transform.localPosition.MoveXTo (-1.05f);
		}

		if (!loadState ()) {
			moveCameraDown (newGameSingleSeeded);
		}
		else {
			moveCameraDown (null);
		}
		// Labels show one-based numbers, so seed 0 appears as #1.
		txt_mode.text = "S SEED \n#" + (seed+1) ;
	}
	public void gotoDoubleSeeded()
	{
		modeName = doubleSeededModeName;
		tryAgainTarget = new Action (newGameDoubleSeeded);
		gameReady = true;
		clearOldGame();
		vegasManager.reset();

		if (lowMotion) {
			camera.transform.localPosition = camera.transform.localPosition.MoveYTo (0f);
			sideBar.transform.localPosition = sideBar.transform.localPosition.MoveXTo (-1.05f);
		}

		if (!loadState ()) {
			moveCameraDown (newGameDoubleSeeded);
		}
		else {
			moveCameraDown (null);
		}
		txt_mode.text = "D SEED \n#" + (seed-10000+1) ;
	}

	/// <summary>
	/// Slides the main menu off to x = -12.11 and the options menu in to x = 0. returnFromOptions
	/// reverses both, and showingOptions lets the back button return here.
	/// </summary>
	void gotoOptions()
	{
		showingOptions = true;
		LeanTween.moveX (mainMenu, -12.11f, 0.5f).setEase (LeanTweenType.easeOutCubic);
		LeanTween.moveX (optionsMenu, 0f, 0.5f).setEase (LeanTweenType.easeOutCubic);
	}
	void returnFromOptions()
	{
		showingOptions = false;
		LeanTween.moveX (mainMenu, 0f, 0.5f).setEase (LeanTweenType.easeOutCubic);
		LeanTween.moveX (optionsMenu, 12.11f, 0.5f).setEase (LeanTweenType.easeOutCubic);
	}

	/// <summary>
	/// Slides the main menu out to the right and the seed picker in, then fills the picker for
	/// single-deck seeds.
	/// </summary>
	void gotoSingleSeeds()
	{
		LeanTween.moveX (mainMenu, 12.11f, 0.5f).setEase (LeanTweenType.easeOutCubic);
		LeanTween.moveX (seededMenu, 0f, 0.5f).setEase (LeanTweenType.easeOutCubic);

		seededManager.init (singleModeName);
	}

	void gotoDoubleSeeds()
	{
		LeanTween.moveX (mainMenu, 12.11f, 0.5f).setEase (LeanTweenType.easeOutCubic);
		LeanTween.moveX (seededMenu, 0f, 0.5f).setEase (LeanTweenType.easeOutCubic);

		seededManager.init (doubleModeName);
	}

	void returnFromSeeded()
	{
		LeanTween.moveX (mainMenu, 0f, 0.5f).setEase (LeanTweenType.easeOutCubic);
		LeanTween.moveX (seededMenu, -12.11f, 0.5f).setEase (LeanTweenType.easeOutCubic);
	}



	/// <summary>
	/// Clears the table with animation and then runs tryAgainTarget. The tournament always goes
	/// back to the menu, and so does Grit once the bank is zero or below. It does nothing unless a
	/// game is ready.
	/// </summary>
	public void tryAgain()
	{
		if (modeName == "tournament") {
			tryAgainTarget = new Action (moveCameraUp);
		}
		else if (modeName == gritModeName) {
			if(totalVegasSavings <= 0)
			{
				tryAgainTarget = new Action (moveCameraUp);
			}
		}
		if (gameReady) {
			pauseMenuManager.hide ();
			clearOldGameAnimated ();
		}
	}

	/// <summary>
	/// In Vegas the first press only shows the reset confirmation. A press while it is showing
	/// resets the bank to 500 if gameStarted is set, and otherwise plays a video ad whose
	/// completion performs the same reset. Grit ignores the button.
	/// </summary>
	public void newGame()
	{
		if (modeName == vegasModeName) {
			if(vegasManager.showingResetConfirmation)
			{
				//They've said, yes this is what we want to do.
				//Check if they've started a game yet.
				if(gameStarted)
				{
					//yes clear the vegas state only
					clearVegasState();
					ObscuredPrefs.SetInt("vegasStateTotalSavings_vegas", 500);
					tryAgain();
				}
				else
				{
					showVideoAd ();
				}
			}
			else
			{
				//They haven't started a game yet, show the window.
				vegasManager.showResetConfirmation();
			}
		} else if (modeName == gritModeName) {
		} else {
			tryAgain();
		}
	}

	public void showVideoAd() {
		adHandler.showVideoAd ();
	}

	/// <summary>
	/// Called when the rewarded video completes. It performs the same Vegas bank reset as the
	/// confirmed path in newGame.
	/// </summary>
	public void completedVideoAd()
	{
		clearVegasState();
		ObscuredPrefs.SetInt("vegasStateTotalSavings_vegas", 500);
		tryAgain();
	}

	/// <summary>
	/// After game over this returns straight to the menu; during play it opens the pause menu.
	/// </summary>
	void menuButtonPressed() {
		if (gameOverManager.gameover) {
			//skip over to the main menu as we've already done a game over
			moveCameraUp();
		}
		else {
			pauseMenuManager.show();
		}

	}
	/// <summary>
	/// Hides every pile's top card and makes the bonus markers transparent, so the table cannot be
	/// studied while paused.
	/// </summary>
	public void pauseGame() {
		paused = true;

		foreach (HandManager hand in piles) {
			if (hand.cards.Count > 0) {
				hand.cards[hand.cards.Count - 1].hide();
			}
			hand.bonus.color = new Color (0f, 0f, 0f, 0f);
		}
	}

	/// <summary>
	/// Flips each top card back and restores the bonus marker colour.
	/// </summary>
	public void unpauseGame() {
		paused = false;

		foreach (HandManager hand in piles) {
			if (hand.cards.Count > 0) {
				hand.cards[hand.cards.Count - 1].revealFast();
			}
			hand.bonus.color = bonusColor;
		}
	}

	/// <summary>
	/// When replaying the same mode with a score under 100, the start goes through
	/// insertRechargable instead of insert. Either way startGameDouble is passed as the callback
	/// that actually deals.
	/// </summary>
	public void newGameDouble() {
		if (modeName == doubleModeName && score < 100) {
			adHandler.insertRechargable(startGameDouble);
		}
		else {
			adHandler.insert(startGameDouble);
		}
	}

	/// <summary>
	/// modeName must be set before dealGame, which chooses spacing, deck count and seed from it.
	/// setupGameDefaults then loads totalGamesStarted, so the increment below counts from the
	/// stored total.
	/// </summary>
	public void startGameDouble() {
		modeName = doubleModeName;
		scoringHand.cribbageMode = false;
		dealGame();
		setupGameDefaults();
		totalGamesStarted++;
		ObscuredPrefs.SetInt ("totalGamesStarted_" + modeName, totalGamesStarted);
		ObscuredPrefs.Save ();

		paused = false;
	}

	public void newGameTournament() {
		if (modeName == "tournament" && score < 100) {
			adHandler.insertRechargable(startGameTournament);
		}
		else {
			adHandler.insert(startGameTournament);
		}
	}

	public void newGameSingle() {
		if (modeName == singleModeName && score < 100) {
			adHandler.insertRechargable(startGameSingle);
		}
		else {
			adHandler.insert(startGameSingle);
		}
	}

	public void startGameTournament() {
		modeName = "tournament";
		scoringHand.cribbageMode = false;
		// Each new tournament game takes the next available tournament id, whose seed dealGame
		// then uses for the shuffle.
		tournamentId = TournamentUtils.GetNextAvailableTournamentId(false);
		dealGame();
		setupGameDefaults();
		totalGamesStarted++;
		ObscuredPrefs.SetInt ("totalGamesStarted_" + modeName, totalGamesStarted);
		ObscuredPrefs.Save ();

		paused = false;
	}

	public void startGameSingle() {
		modeName = singleModeName;
		scoringHand.cribbageMode = false;
		dealGame();
		setupGameDefaults();
		totalGamesStarted++;
		ObscuredPrefs.SetInt ("totalGamesStarted_" + modeName, totalGamesStarted);
		ObscuredPrefs.Save ();

		paused = false;
	}

	public void newGameCribbage() {
		if (modeName == cribbageModeName && score < 100) {
			adHandler.insertRechargable(startGameCribbage);
		}
		else {
			adHandler.insert(startGameCribbage);
		}
	}

	public void startGameCribbage() {
		modeName = cribbageModeName;
		scoringHand.cribbageMode = true;
		dealGame();
		setupGameDefaults();
		totalGamesStarted++;
		ObscuredPrefs.SetInt ("totalGamesStarted_" + modeName, totalGamesStarted);
		ObscuredPrefs.Save ();

		paused = false;
	}

	/// <summary>
	/// If a rewarded video has just played, the game starts at once and the flag is cleared;
	/// otherwise the start goes through an interstitial.
	/// </summary>
	public void newGameVegas() {
		vegasManager.setupResetBox();
		if (!adHandler.justShowedRewarded) {
			adHandler.insert(startGameVegas);
		}
		else {
			adHandler.justShowedRewarded = false;
			startGameVegas();
		}
	}

	/// <summary>
	/// justStartedNewGame lets gameIsReady open the bet window and save Vegas state once the deal
	/// finishes. The multiplier and its label are zeroed before any rows are cleared.
	/// </summary>
	public void startGameVegas() {
		modeName = vegasModeName;
		scoringHand.cribbageMode = false;
		justStartedNewGame = true;
		dealGame();
		vegasManager.resetVegasGame();
		vegasManager.cashMultiplier = 0;
		vegasManager.clearBonus.text = "x0";
		setupGameDefaults();
		totalGamesStarted++;
		ObscuredPrefs.SetInt ("totalGamesStarted_" + modeName, totalGamesStarted);
		ObscuredPrefs.Save ();
		logNewGame ();
		paused = false;
	}

	/// <summary>
	/// Logs the new game. bailedOnLastGame is true when a save still exists for this mode, because
	/// a finished game clears its save in endGameIn.
	/// </summary>
	void logNewGame()
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("mode", modeName);
		parameters.Add("cardBG", cardBGPattern.ToString());
		parameters.Add("wallpaper", background.GetComponent<BGPatternBuilder> ().curPattern.ToString());
		parameters.Add("bailedOnLastGame", (ObscuredPrefs.GetInt("savestate_" + modeName, 0) == 1).ToString());

		// Analytics
		FlurryAnalytics.logEvent("NewGame", parameters);
	}

	public void newGameGrit() {
		vegasManager.setupResetBox();
		adHandler.insert(startGameGrit);
	}

	public void startGameGrit() {
		modeName = gritModeName;
		scoringHand.cribbageMode = false;
		justStartedNewGame = true;
		dealGame();
		vegasManager.resetVegasGame();
		vegasManager.cashMultiplier = 0;
		vegasManager.clearBonus.text = "x0";
		setupGameDefaults();
		totalGamesStarted++;
		ObscuredPrefs.SetInt ("totalGamesStarted_" + modeName, totalGamesStarted);
		ObscuredPrefs.Save ();

		paused = false;
	}
	/// <summary>
	/// Same ad routing as the other modes, with the seeded start as the callback.
	/// </summary>
	public void newGameSingleSeeded() {
		if (modeName == singleSeededModeName && score < 100) {
			adHandler.insertRechargable(startGameSingleSeeded);
		}
		else {
			adHandler.insert(startGameSingleSeeded);
		}
	}

	public void startGameSingleSeeded() {
		modeName = singleSeededModeName;
		txt_mode.text = "S SEED \n#" + (seed+1) ;
		scoringHand.cribbageMode = false;
		dealGame();
		setupGameDefaults();
		totalGamesStarted++;
		ObscuredPrefs.SetInt ("totalGamesStarted_" + modeName, totalGamesStarted);
		ObscuredPrefs.Save ();

		paused = false;
	}

	public void newGameDoubleSeeded() {
		if (modeName == doubleSeededModeName && score < 100) {
			adHandler.insertRechargable(startGameDoubleSeeded);
		}
		else {
			adHandler.insert(startGameDoubleSeeded);
		}
	}

	public void startGameDoubleSeeded() {
		modeName = doubleSeededModeName;
		txt_mode.text = "D SEED \n#" + (seed-10000+1) ;
		scoringHand.cribbageMode = false;
		dealGame();
		setupGameDefaults();
		totalGamesStarted++;
		ObscuredPrefs.SetInt ("totalGamesStarted_" + modeName, totalGamesStarted);
		ObscuredPrefs.Save ();

		paused = false;
	}

	/// <summary>
	/// Loads the mode's stored bests with sentinel defaults: 999999 for best time and 999 for least
	/// trashes. It zeroes the per-game counters and resets the score, timer (-1), trashes (2) and
	/// cash-in button. checkPayout then refreshes the hand text for an empty selection.
	/// </summary>
	void setupGameDefaults() {
		highscore = ObscuredPrefs.GetInt("highscore_" + modeName, 0);
		biggestWin = ObscuredPrefs.GetInt("biggestWin_" + modeName, 0);
		lifetimeWins = ObscuredPrefs.GetInt("lifetimeWins_" + modeName, 0);
		totalClears = ObscuredPrefs.GetInt("totalClears_" + modeName, 0);
		bestTime = ObscuredPrefs.GetFloat("bestTime_" + modeName, 999999f);
		totalGamesStarted = ObscuredPrefs.GetInt ("totalGamesStarted_" + modeName, 0);
		totalGamesFinished = ObscuredPrefs.GetInt ("totalGamesFinished_" + modeName, 0);
		avgScore = ObscuredPrefs.GetInt ("avgScore_" + modeName, 0);
		leastTrashes = ObscuredPrefs.GetInt ("leastTrashes_" + modeName, 999);
		numTrashes = 0;

		numTurns = 0;
		nPair = 0;
		n3Str = 0;
		n15 = 0;
		n3Kind = 0;
		n5Str = 0;
		nFull = 0;
		nFlush = 0;
		n4Kind = 0;
		nStrFlush = 0;
		// Vegas and Grit show the bank in the highscore slot instead of the highscore, and start
		// each game with a zero multiplier.
		if (modeName == vegasModeName || modeName == gritModeName) {
			loadVegasState ();
			setTotalVegasSavingsText ();
			vegasManager.cashMultiplier = 0;
		}
		else
		{
			txt_highscore.text = "" + highscore.ToCommaString ();
		}
		txt_hand.text = "";
		score = 0;
		haul = 0;
		time = -1;
		ditchesRemaining = 2;
		cashInButton.hide ();
		doubleDitched = false;
		checkPayout(false, false);
	}

	/// <summary>
	/// Immediately deletes all cards and resets per-game display state. It does nothing unless
	/// gameReady is set, and it clears that flag.
	/// </summary>
	void clearOldGame() {
		if (gameReady) {
			lastTrashedCard = -1;
			gameReady = false;
			showScore = 0;
			score = 0;
			scoredA2 = scoredA3 = scoredA45 = false;
			time = -1;
			gameOverManager.hide ();
			int i = 0;
			foreach (HandManager hand in piles) {
				hand.deleteCards ();
				hand.turnOffSelector ();
				hand.bonus.gameObject.SetActive (false);
				hand.SendMessage ("resetFlyaways");
				// In Vegas and Grit, piles with index 6 to 8, the bottom row in init's layout,
				// also get their bonus marker hidden.
				if(i > 5)
				{
					if (modeName == vegasModeName || modeName == gritModeName) {
						hand.SendMessage ("hide");
					}
				}
				i++;
			}
			scoringHand.clearCards ();
			trashPile.deleteCards ();
			bonusCard.deleteCards ();
			// Both trash icons are snapped to the out position; a later deal or load tweens them
			// back in.
			var tempPos = trash.transform.localPosition;
			tempPos.x = trashOutPosition;
			trash.transform.localPosition = tempPos;

			tempPos = trashReusable.transform.localPosition;
			tempPos.x = trashOutPosition;
			trashReusable.transform.localPosition = tempPos;
		}
	}

	/// <summary>
	/// The same reset as clearOldGame, except each card falls to y = -15 while spinning. The next
	/// game, tryAgainTarget, is launched after the longest pile has finished.
	/// </summary>
	void clearOldGameAnimated() {
		if (gameReady) {
			lastTrashedCard = -1;
			gameReady = false;
			showScore = 0;
			score = 0;
			scoredA2 = scoredA3 = scoredA45 = false;
			time = -1;
			gameOverManager.hide ();
			int i = 0;

			bool stagger = true;
			int q = 0;
			// Deal sounds are thinned so they do not pile up. Piles with cards alternate between
			// starting with sound on or off, each pile sounds every other card, and piles with two
			// or fewer cards are silent.
			foreach (HandManager hand in piles) {
				bool soundGo = true;
				if(!stagger)
				{
					soundGo = false;
				}
				if (hand.cards.Count > 0) {
					stagger = !stagger;
				}

				int k = 0;
				// Cards are animated from the top of each pile down, delayed k × 0.05 s each. With
				// six cards the last starts moving after 0.25 s, and each card is destroyed after
				// 1 + k × 0.5 s.
				for(int c = hand.cards.Count - 1; c >= 0; c--) {
					var card = hand.cards[c];
					card.lerpActive = false;
					var holderPos = card.gameObject.transform.position.MoveYTo(-15f);
					LeanTween.move(card.gameObject, holderPos, 1f).setEase(clearCardsCurve).setDelay(k * 0.05f);
					Destroy(card.gameObject, 1f + k * 0.50f);
					LeanTween.rotateAroundLocal (card.gameObject, new Vector3(0, 0, 1), 200, 1f).setEase(clearCardsCurve).setDelay(k * 0.05f);
					if(hand.cards.Count > 2)
					{
						if (soundGo) {
							StartCoroutine (playDealCardSoundIn (k * 0.05f));
						}
						soundGo = !soundGo;
					}
				k++;
				}
				hand.turnOffSelector();
				hand.bonus.gameObject.SetActive(false);
				hand.clearCards();
				hand.SendMessage("resetFlyaways");
				if(q > 5)
				{
					if (modeName == vegasModeName || modeName == gritModeName) {
						hand.SendMessage ("hide");
					}
				}
				q++;
				// i ends as the largest card count in any pile. With 8 cards the next game starts
				// after 8 × 0.05 + 0.5 = 0.9 s, or 1.4 s if no game has ever been started.
				if (k > i) {
					i = k;
				}
			}
			scoringHand.clearCards ();
			trashPile.deleteCards ();
			bonusCard.deleteCards ();

			var tempPos = trash.transform.localPosition;
			tempPos.x = trashOutPosition;
			trash.transform.localPosition = tempPos;

			tempPos = trashReusable.transform.localPosition;
			tempPos.x = trashOutPosition;
			trashReusable.transform.localPosition = tempPos;
			if (gameStarted) {
				StartCoroutine (launchFunctionIn (((float)i) * 0.05f + 0.5f, tryAgainTarget));
			}
			else {
				StartCoroutine (launchFunctionIn (((float)i) * 0.05f + 1f, tryAgainTarget));
			}
		}
	}

	/// <summary>
	/// Waits the given seconds, then runs the action; used to delay tutorials and the next game.
	/// </summary>
	IEnumerator launchFunctionIn(float waitTime, Action func) {
		yield return new WaitForSeconds (waitTime);
		func ();
	}

	/// <summary>
	/// Pulses the trash icon that would be used next: trash when only one trash is left, otherwise
	/// trashReusable.
	/// </summary>
	void wiggleTrash(float delay) {
		var obj = trashReusable;
		if (ditchesRemaining == 1) {
			obj = trash;
		}
		LeanTween.cancel(obj);
		obj.transform.localScale = new Vector3(1, 1, 1);
		LeanTween.scale(obj, obj.transform.localScale * .2f, 2).setEase(LeanTweenType.punch).setDelay(delay);
	}
	void cancelTrashWiggle() {
		//Cancel both, we switch back and forth, but the lean tween wiggle is a loop, so it wouldn't stop until the second one expires.
		LeanTween.cancel(trashReusable);
		LeanTween.cancel(trash);
		trashReusable.transform.localScale = new Vector3(1, 1, 1);
		trash.transform.localScale = new Vector3(1, 1, 1);
	}

	private IEnumerator playDealCardSoundIn(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		playSND_DealCardsIn();
	}

	/// <summary>
	/// Two seconds after the bonus card lands, shows the card tutorial once outside Vegas and Grit.
	/// It also marks the game ready and the camera on the table, since the intro game starts there.
	/// Failing that, it shows the Fifteens tutorial once when cribbage mode is on.
	/// </summary>
	private IEnumerator checkToShowFirstTutorialIn(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		if (!doneTutorialCards && !(modeName == vegasModeName) && !(modeName == gritModeName)) {
			PlayerPrefs.SetInt("doneTutorialCards", 1);
			doneTutorialCards = true;
			doingIntroTutorial = false;
			gameReady = true;
			cameraOnGame = true;
			tutorialCards.show();
		}
		else if (!doneTutorialCribbage && scoringHand.cribbageMode == true) {
			PlayerPrefs.SetInt("doneTutorialCribbage", 1);
			doneTutorialCribbage = true;
			tutorialCribbage.show();
		}
	}

	/// <summary>
	/// Waits for any open tutorial to close before showing the after-trash tutorial, which also
	/// marks the trash tutorial done.
	/// </summary>
	private IEnumerator showTutorialTrashPostIn(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		while (showingTutorial) {
			yield return null;
		}
		if (!doneTutorialTrashPost) {
			PlayerPrefs.SetInt("doneTutorialTrashPost", 1);
			doneTutorialTrashPost = true;
			doneTutorialTrash = true;
			PlayerPrefs.SetInt("doneTutorialTrash", 1);

			i_trashes.setActive(false);
			tutorialTrashPost.show();
		}
	}

	void showTutorialVegasOverviewCard2() {
		tutorialVegasOverviewCard2.show ();
		vegasManager.enterBet ();
	}

	/// <summary>
	/// Shown once. modeName is switched to Grit only so that saveVegasState writes a fresh Grit
	/// bank under Grit keys. It is then set to single rather than back to its previous value.
	/// </summary>
	public void showTutorialGrit() {
		if (!doneTutorialGrit) {
			PlayerPrefs.SetInt("doneTutorialGrit", 1);
			doneTutorialGrit = true;
			tutorialGrit.show();
			modeName = gritModeName;
			vegasManager.madeWager = false;
			vegasManager.currentWagerLevel = 0;
			vegasManager.cashMultiplier = 0f;
			totalVegasSavings = ObscuredPrefs.GetInt("vegasStateTotalSavings_grit", 500);
			saveVegasState ();
			vegasManager.setupMainMenuText ();
			modeName = singleModeName;
		}
	}

	public void showTutorialAlreadyPurchased()
	{
		if (!doneTutorialAlreadyPurchased) {
			PlayerPrefs.SetInt ("doneTutorialAlreadyPurchased", 1);
		}
	}

	/// <summary>
	/// Once the trash tutorial has been seen, this entry point trashes the single selected card
	/// directly, provided a trash is left.
	/// </summary>
	void showTutorialTrash() {
		if (doneTutorialTrash) {
			if (scoringHand.cards.Count == 1 && ditchesRemaining > 0) {
				cashIn ();
			}
			return;
		}
		PlayerPrefs.SetInt("doneTutorialTrash", 1);
		doneTutorialTrash = true;
		i_trashes.setActive(false); //so the bounce doesn't continue while the tutorial is active
		tutorialTrash.show();
	}
	void showTutorialBonus() {
		if(!showingTutorial) {
			PlayerPrefs.SetInt("doneTutorialBonus", 1);
			doneTutorialBonus = true;
			i_bounus.setActive(false);//so the bounce doesn't continue while the tutorial is active
			tutorialBonus.show();
		}
	}
	/// <summary>
	/// The tournament shows the five-card bonus tutorial; other modes show the Vegas jackpot
	/// tutorial. Both are skipped while another tutorial is open.
	/// </summary>
	void showTutorialJackpot() {
		if(!showingTutorial) {
			if (modeName == "tournament") {
				PlayerPrefs.SetInt("doneTutorial5CardBonus", 1);
				PlayerPrefs.Save();
				doneTutorial5CardBonus = true;
				i_jackpot.setActive(false);//so the bounce doesn't continue while the tutorial is active
				tutorial5CardBonus.show();
			} else {
				PlayerPrefs.SetInt("doneTutorialVegasJackpot", 1);
				doneTutorialVegasJackpot = true;
				i_jackpot.setActive(false);//so the bounce doesn't continue while the tutorial is active
				tutorialVegasJackpot.show();
			}
		}
	}
	private void showTutorialBelowZero()
	{
		if (!showingTutorial) {
			PlayerPrefs.SetInt("doneTutorialVegasZero", 1);
			doneTutorialVegasZero = true;
			tutorialVegasZero.show();
		}
	}
	private void showTutorialVegasOverview() {
		if(!showingTutorial) {
			if (!doneTutorialVegasOverview) {
				PlayerPrefs.SetInt("doneTutorialVegasOverview", 1);
				doneTutorialVegasOverview = true;
				tutorialVegasOverview.show();
			}
			else if(!doneTutorialVegasOverview2){
				showTutorialVegasOverview2 ();
			}
		}
	}
	private void showTutorialVegasOverview2() {
		if(!showingTutorial) {
			tutorialVegasOverview2.show();
		}
	}

	/// <summary>
	/// Ends the game 0.75 s later through the same path checkForHands uses.
	/// </summary>
	public void forceGameOver()
	{
		StartCoroutine (endGameIn (0.75f));
	}

	/// <summary>
	/// Shows results and records statistics for the finished game. Statistics, achievements and
	/// cloud saves are only written when time &gt; 0, meaning at least one cash-in happened.
	/// </summary>
	private IEnumerator endGameIn(float waitTime) {
		yield return new WaitForSeconds(waitTime);

		if (modeName == "tournament")
		{
			// The tournament score is submitted locally, and the saved tournament id is deleted so
			// that tryLoadTournamentState will not resume this game.
			Tournament.Scripts.LocalHighscoreData.LocalHighscoreListManager.Instance.submitScore(score, "!", modeName, tournamentId);
			ObscuredPrefs.DeleteKey("tournamentseedName");
		}

		if (modeName == "tournament") {
			tryAgainButton.text = "Play Again";
		} else {
			tryAgainButton.text = "Done";
		}
		if (time > 0) {

			if (modeName == "tournament") {
				tryAgainButton.text = "Done";
			}

			if (modeName == vegasModeName || modeName == gritModeName) {
				int winnings = 0;
				// Winnings are the score times the multiplier, floored: 45 × 1.5 gives 67.
				winnings = Mathf.FloorToInt ((float)score * vegasManager.cashMultiplier);

				// Only the highest bank milestone crossed by this game fires. A bank of 900 plus
				// 700 winnings reaches 1600, which fails the four higher checks and calls
				// show1000Bet, skipping the lower one.
				if (totalVegasSavings < 100000 && totalVegasSavings + winnings >= 100000) {
					achievements.show100000Bet ();
				}
				else if (totalVegasSavings < 50000 && totalVegasSavings + winnings >= 50000) {
					achievements.show50000Bet ();
				}
				else if (totalVegasSavings < 25000 && totalVegasSavings + winnings >= 25000) {
					achievements.show25000Bet ();
				}
				else if (totalVegasSavings < 10000 && totalVegasSavings + winnings >= 10000) {
					achievements.show10000Bet ();
				}
				else if (totalVegasSavings < 1500 && totalVegasSavings + winnings >= 1500) {
					achievements.show1000Bet ();
				}
				else if (totalVegasSavings < 1000 && totalVegasSavings + winnings >= 1000) {
					achievements.show500Bet ();
				}

				if (modeName == gritModeName) {
					if (totalVegasSavings < 100 && totalVegasSavings + winnings > 100) {
						achievements.achieve ("BOLD");
					}
					if (totalVegasSavings < 50 && totalVegasSavings + winnings > 50) {
						achievements.achieve ("FOOLISH");
					}
				}

				// A table clear recomputes winnings with the clear bonus (column 3 of
				// rowClearBonus for the wager level) added to the multiplier. A score of 40 with
				// multiplier 1.5 and bonus 0.5 pays 80. The milestone checks above used the value
				// before the clear bonus.
				if (tCards == 0) {
					winnings = Mathf.FloorToInt ((int)score * (vegasManager.cashMultiplier + vegasManager.rowClearBonus[vegasManager.currentWagerLevel,3]));
				}
				totalVegasSavings += winnings;

				if (modeName == gritModeName) {
					if(totalVegasSavings <= 0)
					{
						tryAgainButton.text = "Done";
					}
				}

				// The multiplier text is red below 1, grey at exactly 1, gold above 3 and green
				// otherwise.
				string multiplierColor = "";
				if (vegasManager.cashMultiplier < 1) {
					multiplierColor = "<#BE3A46>";
				} else if (vegasManager.cashMultiplier == 1) {
					multiplierColor = "<#aaaaaa>";
				} else if (vegasManager.cashMultiplier > 3) {
					multiplierColor = "<#FCCD32>";
				} else {
					multiplierColor = "<#94B77B>";
				}

				GO_scoreText.text = "Won: $" + score + multiplierColor + " x " + vegasManager.cashMultiplier.ToCommaStringDecimal ();
				var go1 = GO_scoreText.gameObject.GetComponent<TimedObject>();
				go1.showAuxObject = false;
				go1.doAuxFunction = false;

				if (tCards == 0) {
					go1.doAuxFunction = true;
				}

				GO_timeText.text = "Total: $" + winnings.ToCommaString ();
				GO_timeText.gameObject.GetComponent<TimedObject>().showThis = true;

				if (winnings > biggestWin) {
					var go = GO_timeText.gameObject.GetComponent<TimedObject>();
					go.showAuxObject = true;
					go.auxObject.GetComponent<TextMeshPro>().text = "New Biggest Win!";
				}
				else {
					GO_timeText.gameObject.GetComponent<TimedObject>().showAuxObject = false;
				}

				// The bank line shows the bank before this game's winnings were added.
				if (totalVegasSavings - winnings > 0) {
					GO_totalClearText.text = "Total Bank: <#94B77B>$" + (totalVegasSavings - winnings).ToCommaString();
				}
				else {
					GO_totalClearText.text = "Total Bank: <#BE3A46>-$" + (((totalVegasSavings - winnings) * -1).ToCommaString());
				}
				GO_totalClearText.gameObject.GetComponent<TimedObject>().showThis = true;

				GO_totalClearText.gameObject.GetComponent<TimedObject>().showAuxObject = false;
				GO_totalClearText.gameObject.GetComponent<TimedObject>().doAuxFunction = true;

				// In Vegas and Grit the stored highscore is the bank, not the game score.
				if (totalVegasSavings > highscore) {
					ObscuredPrefs.SetInt ("highscore_" + modeName, totalVegasSavings);
				}

				lifetimeWins += winnings;
				ObscuredPrefs.SetInt ("lifetimeWins_" + modeName, lifetimeWins);

				if (winnings > biggestWin) {
					biggestWin = winnings;
					ObscuredPrefs.SetInt("biggestWin_" + modeName, biggestWin);
				}

				if (modeName == vegasModeName) {
					if (totalVegasSavings > 750) {
						achievements.achieve ("UP");
					}
					if (totalVegasSavings > 1000) {
						achievements.achieve ("DOUBLER");
					}
					if (totalVegasSavings > 1500) {
						achievements.achieve ("HIGHROLLER");
					}
					if (totalVegasSavings > 2000) {
						achievements.achieve ("HIGHESTROLLER");
					}
					if (biggestWin > 150) {
						achievements.achieve ("MONEY");
					}
					if (biggestWin > 300) {
						achievements.achieve ("MONEYMONEY");
					}
					if (biggestWin > 550) {
						achievements.achieve ("MONEYMONEYMONEY");
					}
					if (biggestWin > 750) {
						achievements.achieve ("MONEYMONEYMONEYMONNAAYY");
					}
				}

				//Force a Clear in Vegas Mode - it'll save their state and loadState will restore the sub_manager
				int savedWagerLevel = vegasManager.currentWagerLevel;

				vegasManager.resetVegasGame ();
				saveVegasState ();

				if (tCards == 0) {
					vegasManager.currentWagerLevel = savedWagerLevel;
				}
			}
			else if (modeName == singleSeededModeName || modeName == doubleSeededModeName) {
				// In seeded modes a clear either offers the next deck or, once completedLevel
				// returns false, ends the page and returns to the menu; a loss offers a retry.
				if (tCards == 0) {
					if (seededManager.completedLevel()) {
						tryAgainButton.text = "Next Deck";
					}
					else {
						tryAgainButton.text = "Page Complete!";
						tryAgainTarget = new Action (moveCameraUp);
					}
				}
				else {
					tryAgainButton.text = "Try Again";
				}
				GO_scoreText.gameObject.GetComponent<TimedObject>().doAuxFunction = false;
				GO_scoreText.gameObject.GetComponent<TimedObject>().showAuxObject = false;
				GO_scoreText.text = "Final Score: " + score;
			}
			else {
				GO_scoreText.gameObject.GetComponent<TimedObject>().doAuxFunction = false;
				if (score == 0) {
					achievements.achieve ("BUMMER");
				}
				// A new highscore is shown, stored and kept in the field for the mode-specific
				// achievement checks below.
				if (score > highscore) {
					GO_scoreText.gameObject.GetComponent<TimedObject>().showAuxObject = true;
					GO_scoreText.gameObject.GetComponent<TimedObject>().auxObject.GetComponent<TextMeshPro>().text = "New Highscore!";
					ObscuredPrefs.SetInt ("highscore_" + modeName, score);
					highscore = score;
				}
				else {
					GO_scoreText.gameObject.GetComponent<TimedObject>().showAuxObject = false;
				}
				if (modeName == singleModeName) {
					if (highscore > 1600) {
						achievements.achieve ("GREAT");
					}
					if (highscore > 1800) {
						achievements.achieve ("GREATER");
					}
					if (highscore > 2000) {
						achievements.achieve ("GREATEST");
					}
				}
				else if (modeName == doubleModeName) {
					if (highscore > 2000) {
						achievements.achieve ("BRIGHT");
					}
					if (highscore > 2200) {
						achievements.achieve ("GIFTED");
					}
					if (highscore > 2600) {
						achievements.achieve ("EXCEPTIONAL");
					}
					if (highscore > 2800) {
						achievements.achieve ("GENIUS");
					}
				}
				else if (modeName == "tournament") {
					if (highscore > 5000) {
						achievements.achieve ("5000SCORE");
					}
				}

				GO_scoreText.text = "Final Score: " + score;
			}

			totalGamesFinished++;
			ObscuredPrefs.SetInt ("totalGamesFinished_" + modeName, totalGamesFinished);
			// The games-played achievements count only the five main modes; seeded and tournament
			// games are left out.
			int gamesFinishedAllModes = ObscuredPrefs.GetInt ("totalGamesFinished_single", 0) +
				ObscuredPrefs.GetInt ("totalGamesFinished_double", 0) +
				ObscuredPrefs.GetInt ("totalGamesFinished_cribbage", 0) +
				ObscuredPrefs.GetInt ("totalGamesFinished_vegas", 0) +
				ObscuredPrefs.GetInt ("totalGamesFinished_grit", 0);
			if (gamesFinishedAllModes > 100) {
				achievements.achieve ("INTERESTED");
			}
			if (gamesFinishedAllModes > 500) {
				achievements.achieve ("COMMITTED");
			}
			if (gamesFinishedAllModes > 1000) {
				achievements.achieve ("OBSESSED");
			}
			avgScore += score;
			ObscuredPrefs.SetInt ("avgScore_" + modeName, avgScore);

			// The fewest-turns record only updates on a table clear.
			if (tCards == 0 && numTurns < ObscuredPrefs.GetInt ("numTurns_" + modeName, 99999)) {
				ObscuredPrefs.SetInt ("numTurns_" + modeName, numTurns);
			}
			// Each per-hand counter is added to its stored lifetime total and written back. The
			// fields then hold lifetime totals until setupGameDefaults zeroes them.
			nPair += ObscuredPrefs.GetInt ("nPair_" + modeName, 0);
			ObscuredPrefs.SetInt ("nPair_" + modeName, nPair);
			n3Str += ObscuredPrefs.GetInt ("n3Str_" + modeName, 0);
			ObscuredPrefs.SetInt ("n3Str_" + modeName, n3Str);
			n15 += ObscuredPrefs.GetInt ("n15_" + modeName, 0);
			ObscuredPrefs.SetInt ("n15_" + modeName, n15);
			n3Kind += ObscuredPrefs.GetInt ("n3Kind_" + modeName, 0);
			ObscuredPrefs.SetInt ("n3Kind_" + modeName, n3Kind);
			n5Str += ObscuredPrefs.GetInt ("n5Str_" + modeName, 0);
			ObscuredPrefs.SetInt ("n5Str_" + modeName, n5Str);
			nFull += ObscuredPrefs.GetInt ("nFull_" + modeName, 0);
			ObscuredPrefs.SetInt ("nFull_" + modeName, nFull);
			nFlush += ObscuredPrefs.GetInt ("nFlush_" + modeName, 0);
			ObscuredPrefs.SetInt ("nFlush_" + modeName, nFlush);
			n4Kind += ObscuredPrefs.GetInt ("n4Kind_" + modeName, 0);
			ObscuredPrefs.SetInt ("n4Kind_" + modeName, n4Kind);
			nStrFlush += ObscuredPrefs.GetInt ("nStrFlush_" + modeName, 0);
			ObscuredPrefs.SetInt ("nStrFlush_" + modeName, nStrFlush);
			ObscuredPrefs.Save();
			cloudDataManager.saveMode (modeName);
			if (modeName == vegasModeName || modeName == gritModeName) {
				cloudDataManager.saveVegasMode (modeName);
			}
		}

		// Clearing the save here means a finished game is never restored by loadState.
		clearState ();
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("mode", modeName);
		parameters.Add("score", score.ToString());

		// Analytics
		if (tCards == 0) {
			FlurryAnalytics.logEvent ("Win", parameters);
		} else {
			FlurryAnalytics.logEvent ("Loss", parameters);
		}

		if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
			Debug.Log("[Zalmevel] SUBMITTING SczoRE AFTEREMAUCHTC");
			// Vegas and Grit submit the bank to the score board; other modes submit the game
			// score.
			if (modeName == vegasModeName || modeName == gritModeName) {
				GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(totalVegasSavings, getLeaderboardID (modeName, "Score"), (bool success) => {});
			}
			else {
				GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(score, getLeaderboardID (modeName, "Score"), (bool success) => {});
			}
		}

		vegasManager.updateTeaserText ();

		gameOverManager.doGameOver();
	}

	/// <summary>
	/// Called when the second trash icon finishes tweening in, about 2.35 s into a deal. It acts
	/// only while the camera is on the table. A new Vegas or Grit game then opens the bet window
	/// and tutorials and saves its starting state before play is allowed.
	/// </summary>
	public void gameIsReady() {
		if (cameraOnGame) {
			if (modeName == vegasModeName || modeName == gritModeName) {
				if (justStartedNewGame) {
					if (!vegasManager.madeWager) {
						if(!doneTutorialVegasZero && totalVegasSavings < 0)
						{
							showTutorialBelowZero ();
						}
						vegasManager.showBetWindow ();
					}
					showTutorialVegasOverview ();
					setTotalVegasSavingsText ();
					saveVegasState ();
				}
			}
			justStartedNewGame = false;
			gameReady = true;
		}
	}

	/// <summary>
	/// Shuffles and deals a new table for modeName, scheduling every card as a coroutine 0.01 s
	/// apart. gameIsReady runs after the trash icons arrive.
	/// </summary>
	void dealGame() {
		// Vegas and Grit use fixed spacing; other modes space piles dynamically and show their
		// bonus markers.
		if (modeName == gritModeName || modeName == vegasModeName) {
			foreach (HandManager pile in piles) {
				pile.dynamicSpacing = false;
				pile.cardSpacing = -1;
			}
		}
		else {
			foreach (HandManager pile in piles) {
				pile.dynamicSpacing = true;
				pile.updateBonusFor(0.5f);
			}
		}

		// The trash icons tween in at 2 s and 2.1 s. The second tween's completion calls
		// gameIsReady, so the deal must finish within that time.
		LeanTween.cancel (trashReusable);
		LeanTween.moveLocalX (trashReusable, trashInPosition, 0.25f).setEase (LeanTweenType.easeOutCirc).setDelay (2f);
		StartCoroutine (playDealCardSoundIn (2f));

		LeanTween.cancel (trash);
		LeanTween.moveLocalX (trash, trashInPosition, 0.25f).setEase (LeanTweenType.easeOutCirc).setDelay (2.1f).setOnComplete(gameIsReady);
		StartCoroutine (playDealCardSoundIn (2.1f));

		gameStartTime = -1;
		Deck.Initialize ();
		Deck.Reset ();

		// The tournament shuffles with the tournament's seed and seeded modes with the chosen
		// seed, so those deals repeat exactly. Every other mode passes -99 to Shuffle.
		switch(modeName)
		{
		case "tournament":
			Deck.Shuffle (TournamentUtils.GetTournamentSeed(tournamentId));
			break;
		case doubleSeededModeName:
		case singleSeededModeName:
			Deck.Shuffle (seed);
			break;
		default:
			Deck.Shuffle (-99);
			break;
		}

		playDeal = true;
		float cardPause = .01f;

		int cardInSet = 0;
		int numberOfPacksDown = 1;

		// Double decks deal twice as many rounds. The bonus card is scheduled after the table
		// cards: at 1.02 s for double decks and 0.52 s otherwise.
		if (modeName == doubleModeName || modeName == doubleSeededModeName) {
			numberOfPacksDown = 2;
			StartCoroutine (dealCardToPileIn (102 * cardPause, bonusCard, true, -1));
		} else {
			StartCoroutine (dealCardToPileIn (52 * cardPause, bonusCard, true, -1));
		}

		//Start flipping on the mens
		for (int k = 0; k < 8 * numberOfPacksDown; k++) {
			int curPile = 0;
			for (int j = piles.Length - 1; j >= 0; j--) {
				HandManager pile = piles [j];
				int row = curPile / 3;
				if ((curPile + 2) * numberOfPacksDown > k) { //4, 2
					bool revealed = false;
					// This reveals only the last card each pile receives. Single deck: k > c holds
					// only in round c + 1. Double deck: k > 2c + 2 holds only in round 2c + 3. For
					// curPiles 7 and 8 that round never comes, so the checks below reveal their
					// final-round card explicitly.
					if (curPile * numberOfPacksDown < k - 2 * (numberOfPacksDown - 1)) { //only do it for the last 2 cards in the group
						revealed = true;
					}
					//For some reason, the math works out to get every other card for 9+ or who cares?!
					//Oh, the static card, we don't want it revealed. Such. Dumb.
					else if (curPile == 8 && k == 8 * numberOfPacksDown - 1) {
						revealed = true;
					} else if (curPile == 7 && k == 8 * numberOfPacksDown - 1) {
						revealed = true;
					} else if (curPile == 6 && k == 8 * numberOfPacksDown - 1) {
						revealed = true;
					}

					StartCoroutine (dealCardToPileIn (cardInSet * cardPause, pile, revealed, row));
					cardInSet++;
				}
				curPile++;
			}
		}
		// The intro tutorial slides the camera in from x = -13 while the cards are dealt.
		if (doingIntroTutorial) {
			LeanTween.cancel (camera);
			LeanTween.moveLocalX (camera, 0f, 1f).setDelay (0.1f).setEase (LeanTweenType.easeInOutCubic);
		}
	}

	/// <summary>
	/// Moves the view to the table and runs target when it arrives. In low motion target runs
	/// immediately; otherwise it runs when the 0.6 s camera tween completes. A null target means
	/// the table was already restored.
	/// </summary>
	void moveCameraDown(Action target) {
		GamesOverlayManager.SetVisible(false);

		fallingCardManager.fadeOutCards ();
		cameraOnGame = true;

		if (lowMotion) {
			gameMainMenuButtonOverlay.color = gameMainMenuButtonOverlay.color.NewAlpha(0.19607843f);
			fallingCardManager.pause ();
			if (target != null) {
				target ();
			}
		}
		else {
			LeanTween.cancel (gameMainMenuButtonOverlay.gameObject);
			LeanTween.value (gameMainMenuButtonOverlay.gameObject, gameMainMenuButtonOverlay.color, gameMainMenuButtonOverlay.color.NewAlpha(0.19607843f), 0.1f).setEase (LeanTweenType.easeInCirc).setOnUpdate((Color val) => {
				gameMainMenuButtonOverlay.color = val;
			});

			LeanTween.cancel (camera);
			LeanTween.moveLocalY (camera, 0f, .6f).setEase (LeanTweenType.easeInOutCubic).setOnComplete(target);
			LeanTween.cancel (background);
			// The menu background rises to y = 15.5, and the falling cards are paused only once it
			// is out of view.
			LeanTween.moveLocalY (background, 15.5f, .6f).setEase (LeanTweenType.easeInOutCubic).setOnComplete(fallingCardManager.pause);
			LeanTween.cancel (sideBar);
			LeanTween.moveLocalX (sideBar, -1.05f, .3f).setDelay (.2f).setEase (LeanTweenType.easeInOutCubic);
		}

		paused = false;
	}

	/// <summary>
	/// Returns to the main menu. It refreshes open statistics panels and teaser text, and performs
	/// any sign-in deferred from the intro tutorial. It saves the game in progress and queues the
	/// tournament panel.
	/// </summary>
	void moveCameraUp() {
		GamesOverlayManager.SetVisible(true);

		fallingCardManager.fadeInCards();
		cameraOnGame = false;

		// The sign-in label is found by name again here, like in Start.
		bool useGamecenter = (PlayerPrefs.GetInt("noGooglePlay", 0) == 0 ? true : false);
		var googlePlayObject = GameObject.Find("GooglePlayOptionText");
		var googleText = googlePlayObject.GetComponent<TextMeshPro>();

		foreach(var statsHandler in statistics)
		{
			if (statsHandler.gameObject.activeSelf)
			{
				if (statsHandler.open)
				{
					statsHandler.refreshStatistics();
				}
			}
		}

		if (vegasManager.VegasModeTeaser.activeSelf) {
			vegasManager.updateTeaserText ();
		}
		waitTimeForHintsTutorial = 10000f;
		fallingCardManager.unpause ();
		if (lowMotion) {
			camera.transform.localPosition = camera.transform.localPosition.MoveYTo (21.8f);
			sideBar.transform.localPosition = sideBar.transform.localPosition.MoveXTo (4f);
			LeanTween.cancel (hackyQuitTransformFix.gameObject);
			hackyQuitTransformFix.localScale = Vector3.one;
			gameMainMenuButtonOverlay.color = gameMainMenuButtonOverlay.color.NewAlpha(0f);
		}
		else {

			LeanTween.cancel (gameMainMenuButtonOverlay.gameObject);
			LeanTween.value (gameMainMenuButtonOverlay.gameObject, gameMainMenuButtonOverlay.color, gameMainMenuButtonOverlay.color.NewAlpha(0f), 0.1f).setOnUpdate((Color val) => {
				gameMainMenuButtonOverlay.color = val;
			});

			LeanTween.cancel (camera);
			LeanTween.moveLocalY (camera, 21.8f, .6f).setEase (LeanTweenType.easeInOutCubic).setOnComplete(completedMoveUp);
			LeanTween.cancel (background);
			LeanTween.moveLocalY (background, 9.5f, .6f).setEase (LeanTweenType.easeInOutCubic);
			LeanTween.cancel (sideBar);
			LeanTween.moveLocalX (sideBar, 4f, .3f).setDelay (.05f).setEase (LeanTweenType.easeInOutCubic);
		}

		//Init Gamecenter:
		if (initGamecenterLater && !loggedIntoGamecenter)
		{
			initGamecenterLater = false;
			if (useGamecenter)
			{
				GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) =>
				{
					if (success)
					{
						if (authenticationSucceededEvent != null)
						{
							authenticationSucceededEvent.Invoke(GooglePlayGames.PlayGamesPlatform.Instance.GetUserId());
						}
					}
					else
					{
						if (authenticationFailedEvent != null)
						{
							authenticationFailedEvent.Invoke(string.Empty);
						}
					}
				});
			}
			else
			{
				googleText.text = "SIGN IN";
			}
		}

		// Leaving the table mid-game saves it, so the same mode's goto* method can resume it with
		// loadState.
		if (!gameOverManager.gameover) {
			saveState ();
		}

		// The tournament id is read by the panel coroutine and only then cleared. It stays set
		// through the saveState call above, which needs it.
		if (!string.IsNullOrEmpty(tournamentId))
		{
			StartCoroutine(DisplayTournamentPanel(0.6f, tournamentId));
			tournamentId = string.Empty;
		}

		pauseMenuManager.hideComplete ();
		// In low motion completedMoveUp never runs, because there is no tween, so its gameReady =
		// false is applied here instead.
		if (lowMotion) {
			pauseMenuManager.hideComplete ();
			gameReady = false;
		}
		gameOverManager.hide ();
	}

	/// <summary>
	/// After the camera has moved, shows the tournament panel if the player is still on the menu.
	/// The highscore popup opens when server settings have not arrived, or when auto-show is
	/// enabled and no tournament id is still saved; the &amp;&amp; binds before the ||.
	/// </summary>
	IEnumerator DisplayTournamentPanel(float waitTime, string seedName) {
		yield return new WaitForSeconds(waitTime);

		if (!cameraOnGame)
		{
			tournamentsPanel.visible = true;
			if (!ServerSettingsManager.Instance.areSettingsReceived ||
				ServerSettingsManager.Instance.getBool("autoShowCurrentResultsInInsta", true) && !ObscuredPrefs.HasKey("tournamentseedName"))
			{
				NotificationsManager.Instance.DisplayHighscore("tournament", seedName,
					TournamentUtils.GetDisplayName(seedName), false, Tournament.Scripts.LocalHighscoreData.iOS.DownloadType.Online, false, false);
			}
		}
	}

	/// <summary>
	/// Runs when the camera tween reaches the menu. It blocks table input and, in Vegas or Grit
	/// with no wager placed, hides the betting UI left over from the table.
	/// </summary>
	void completedMoveUp() {
		gameReady = false;
		if (modeName == vegasModeName || modeName == gritModeName) {
			vegasManager.updateTeaserText ();
			if (!vegasManager.madeWager) {
				vegasManager.hideBetWindow ();
				vegasManager.hideBetInfo ();
			}
		}
	}

	/// <summary>
	/// Going to the background saves the game and coming back refreshes iCloud data, unless an ad
	/// is on screen. If it is, only a resumed interstitial is shown again. The news session is
	/// restarted either way with the current tracking consent.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if (!adHandler.displayingAd) {
			if (paused) {
				saveState();
			}
			else {
				cloudDataManager.refreshiCloudData();
			}
		} else {
			if (!paused) {
				Debug.Log ("returning from paused");
				if (adHandler.showingChartBoost) {
					Debug.Log ("finishing interstitial action");
					adHandler.reShowAd ();
				}
			}
		}
		NoodleNewsClient.StartSession ("google", !Gdpr.IsTrackingAllowed);
	}
	/// <summary>
	/// Quitting saves the game in progress unless an ad is showing.
	/// </summary>
	void OnApplicationQuit() {
		if (!adHandler.displayingAd) {
			saveState();
		}
	}
	/// <summary>
	/// Runs the first-frame init, animates the score display, advances the timer and checks the
	/// board one second after the last action. It also watches for silent sign-outs and the back
	/// key.
	/// </summary>
	void Update() {
		if (!inited) {
			init ();
			inited = true;
		}

		// In Vegas and Grit the displayed dollars climb by at most 2 per frame: with score 10 and
		// showScore 5 it shows 7, 9 and then 10. Other modes show the score at once.
		if (modeName == vegasModeName || modeName == gritModeName) {
			if (showScore < score) {
				showScore += Mathf.Min (2, (score - showScore));
			}
			txt_score.text = "$" + showScore;
		}
		else {
			showScore = score;
			txt_score.text = "" + showScore;
		}

		if (time >= 0 && !gameOverManager.gameover && !paused) {
			time += Time.deltaTime;
		}

		if (Time.time - lastActionTime > 1f && haventUpdatedHandCheck) {
			checkForHands();
		}

		handleGoogleUISignOut();
		handleBackButton();
	}

	/// <summary>
	/// Detects a Google Play sign-out that happened outside this code, such as from the leaderboard
	/// UI, by comparing the live state with the stored flag. It then runs the same sign-out
	/// handling.
	/// </summary>
	private void handleGoogleUISignOut()
	{
		if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() && GamecenterHandler.Instance.loggedIntoGameCenter)
		{
			//because the authentication changed silently, we need to change it and run logged out events:
			PlayerPrefs.SetInt("noGooglePlay", 1);

			if (userSignedOutEvent != null)
			{
				userSignedOutEvent();
			}
		}
	}

	/// <summary>
	/// The back key closes, in order of priority: the achievement list, the pause menu, the game by
	/// opening pause, or the options menu. From the plain main menu it quits the app.
	/// </summary>
	private void handleBackButton()
	{
		if (Input.GetKeyUp(KeyCode.Escape)) {

			if (achievements.showingList){
				achievements.hide ();
			} else if (cameraOnGame && this.paused == true) {
				//pause back to game
				pauseMenuManager.hide();
			} else if (cameraOnGame) {
				//pause menu
				menuButtonPressed();
			} else if (showingOptions) {
				returnFromOptions();
			} else {
				Application.Quit ();
			}
		}
	}

	/// <summary>
	/// Unsubscribing before subscribing keeps ExitOnBack attached only once however often the
	/// dialog opens.
	/// </summary>
	public void showExitDialog() {
		EtceteraAndroidManager.alertButtonClickedEvent -= ExitOnBack;
		EtceteraAndroidManager.alertButtonClickedEvent += ExitOnBack;
		EtceteraAndroid.showAlert ("Quit", "Are you sure you'd like to quit Sage Solitaire?", "Quit", "Cancel");
	}

	/// <summary>
	/// Quits only if the pressed button's text is exactly "Quit".
	/// </summary>
	public void ExitOnBack(string text)
	{
		Debug.Log ( "[Zalmevel] BUTTON TEXT : " + text);
		if (text == "Quit") {
			Application.Quit ();
		}
	}	

    /// <summary>
    /// Colours every pile's selector from the current hand. A single card shows the trash colour,
    /// even if it scores, then a scoring hand with the bonus suit, then any scoring hand, then
    /// none.
    /// </summary>
    void reColorSelections() {
        Color curSelect;
        if (scoringHand.cards.Count == 1) {
            curSelect = trashColor;
        }
        else if (scoringHand.curHandQuality > HandManager.HandQuality.Nothing && handIncludesBonus) {
            curSelect = bonusColor;
        }
        else if (scoringHand.curHandQuality > HandManager.HandQuality.Nothing) {
            curSelect = scoreColor;
        }
        else {
            curSelect = noColor;
        }
        foreach (HandManager hand in piles) {
            hand.selector.color = curSelect;
        }
    }

    /// <summary>
    /// Deals one card to the pile after waitTime; dealGame schedules every card through this.
    /// </summary>
    IEnumerator dealCardToPileIn(float waitTime, HandManager pile, bool faceUp, int row) {
        yield return new WaitForSeconds(waitTime);
        dealCardToPile(pile, faceUp, row);
    }


    /// <summary>
    /// Pops the next card and deals it to a pile, reshuffling a fresh deck if the deck runs out.
    /// Seeded modes reuse their seed; the other modes pass -99, as in dealGame.
    /// </summary>
    void dealCardToPile(HandManager pile, bool faceUp, int row) {

		if (!doingIntroTutorial) {
			if (faceUp) {
				playSND_DealFaceUp();
			} else {
				playSND_DealFaceDn();
			}
		}
        CardDef c = Deck.Pop() as CardDef;
        if (c == null) {
            //out of cards, need to wrap - right back around
            Deck.Reset();
			if ((modeName == doubleSeededModeName) || (modeName == singleSeededModeName)) {
				Deck.Shuffle (seed);
			}
			else {
				Deck.Shuffle (-99);
			}
            c = Deck.Pop() as CardDef;
        }
        if (c != null) {
			// During the intro tutorial cards appear at their pile with no sound. Otherwise they
			// fly in from dealPoint.
			if (!doingIntroTutorial) {
				dealCardDefToPile(pile, faceUp, row, c, dealPoint.position);
			} else {
				dealCardDefToPile(pile, faceUp, row, c, pile.transform.position);
			}
        }
    }

	/// <summary>
	/// Creates a card object, copies the definition into a new CardDef and adds it to pile. Face-up
	/// cards are created at 0° and face-down or paused ones turned 180° about y. The bonus card,
	/// with row -1, also starts the hand check and the tutorials.
	/// </summary>
	void dealCardDefToPile(HandManager pile, bool faceUp, int row, CardDef c1, Vector3 position) {

		GameObject card;
		if (faceUp && !paused) {
			card = Instantiate (cardPrefab, position, Quaternion.Euler (0, 0, 0));
		} else {
			card = Instantiate (cardPrefab, position, Quaternion.Euler (0, 180, 0));
		}

		card.name = "[" + c1.Text + "_" + c1.Symbol + "]";
		CardInfo cardInfo = card.AddComponent (typeof(CardInfo)) as CardInfo;
		cardInfo.init ();
		//copy the card def over
		cardInfo.def = new CardDef (c1.Text, c1.Symbol, c1.Pattern);
		// A definition whose Row is -99 takes the row argument; any other value, such as the saved
		// row of a loaded card, is kept.
		if (c1.Row == -99) {
			cardInfo.def.Row = row;
		} else {
			cardInfo.def.Row = c1.Row;
		}
		cardInfo.AddToHand (pile);
		cardInfo.cardArt = card.GetComponent<CardArtManager>();
		cardInfo.cardArt.setupSprite (c1.Suit, c1.Value, cardBGPattern);
		cardInfo.cardArt.setNightMode (nightMode);
		// Trash cards are drawn at 63% size and layered by count alone. Table cards are layered by
		// row × 10 + count, so the third card in row 2 sorts at 23.
		if (pile == trashPile) {
			cardInfo.cardArt.updateSortingLayer (pile.cards.Count);
			card.transform.localScale = card.transform.localScale * .63f;
		} else {
			cardInfo.cardArt.updateSortingLayer (row * 10 + pile.cards.Count);
		}

		// The bonus card is drawn above everything at layer 50 and at 63% size. It fixes bonusSuit
		// for the game and makes every pile recheck its bonus marker.
		if (row == -1) {
			bonusSuit = c1.Suit;
			cardInfo.cardArt.updateSortingLayer (50);
			card.transform.localScale = card.transform.localScale * .63f;

			foreach (HandManager hand in piles) {
				hand.checkForBonus (1.3f, true);
				hand.bonus.color = bonusColor;
			}
			lastActionTime = Time.time;
			haventUpdatedHandCheck = true;

			// The first-card tutorial waits two seconds so that it appears after the deal settles.
			StartCoroutine(checkToShowFirstTutorialIn(2f));

			if (!doneTutorialBonus) {
				i_bounus.setActive(true, 2.2f);
			}
			if (!doneTutorialTrash) {
				i_trashes.setActive(true, 2.4f);
			}
			if (!doneTutorialVegasJackpot) {
				if (modeName == vegasModeName || modeName == gritModeName) {
					i_jackpot.setActive(true, 2.2f);
				}
			}
		} else {
			// Table cards get a 2.2 by 3.05 box collider; the bonus card gets none.
			card.AddComponent(typeof(BoxCollider));
			var box = card.GetComponent<BoxCollider>();
			var size = box.size;
			size.x = 2.2f;
			size.y = 3.05f;
			box.size = size;
		}

		card.transform.SetParent(pile.transform);
		if (faceUp) {
			cardInfo.revealed = true;
		}
	}
	/// <summary>
	/// Adds a tapped card to the selection, reprices the hand with a select sound, and recolours
	/// the selectors. The card's value is also recorded in the trash pile's revealCards list.
	/// </summary>
	public void addCardToHand(CardInfo card) {
		waitTimeForHintsTutorial += 0.5f;
		scoringHand.addCard (card);
		checkPayout (true, false);
		reColorSelections ();

		trashPile.revealCards.Add (card.def.Value);
	}
	/// <summary>
	/// Removes the card from the selection and reprices with the deselect sound. One matching value
	/// is removed from revealCards.
	/// </summary>
	public void removeCardFromHand(CardInfo card) {
		scoringHand.removeCard (card);
		checkPayout (false, true);
		reColorSelections ();

		trashPile.revealCards.Remove (card.def.Value);
	}

	/// <summary>
	/// Evaluates the selection and updates the hand text, cash-in button, haul and sounds. A
	/// quality above Nothing is a scoring hand, one below Nothing is an unfinished hand with a
	/// title only, and exactly Nothing shows no hand.
	/// </summary>
	public void checkPayout(bool playSound = false, bool playRemoveSound = false) {
		haul = 0;
		newGameButton.SetActive (true);

		handIncludesBonus = scoringHand.checkHandForSuit (bonusSuit);
		scoringHand.curHandQuality = HandManager.HandQuality.Nothing;
		// processHand sets curHandQuality, so the reset above makes a failed evaluation read as
		// Nothing.
		scoringHand.processHand ();
		payoutTable.figureBonuses (scoringHand.curHandQuality, modeName == vegasModeName || modeName == gritModeName);

		if (scoringHand.curHandQuality > HandManager.HandQuality.Nothing) {
			if (modeName == vegasModeName || modeName == gritModeName) {
				txt_hand.text = "" + payoutTable.handTitle;
			} else {
				txt_hand.text = "" + payoutTable.handTitle + " - " + payoutTable.payout + "pts";
			}

			haul = payoutTable.payout;
			newGameButton.SetActive (false);
			// A hand with the bonus suit doubles the haul. In Vegas and Grit the text shows only
			// the payout, because cashIn adds it to the score only for bonus-suited hands.
			if (handIncludesBonus) {
				haul *= 2;
				if (modeName == vegasModeName || modeName == gritModeName) {
					txt_hand.text = "" + payoutTable.handTitle + " - <#94B77B>$" + payoutTable.payout;
				} else {
					txt_hand.text = "" + payoutTable.handTitle + " - " + payoutTable.payout + "<#FCCE38>x2</color>pts";
				}
			}

			// In the tournament, hands of four or more cards are also multiplied by the streak. A
			// 30-point payout with the bonus suit and streak 2 (multiplier 3) gives 30 × 2 × 3 =
			// 180.
			if (modeName == "tournament" && getStreakBonusMult () > 0 && scoringHand.cards.Count >= 4) {
				if (handIncludesBonus) {
					txt_hand.text = "" + payoutTable.handTitle + " - " + payoutTable.payout + "<#FCCE38>x2</color><#" + vegasManager.getStreakBonusColor () + ">x" + getStreakBonusMult () + "</color>pts";
				} else {
					txt_hand.text = "" + payoutTable.handTitle + " - " + payoutTable.payout + "<#" + vegasManager.getStreakBonusColor () + ">x" + getStreakBonusMult () + "</color>pts";
				}
			}
			else if (modeName == "tournament") {
				if (handIncludesBonus) {
					txt_hand.text = "" + payoutTable.handTitle + " - " + payoutTable.payout + "<#FCCE38>x2</color>pts";
				}
			}

			if (modeName == "tournament" && getStreakBonusMult () > 0 && scoringHand.cards.Count >= 4) {
				haul = haul * (getStreakBonusMult ());
			}

			cashInButton.setColor(scoreColor);
			cashInButton.setText("Cash In");
			if (playSound || playRemoveSound) {
				// Sound rises with hand size. Two cards play select2. Three cards, or any Fifteen,
				// play select3 if a two-card hand was seen since the selection was last empty,
				// otherwise select2. Four or more play select4. A two-card Fifteen takes the first
				// branch.
				if (scoringHand.cards.Count == 2) {
					playSND_PlaySelect(fx_select2);
					scoredA2 = true;
					foreach (CardInfo card in scoringHand.cards) {
						card.parentHand.pulseSelector(0.05f);
					}
				} else if (scoringHand.cards.Count == 3 || scoringHand.curHandQuality == HandManager.HandQuality.Fifteen) {
					scoredA3 = true;
					if (scoredA2) {
						playSND_PlaySelect(fx_select3);
					} else {
						playSND_PlaySelect(fx_select2);
					}
					foreach (CardInfo card in scoringHand.cards) {
						card.parentHand.pulseSelector(0.06f);
					}
				} else if (scoringHand.cards.Count >= 4) {
					scoredA45 = true;
					playSND_PlaySelect(fx_select4);
					foreach (CardInfo card in scoringHand.cards) {
						card.parentHand.pulseSelector(0.07f);
					}
				}
			}
        }
        else if (scoringHand.curHandQuality < HandManager.HandQuality.Nothing) {
            newGameButton.SetActive(false);
            txt_hand.text = payoutTable.handTitle;

            cashInButton.enabled = false;
            cashInButton.hide();
            if (playSound) {
                playSND_PlaySelect(fx_select);
            }
            if (playRemoveSound) {
                playSND_PlayDeselect();
            }
        }
        else {
            newGameButton.SetActive(true);
            if (scoringHand.cards.Count == 0) {
				scoredA2 = scoredA3 = scoredA45 = false;
            }

			txt_hand.text = "";

            // With nothing scoring, a single selected card turns the button into Trash, as long as
            // a trash is left.
            if (ditchesRemaining > 0 && scoringHand.cards.Count == 1) {
                cashInButton.setText("Trash");
                cashInButton.setColor(trashColor);
            }
            else {
                cashInButton.enabled = false;
                cashInButton.hide();
            }
            if (playSound) {
                playSND_PlaySelect(fx_select);
            }
            if (playRemoveSound) {
                playSND_PlayDeselect();
            }
        }
    }

    /// <summary>
    /// Scores the selected hand or trashes a single card, updating trashes, score, counters and
    /// achievements. It then reprices the now empty selection and schedules a board check.
    /// </summary>
    public void cashIn() {
		// The timer starts on the player's first cash-in, not when the cards are dealt.
		if (time == -1) {
			time = 0;
		}

       cancelWiggles();
       cancelTrashWiggle();
		waitTimeForHintsTutorial = Time.time + 10;

		// The streak rises on every tournament cash-in and drops to 0 on a trash. Because haul was
		// priced in checkPayout before this change, the first scoring hand pays × 1 and the next ×
		// 2.
		if (modeName == "tournament") {
			streakBonus += 1;
		}

		if (scoringHand.cards.Count == 1 && modeName == "tournament") {
			streakBonus = 0;
		}

		// The pinwheel and five-card achievements are only checked on five-card hands.
		if (scoringHand.cards.Count == 5) {
			checkForPinWheel ();
			checkForPinWheel2 ();
			if (scoringHand.curHandQuality == HandManager.HandQuality.StraightFlush && handIncludesBonus) { //must be suited at least
				achievements.achieve ("LUCKY");
			}
		}

		if (modeName == "tournament" && getStreakBonusMult() == 5 && scoringHand.cards.Count >= 4) {
			achievements.achieve ("X5ANY");
			if (scoringHand.curHandQuality == HandManager.HandQuality.StraightFlush && handIncludesBonus) { //must be suited at least
				achievements.achieve ("X5STRAIGHTFLUSH");
			}
			if (scoringHand.curHandQuality == HandManager.HandQuality.FourOfAKind) {
				achievements.achieve ("X5FOUROFAKIND");
			}
		}

		if (scoringHand.curHandQuality == HandManager.HandQuality.Fifteen) {
			if (scoringHand.cards.Count == 5) {
				achievements.achieve ("WASTEFUL");
			}
			else if (scoringHand.cards.Count == 6) {
				achievements.achieve ("REALLYWASTEFUL");
			}
			else if (scoringHand.cards.Count == 7) {
				achievements.achieve ("RIDICULOUSLYWASTEFUL");
			}
			else if (scoringHand.cards.Count == 9) {
				achievements.achieve ("UNBELIEVABLYWASTEFUL");
			}
		}

		if (scoringHand.curHandQuality > HandManager.HandQuality.Nothing) {
			lastTrashedCard = -1;
			numTurns++;
			trashPile.revealCards.Clear ();
            // Update globals for next trash and score.
			if (ditchesRemaining == 0) {
				doubleDitched = true;
				ditchesRemaining = 1;
				LeanTween.cancel (trash);
				LeanTween.moveLocalX (trash, trashInPosition, 0.25f).setDelay (1f).setEase (LeanTweenType.easeOutCirc);
				StartCoroutine (playDealCardSoundIn (1f));
			}
			else if (ditchesRemaining == 1) {
				ditchesRemaining = 2;
				LeanTween.cancel (trashReusable);
				LeanTween.moveLocalX (trashReusable, trashInPosition, 0.25f).setDelay (1f).setEase (LeanTweenType.easeOutCirc);
				StartCoroutine (playDealCardSoundIn (1f));
			}
			// Vegas and Grit do not add haul here; their score only grows from bonus-suited hands
			// further down.
			if (modeName != vegasModeName && modeName != gritModeName) {
				score += haul;
			}
			// Cards are used 0.1 s apart, in selection order.
			for (int i = 0; i < scoringHand.cards.Count; i++) {
				scoringHand.cards [i].use (i * .1f);
			}

			if (scoringHand.curHandQuality == HandManager.HandQuality.OnePair) {
				nPair++;
			}
			if (scoringHand.curHandQuality == HandManager.HandQuality.ThreeCardStraight) {
				n3Str++;
			}
			if (scoringHand.curHandQuality == HandManager.HandQuality.Fifteen) {
				n15++;
			}
			if (scoringHand.curHandQuality == HandManager.HandQuality.ThreeOfAKind) {
				n3Kind++;
			}
			if (scoringHand.curHandQuality == HandManager.HandQuality.Straight) {
				n5Str++;
			}
			if (scoringHand.curHandQuality == HandManager.HandQuality.FullHouse) {
				nFull++;
			}
			if (scoringHand.curHandQuality == HandManager.HandQuality.Flush) {
				nFlush++;
			}
			if (scoringHand.curHandQuality == HandManager.HandQuality.FourOfAKind) {
				n4Kind++;
			}
			if (scoringHand.curHandQuality == HandManager.HandQuality.StraightFlush) {
				nStrFlush++;
			}


			if (modeName == vegasModeName || modeName == gritModeName) {
				if (handIncludesBonus) {
					score += payoutTable.payout;
				}
			}

            //Score sound!
            audio.pitch = 1f;

            playSND_Score();
            scoringHand.clearCards();
		}
		else if (scoringHand.cards.Count == 1) {
			if (scoringHand.cards [0].parentHand.cards.Count > 1) {
				if (scoringHand.cards [0].parentHand.cards [scoringHand.cards [0].parentHand.cards.Count - 2].def.Value == scoringHand.cards [0].def.Value) {
					if (lastTrashedCard == scoringHand.cards [0].def.Value) {
						achievements.achieve ("JINX");
					}
					else {
						lastTrashedCard = scoringHand.cards [0].def.Value;
					}
				}
				else {
					lastTrashedCard = -1;
				}
			}

			numTurns++;
			trashPile.revealCards.Clear ();
            scoringHand.cards[0].discard();
			numTrashes++;
			// The icon that leaves matches the count after this trash: at 1 the reusable icon
			// slides out, at 0 the last one does.
			ditchesRemaining -= 1;

			if (!executedTutorialTrash) {
				executedTutorialTrash = true;
				PlayerPrefs.SetInt("executedTutorialTrash", 1);
			}

			if (!doneTutorialTrashPost) {
				StartCoroutine(showTutorialTrashPostIn(0.1f));
			}
			if (ditchesRemaining == 1) {
				LeanTween.cancel (trashReusable);
				LeanTween.moveLocalX (trashReusable, trashOutPosition, 0.25f).setEase (LeanTweenType.easeOutCirc);
				StartCoroutine (playDealCardSoundIn (.01f));
			} else {
				LeanTween.cancel (trash);
				LeanTween.moveLocalX (trash, trashOutPosition, 0.25f).setEase (LeanTweenType.easeOutCirc);
				StartCoroutine (playDealCardSoundIn (.01f));
			}

			playSND_Trash();
			scoringHand.clearCards();
		}
		checkPayout(false, false);

		// Any cash-in schedules checkForHands for one second later.
		haventUpdatedHandCheck = true;
		lastActionTime = Time.time;
		if (gameStartTime == -1) {
			gameStartTime = lastActionTime;
		}
	}

	/// <summary>
	/// Called for a pile whose row has been cleared. In Vegas and Grit a row whose bonus at the
	/// current wager level is zero only hides the marker. Other rows trigger the marker and add the
	/// bonus.
	/// </summary>
	public void addPileBonus(HandManager pile, int row) {
		if (modeName == vegasModeName || modeName == gritModeName) {
			if (vegasManager.rowClearBonus [vegasManager.currentWagerLevel, row] != 0) {
				if(!doneTutorialVegasJackpot)
				{
					i_jackpot.pulse();
				}
				pile.SendMessage ("trigger");
				//Wait a second for the message to go through, then addthe row bonus
				addRowBonus (row);
			}
			else {
				pile.SendMessage ("hide");
			}
		}
		else {
			//Wait a second for the message to go through, then addthe row bonus
			pile.SendMessage ("trigger");
			addRowBonus (row);
		}


	}
	/// <summary>
	/// Adds the row bonus once the sound and animation have played. Vegas and Grit raise the
	/// multiplier. The tournament adds 100, 200 or 300 points for rows 0, 1 and 2, and other modes
	/// add 50, 100 or 150.
	/// </summary>
	private IEnumerator addRowBonusIn(float delay, int row) {
		yield return new WaitForSeconds(delay);

		if (modeName == vegasModeName || modeName == gritModeName) {
			vegasManager.addToMultiplier (vegasManager.rowClearBonus [vegasManager.currentWagerLevel, row]);
		} else {
			if (modeName == "tournament") {
				if (row == 2) {
					score += 300;
				} else if (row == 1) {
					score += 200;
				} else if (row == 0) {
					score += 100;
				}
			} else {
				if (row == 2) {
					score += 150;
				} else if (row == 1) {
					score += 100;
				} else if (row == 0) {
					score += 50;
				}
			}
		}

		// Shows the pile-clear tutorial once, when exactly one group of three piles still holds
		// cards and a trash is left. Groups here are indices 0–2, 3–5 and 6–8.
		if (!doneTutorialPilesClear && !showingTutorial && ditchesRemaining > 0) {
			bool r1 = false;
			bool r2 = false;
			bool r3 = false;
			for (int i = 0; i < piles.Length; i++) {
				if (piles[i].cards.Count > 0) {
					if(i < 3)
					{
						r1 = true;
					}
					else if(i < 6)
					{
						r2 = true;
					}
					else if(i < 9)
					{
						r3 = true;
					}
				}
			}

			int rowsWithCards = 0;
			if (r1) {rowsWithCards ++; }
			if (r2) {rowsWithCards ++; }
			if (r3) {rowsWithCards ++; }

			if (rowsWithCards == 1) {
				PlayerPrefs.SetInt("doneTutorialPilesClear", 1);
				doneTutorialPilesClear = true;
				tutorialPilesClear.show ();
			}
		}
	}

	/// <summary>
	/// Plays the pile-complete sound after 0.35 s and adds the bonus after 0.95 s; both branches
	/// schedule the same work.
	/// </summary>
	public void addRowBonus(int row) {
		if (modeName == vegasModeName || modeName == gritModeName && vegasManager.rowClearBonus [vegasManager.currentWagerLevel, row] != 0) {
			StartCoroutine (playRowBonusSoundIn (.35f));
			StartCoroutine (addRowBonusIn (0.95f, row));
		}
		else {
			StartCoroutine (playRowBonusSoundIn (.35f));
			StartCoroutine (addRowBonusIn (0.95f, row));
		}
	}

	private IEnumerator playRowBonusSoundIn(float delay) {
		yield return new WaitForSeconds(delay);
		playSND_PileComplete ();
	}

	void cancelWiggles() {
		foreach (HandManager hand in piles) {
			if (hand.cards.Count > 0) {
				hand.cards[hand.cards.Count - 1].killWiggle();
			}
		}
	}

	/// <summary>
	/// Finds the best playable hand among the top cards and decides whether the game is over. It
	/// also checks table-layout achievements. It runs from Update one second after the last action.
	/// </summary>
	void checkForHands() {
		haventUpdatedHandCheck = false;
		for (int i = 0; i < topCards.Length; i++) {
			topCards[i] = null;
		}
		int j = 0;
		foreach (HandManager hand in piles) {
			if (hand.cards.Count == 0) {
				topCards[j] = null;
			} else {
				topCards[j] = hand.cards[hand.cards.Count - 1];
			}
			j++;
		}
		//Check to see if there is a game-ending hand...
		bestHandFinder.checkHands(topCards, scoringHand.cribbageMode);

		bool clear = true;
		// currentSuit stays -1 until a top card is seen, then holds that suit. It becomes -2 once
		// two suits differ, so any value of 0 or more means every top card shares one suit.
		int currentSuit = -1;
		int nonEmptyPiles = 0;
		tCards = 0;

		List<int> tableValue = new List<int> ();
		foreach (HandManager hand in piles) {
			if (hand.cards.Count > 0) {
				nonEmptyPiles++;
				int tableSuit = hand.cards[hand.cards.Count - 1].def.Suit;
				int tableValueOne = hand.cards [hand.cards.Count - 1].def.Value;

				if (currentSuit != tableSuit) {
					if (currentSuit == -1) {
						currentSuit = tableSuit;
					} else {
						currentSuit = -2;
					}
				}
				tableValue.Add (tableValueOne);
			}

			// clear stays true only if every pile holds exactly one card.
			if (hand.cards.Count != 1) {
				clear = false;
			}

			tCards += hand.cards.Count;
		}

		// The game ends when no hand can be made and no trash is left, or when the table is empty.
		if ((bestHandFinder.bestHand.curHandQuality <= HandManager.HandQuality.Nothing && ditchesRemaining <= 0)  || tCards == 0) {
			gameOverManager.gameover = true;

			// A clear only counts when time > 0, so at least one cash-in must have happened.
			if (tCards == 0 && time > 0) {
				GO_gameStyleText.text = "Table Clear!";
				totalClears ++;
				ObscuredPrefs.SetInt ("totalClears_" + modeName, totalClears);
				int clearsAllModes = ObscuredPrefs.GetInt ("totalClears_single", 0) +
					ObscuredPrefs.GetInt ("totalClears_double", 0) +
					ObscuredPrefs.GetInt ("totalClears_cribbage", 0) +
					ObscuredPrefs.GetInt ("totalClears_vegas", 0) +
					ObscuredPrefs.GetInt ("totalClears_grit", 0);
				if (clearsAllModes >= 1) {
					achievements.achieve ("FINALLY");
				}
				if (clearsAllModes >= 100) {
					achievements.achieve ("CLEAN");
				}
				if (clearsAllModes >= 250) {
					achievements.achieve ("IMMACULATE");
				}
				if (clearsAllModes >= 500) {
					achievements.achieve ("SPOTLESS");
				}
				if (numTrashes < leastTrashes) {
					leastTrashes = numTrashes;
					ObscuredPrefs.SetInt("leastTrashes_" + modeName, leastTrashes);
				}
				if (leastTrashes == 0) {
					achievements.achieve ("ENVIRONMENTALIST");
				}
				ObscuredPrefs.Save ();

				if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
					Debug.Log("[Zalmevel] SUBMITTING SCORE ");
					GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(totalClears, getLeaderboardID (modeName, "Clears"), (bool success) => {});
				}

				if (modeName != vegasModeName && modeName != gritModeName) {
					// The total shown is the count before this clear.
					GO_totalClearText.text = "Lifetime Clears: " + (totalClears - 1);
					GO_totalClearText.gameObject.GetComponent<TimedObject>().doAuxFunction = true;
					GO_totalClearText.gameObject.GetComponent<TimedObject>().showThis = true;
				}
			}
			else {
				GO_totalClearText.gameObject.GetComponent<TimedObject>().showThis = false;
				GO_gameStyleText.text = "Game Over";
			}
			if (tCards == 0) {
				if (modeName != vegasModeName && modeName != gritModeName) {
					GO_timeText.gameObject.GetComponent<TimedObject>().showThis = true;
					// The clear time is rounded to hundredths, so 43.217 becomes 43.22, and it
					// only counts if it beats the stored best. The leaderboard receives it in
					// milliseconds.
					time = Mathf.Round (time * 100) / 100;
					if (time < bestTime && time != -1) {
						bestTime = time;
						ObscuredPrefs.SetFloat("bestTime_" + modeName, bestTime);
						ObscuredPrefs.Save();

						if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated()) {
							GooglePlayGames.PlayGamesPlatform.Instance.ReportScore((long)(bestTime*1000), getLeaderboardID (modeName, "Time"), (bool success) => {});
						}

						GO_timeText.gameObject.GetComponent<TimedObject>().showAuxObject = true;
						TimedObject go = GO_timeText.gameObject.GetComponent<TimedObject>();
						go.showAuxObject = true;
						go.auxObject.GetComponent<TextMeshPro>().text = "New Best Time!";
					}
					else {
						GO_timeText.gameObject.GetComponent<TimedObject>().showAuxObject = false;
					}
					GO_timeText.text = "Time: " + time + "secs";

					if (bestTime < 50) {
						achievements.achieve ("SPEEDY");
					}
					if (bestTime < 40) {
						achievements.achieve ("LIGHTSPEEDY");
					}
				}
			}
			else {
				GO_timeText.gameObject.GetComponent<TimedObject>().showThis = false;
			}
			StartCoroutine (endGameIn(.75f));
        }
		// After sorting, highestInRow counts extra repeats in the longest run of equal values.
		// Five cards of the same value, [3,3,3,3,3], give 4.
		tableValue.Sort ();
		int cardSame = 0; //How many of the same number in a row
		int highestInRow = 0; //The longest string of the same value
		for (int i = 1; i < tableValue.Count; i++) {
			if (tableValue [i - 1] == tableValue [i]) {
				cardSame++;
				if (cardSame > highestInRow) {
					highestInRow = cardSame;
				}
			}
			else {
				cardSame = 0;
			}
		}
		if (highestInRow == 4) {
			achievements.achieve ("CHEATER");
		}

		// The layout achievements need all nine piles non-empty. Nine distinct values pass the
		// order check when they span exactly 8, such as 2 to 10. They also pass when the span is
		// 12 and the second-highest is 9, such as 1, 2, 3, 4, 5, 6, 7, 9, 13.
		if (nonEmptyPiles == 9) {
			if (clear) {
				achievements.achieve ("FLATLAND");
			}
			if (currentSuit >= 0) {
				achievements.achieve ("FASHIONABLE");
			}
			if (highestInRow == 0) {
				if (tableValue [tableValue.Count - 1] - tableValue [0] == 8) {
					achievements.achieve ("ORDERLY");
				}
				else if (tableValue [tableValue.Count - 1] - tableValue [0] == 12 && tableValue [tableValue.Count - 2] == 9) {
					achievements.achieve ("ORDERLY");
				}
			}
		}
	}

	/// <summary>
	/// Shows the lifetime total in the results. Vegas and Grit show the bank instead, red with a
	/// minus sign when not positive, and also refresh the bank label.
	/// </summary>
	void incrementLifetimeClears() {
		if (modeName == vegasModeName || modeName == gritModeName) {
			if (totalVegasSavings > 0) {
				GO_totalClearText.text = "Total Bank: <#94B77B>$" + totalVegasSavings.ToCommaString ();
			}
			else {
				GO_totalClearText.text = "Total Bank: <#BE3A46>-$" + ((totalVegasSavings) * -1).ToCommaString ();
			}
			GO_totalClearText.gameObject.GetComponent<TimedObject> ().adjustShareImage();
			setTotalVegasSavingsText ();
		}
		else {
			GO_totalClearText.text = "Lifetime Clears: " + totalClears;
			GO_totalClearText.gameObject.GetComponent<TimedObject> ().adjustShareImage();
		}
	}

	/// <summary>
	/// Adds the clear bonus for the current wager level to the multiplier, refreshes the result
	/// text, then resets and saves the Vegas game.
	/// </summary>
	void addClearBonusToMultiplier() {
		vegasManager.cashMultiplier += vegasManager.rowClearBonus [vegasManager.currentWagerLevel, 3];
		GO_scoreText.text = "Won: $" + score + "<#FCCD32> x " + vegasManager.cashMultiplier.ToCommaStringDecimal ();
		vegasManager.resetVegasGame ();
		saveVegasState ();
	}

	/// <summary>
	/// Wiggles the cards of the best available hand; with no hand, wiggles the next trash icon if a
	/// trash is left.
	/// </summary>
	void showHint() {
		if (bestHandFinder.bestHand.curHandQuality > HandManager.HandQuality.Nothing) {
			foreach (CardInfo card in bestHandFinder.bestHand.cards) {
				card.wiggle(0);
			}
		}
		else if (ditchesRemaining > 0) {
			wiggleTrash(0);
		}
	}

	/// <summary>
	/// Maps the internal mode to its display name. An unknown or unset mode gives an empty string.
	/// </summary>
	public string getModeName() {

		if (modeName == singleModeName) {
			return "Single Deck";
		}
		if (modeName == singleSeededModeName) {
			return "Seeded Single Deck";
		}
		if (modeName == doubleModeName) {
			return "Double Deck";
		}
		if (modeName == doubleSeededModeName) {
			return "Seeded Double Deck";
		}
		if (modeName == cribbageModeName) {
			return "Fifteens Mode";
		}
		if (modeName == vegasModeName) {
			return "Vegas Mode";
		}
		if (modeName == gritModeName) {
			return "True Grit Mode";
		}
		if (modeName == "tournament") {
			return "tournament";
		}

		return "";
	}

	/// <summary>
	/// Returns the leaderboard id for a mode and a type of "Score", "Time" or "Clears". Seeded
	/// modes, the tournament and unknown types give an empty string.
	/// </summary>
	public string getLeaderboardID(string mode, string type) {
		switch(mode) {
		case singleModeName:
			switch(type) {
			case "Score":
				return "YOUR_LEADERBOARD_ID_SINGLE_SCORE";
			case "Time":
				return "YOUR_LEADERBOARD_ID_SINGLE_TIME";
			case "Clears":
				return "YOUR_LEADERBOARD_ID_SINGLE_CLEARS";
			}
			break;
		case doubleModeName:
			switch(type) {
			case "Score":
				return "YOUR_LEADERBOARD_ID_DOUBLE_SCORE";
			case "Time":
				return "YOUR_LEADERBOARD_ID_DOUBLE_TIME";
			case "Clears":
				return "YOUR_LEADERBOARD_ID_DOUBLE_CLEARS";
			}
			break;
		case cribbageModeName:
			switch(type) {
			case "Score":
				return "YOUR_LEADERBOARD_ID_CRIBBAGE_SCORE";
			case "Time":
				return "YOUR_LEADERBOARD_ID_CRIBBAGE_TIME";
			case "Clears":
				return "YOUR_LEADERBOARD_ID_CRIBBAGE_CLEARS";
			}
			break;
		case vegasModeName:
			switch(type) {
			case "Score":
				return "YOUR_LEADERBOARD_ID_VEGAS_SCORE";
			case "Time":
				return "YOUR_LEADERBOARD_ID_VEGAS_TIME";
			case "Clears":
				return "YOUR_LEADERBOARD_ID_VEGAS_CLEARS";
			}
			break;
		case gritModeName:
			switch(type) {
			case "Score":
				return "YOUR_LEADERBOARD_ID_GRIT_SCORE";
			case "Time":
				return "YOUR_LEADERBOARD_ID_GRIT_TIME";
			case "Clears":
				return "YOUR_LEADERBOARD_ID_GRIT_CLEARS";
			}
			break;
		}
		return "";
	}

	/// <summary>
	/// Reverses getLeaderboardID into "mode_type" names such as "single_Score", or an empty string
	/// for unknown ids.
	/// </summary>
	public string getLeaderboardNameFromID(string leaderboardId) {
		switch (leaderboardId) {
		case "YOUR_LEADERBOARD_ID_SINGLE_SCORE": return "single_Score";
		case "YOUR_LEADERBOARD_ID_SINGLE_TIME": return "single_Time";
		case "YOUR_LEADERBOARD_ID_SINGLE_CLEARS": return "single_Clears";
		case "YOUR_LEADERBOARD_ID_DOUBLE_SCORE": return "double_Score";
		case "YOUR_LEADERBOARD_ID_DOUBLE_TIME": return "double_Time";
		case "YOUR_LEADERBOARD_ID_DOUBLE_CLEARS": return "double_Clears";
		case "YOUR_LEADERBOARD_ID_CRIBBAGE_SCORE": return "cribbage_Score";
		case "YOUR_LEADERBOARD_ID_CRIBBAGE_TIME": return "cribbage_Time";
		case "YOUR_LEADERBOARD_ID_CRIBBAGE_CLEARS": return "cribbage_Clears";
		case "YOUR_LEADERBOARD_ID_VEGAS_SCORE": return "vegas_Score";
		case "YOUR_LEADERBOARD_ID_VEGAS_TIME": return "vegas_Time";
		case "YOUR_LEADERBOARD_ID_VEGAS_CLEARS": return "vegas_Clears";
		case "YOUR_LEADERBOARD_ID_GRIT_SCORE": return "grit_Score";
		case "YOUR_LEADERBOARD_ID_GRIT_TIME": return "grit_Time";
		case "YOUR_LEADERBOARD_ID_GRIT_CLEARS": return "grit_Clears";
		}
		return "";
	}

	/// <summary>
	/// Shows the bank in the highscore slot, coloured by sign. A bank of -250 reads "-$250" in
	/// negVegas; 0 uses zeroVegas.
	/// </summary>
	public void setTotalVegasSavingsText() {
		if (totalVegasSavings < 0) {
			txt_highscore.color = negVegas;
			txt_highscore.text = "-$" + (totalVegasSavings * -1).ToCommaString();
		}
		else if (totalVegasSavings == 0) {
			txt_highscore.color = zeroVegas;
			txt_highscore.text = "$" + totalVegasSavings.ToCommaString ();
		}
		else {
			txt_highscore.color = posVegas;
			txt_highscore.text = "$" + totalVegasSavings.ToCommaString ();
		}
	}

	/// <summary>
	/// Awards the achievement when the hand uses piles whose names have 0, 2, 4, 6 and 8 as their
	/// sixth character, as in "Pile 4". In init's layout indices 0, 2, 4, 6 and 8 are the four
	/// corners and the centre.
	/// </summary>
	public void checkForPinWheel() {
		//check for 0, 2, 4, 6, 8
		bool temp = false;
		foreach (CardInfo card in scoringHand.cards) {
			if (card.parentHand.name[5] == '0') {
				temp = true;
				break;
			}
		}
		if (!temp) {
			return;
		}
		temp = false;
		foreach (CardInfo card in scoringHand.cards) {
			if (card.parentHand.name[5] == '2') {
				temp = true;
				break;
			}
		}
		if (!temp) {
			return;
		}
		temp = false;
		foreach (CardInfo card in scoringHand.cards) {
			if (card.parentHand.name[5] == '4') {
				temp = true;
				break;
			}
		}
		if (!temp) {
			return;
		}
		temp = false;
		foreach (CardInfo card in scoringHand.cards) {
			if (card.parentHand.name[5] == '6') {
				temp = true;
				break;
			}
		}
		if (!temp) {
			return;
		}
		temp = false;
		foreach (CardInfo card in scoringHand.cards) {
			if (card.parentHand.name[5] == '8') {
				temp = true;
				break;
			}
		}
		if (!temp) {
			return;
		}
		achievements.achieve("PINWHEEL_1");
	}

	/// <summary>
	/// Same check for 1, 3, 4, 5 and 7; in init's layout those indices form the centre and its four
	/// side neighbours.
	/// </summary>
	public void checkForPinWheel2() {
		//check for 1, 3, 4, 5, 7
		bool temp = false;
		foreach (CardInfo card in scoringHand.cards) {
			if (card.parentHand.name[5] == '1') {
				temp = true;
				break;
			}
		}
		if (!temp) {
			return;
		}
		temp = false;
		foreach (CardInfo card in scoringHand.cards) {
			if (card.parentHand.name[5] == '3') {
				temp = true;
				break;
			}
		}
		if (!temp) {
			return;
		}
		temp = false;
		foreach (CardInfo card in scoringHand.cards) {
			if (card.parentHand.name[5] == '4') {
				temp = true;
				break;
			}
		}
		if (!temp) {
			return;
		}
		temp = false;
		foreach (CardInfo card in scoringHand.cards) {
			if (card.parentHand.name[5] == '5') {
				temp = true;
				break;
			}
		}
		if (!temp) {
			return;
		}
		temp = false;
		foreach (CardInfo card in scoringHand.cards) {
			if (card.parentHand.name[5] == '7') {
				temp = true;
				break;
			}
		}
		if (!temp) {
			return;
		}
		achievements.achieve("PINWHEEL_2");
	}

	/// <summary>
	/// Closes the pause menu before opening the achievement list so the two do not overlap.
	/// </summary>
	void showAchievementsFromPause() {
		pauseMenuManager.hide();
		achievements.show ();
	}

	#region Audio

	/// <summary>
	/// Button presses reuse the second deal clip and a selection haptic. Like every sound here, it
	/// does nothing before init has loaded the clips.
	/// </summary>
	public void playButtonDownSound() {
		if (inited) {
			HapticFeedbackIOS.selectionFeedback();
			audio.PlayOneShot(fx_deal[1], 1f);
		}
	}

	void playSND_DealCardsIn() {
		if (inited) {
			HapticFeedbackIOS.selectionFeedback();
			audio.PlayOneShot(fx_deal[1], 1f);
		}
	}

	void playSND_DealFaceUp() {
		if (inited) {
			HapticFeedbackIOS.selectionFeedback();
			audio.PlayOneShot(fx_deal[3]);
		}
	}
	
	void playSND_DealFaceDn() {
		if (inited) {
			HapticFeedbackIOS.selectionFeedback();
			audio.PlayOneShot(fx_deal[0], 0.5f);
		}
	}
	/// <summary>
	/// The three-card clip adds impact haptic 0 and the four-or-more clip adds impact haptic 1, on
	/// top of the usual selection haptic.
	/// </summary>
	void playSND_PlaySelect(AudioClip select) {
		if (inited) {
			if (select == fx_select3) {
				HapticFeedbackIOS.impactFeedback(0);
			} else if (select == fx_select4) {
				HapticFeedbackIOS.impactFeedback(1);
			}
			HapticFeedbackIOS.selectionFeedback();
			audio.PlayOneShot(select);
		}
	}
	void playSND_PlayDeselect() {
		if (inited) {
			HapticFeedbackIOS.selectionFeedback();
			audio.PlayOneShot(fx_deselect);
		}
	}
	/// <summary>
	/// Scoring pairs the score clip with a success haptic; trashing, below, pairs the trash clip
	/// with a warning haptic.
	/// </summary>
	void playSND_Score() {
		if (inited) {
			HapticFeedbackIOS.notificationFeedbackSuccess();
			audio.PlayOneShot(fx_score);
		}
	}
	void playSND_Trash() {
		if (inited) {
			HapticFeedbackIOS.notificationFeedbackWarning();
			audio.PlayOneShot(fx_trash);
		}
	}
	void playSND_PileComplete() {
		if (inited) {
			HapticFeedbackIOS.notificationFeedbackSuccess();
			audio.PlayOneShot(pileComplete);
		}
	}
	#endregion

	#region AndroidClassEvents

	/// <summary>
	/// Fired if auth succeeds.
	/// </summary>
	public delegate void authenticationSucceededEventDelegate (string userID);

	/// <summary>
	/// Fired if auth fails.
	/// </summary>
	public delegate void authenticationFailedEventDelegate (string error);

	/// <summary>
	/// Fired after signOut.
	/// </summary>
	public delegate void userSignedOutEventDelegate();

	/// <summary>
	/// Fired after submitting a high score succeeds.
	/// </summary>
	public delegate void submitScoreSucceededEventDelegate (string leaderboardId, Dictionary<string, object> data);

	/// <summary>
	/// Fired after submitting a high score fails.
	/// </summary>
	public delegate void submitScoreFailedEventDelegate (string leaderboardId, string error);

	/// <summary>
	/// Fired after loading local/global scores successfully.
	/// </summary>
	public delegate void onLoadScoresSuccessDelegate (LeaderboardScoreData scores);

	/// <summary>
	/// Fired after loading local/global scores fails.
	/// </summary>
	public delegate void onLoadScoresFailureDelegate (string leaderboardId, string error);
	#endregion

}
