// The services of the scene: the settings assets, the manager singletons (notifications, server settings, highscore
// lists, cloud leaderboards, sign-in, medals) and the Insta tournament UI (tournaments, highscore and popup panels, the
// main menu's Insta entry).
using System.Collections.Generic;
using Library.Scripts;
using Library.Scripts.Managers;
using Library.Scripts.UI;
using Library.Scripts.UI.DisplayCollection.Tweens;
using Library.Scripts.UI.Displays;
using Library.Scripts.UI.TournamentsCompletePanel;
using Library.Scripts.Utils;
using StandIns;
using Tournament.Scripts.LocalHighscoreData;
using Tournament.Scripts.LocalHighscoreData.iOS;
using TMPro;
using UnityEngine;
using UButton = UnityEngine.UI.Button;

namespace SageHost
{
    public static partial class Scene
    {
        /// <summary>
        /// Both panels are made in BuildServices and read again in WireServices, which hands them
        /// to the SiegeManager. Until BuildServices runs they are null.
        /// </summary>
        public static TournamentsPanel Tournaments;
        public static HighscorePanel Highscores;

        /// <summary>
        /// Creates the two settings assets in code and registers each with Engine.AddResource under
        /// its type name, which is also the asset's own name.
        /// </summary>
        static partial void BuildAssets()
        {
            var settings = ScriptableObject.CreateInstance<Settings>();
            settings.name = nameof(Settings);
            Set(settings, "m_color", Rgb(0x4A90E2));
            Set(settings, "m_obscuredCryptoKey", "sagesolitaire");
            Set(settings, "m_checkIfFirstDownloadKey", "doneTutorialCards");
            Set(settings, "m_updateText", "New: Insta tournaments. Everyone plays the same deal; the best scores win medals.");
            Engine.AddResource(nameof(Settings), settings);

            var mechanics = ScriptableObject.CreateInstance<GameMechanicsController>();
            mechanics.name = nameof(GameMechanicsController);
            // This leaderboard name is the same string as the prefix of the local list config in
            // BuildServices and the name that the tournaments panel's Leaderboard button passes to
            // its TournamentEventHelper.
            mechanics.tournamentLeaderboards = new[] { "tournament" };
            Engine.AddResource(nameof(GameMechanicsController), mechanics);
        }

        // The managers wake in this order: the lists and the cloud before the notifications, which read them in Awake.
        static partial void BuildServices()
        {
            Add<TournamentsManager>("Tournaments Manager");
            var cloud = Add<LeaderboardsManager>("Leaderboards");
            Set(cloud, "IdentityPoolId", "us-east-1:6c1e2f0a-5d4b-4e2a-9b7c-3f8e1d2a4b5c");
            Set(cloud, "ClientId", "siegegames");
            Set(cloud, "GameId", "sagesolitaire");
            var lists = Add<LocalHighscoreListManager>("Highscore Lists");
            // The local lists keep up to 100 scores for the tournament prefix, and they are linked
            // to the cloud manager made above.
            lists.defaultConfigs = new List<LocalHighscoreListPrefixConfig>
            {
                new LocalHighscoreListPrefixConfig { prefix = "tournament", maxScores = 100 }
            };
            lists.cloudLeaderboardsManager = cloud;
            var gamecenter = Add<GamecenterHandler>("Gamecenter");
            // The GamecenterHandler works from the same local lists.
            gamecenter.localScores = lists;
            Add<ServerSettingsManager>("Server Settings");
            var notifications = Add<NotificationsManager>("Notifications");
            Add<ScoresManager>("Scores");

            // The notifications manager is wired only after every manager exists. Highscores is
            // stored as it is assigned, so WireServices can give the same panel to the
            // SiegeManager.
            Set(notifications, "m_gamecenterHandler", gamecenter);
            Set(notifications, "m_popup", BuildPopup());
            Set(notifications, "m_highscorePanel", Highscores = BuildHighscores());
            // The tournaments panel is linked to nothing here. WireServices attaches it to the
            // SiegeManager and to the main menu buttons.
            Tournaments = BuildTournaments();
        }

        // Called by Build after BuildCore (and before the scene wakes): the parts that hang on the core.
        static void WireServices()
        {
            Set(Manager, "m_tournamentsPanel", Tournaments);
            Set(Manager, "m_highScorePanel", Highscores);

            // The Insta label is itself the play button. Its TournamentText gets the button and
            // the text from the same object, and a tap calls the panel's PlayTournament.
            TextMeshPro insta = Text("Insta", MainMenu, 0f, -3.5f, "Insta");
            var deal = insta.gameObject.AddComponent<TournamentText>();
            var play = insta.gameObject.AddComponent<UButton>();
            play.onClick.AddListener(Tournaments.PlayTournament);
            Set(deal, "m_button", play);
            Set(deal, "m_text", insta);
            // The results button toggles the tournaments panel and carries a MedalsDisplay with
            // its own text. The three Insta rows sit at y -3.5, -4.6 and -5.5 under the menu.
            UButton results = UiButton("Insta Results", MainMenu, Tournaments.ToggleVisibility);
            results.transform.localPosition = new Vector3(0f, -4.6f, 0f);
            results.gameObject.AddComponent<TextMeshPro>();
            results.gameObject.AddComponent<MedalsDisplay>();
            Text("Tournament Length", MainMenu, 0f, -5.5f).gameObject.AddComponent<TournamentLengthText>();

            // The cloud leaderboard's debug calls, on the options screen, with their status line.
            var cloud = Object.FindObjectOfType<LeaderboardsManager>();
            // The status text sits below the three test buttons, which are spread at x -3.5, 0 and
            // 3.5. Each button is given the cloud manager's object and a method name.
            Set(cloud, "StatusField", Add<UnityEngine.UI.Text>("Leaderboard Status", OptionsMenu, 0f, -9.4f));
            Tap("Test Submit", OptionsMenu, -3.5f, -7.5f, cloud.gameObject, "TestSubmit");
            Tap("Test Get", OptionsMenu, 0f, -7.5f, cloud.gameObject, "TestGet");
            Tap("Friends Test", OptionsMenu, 3.5f, -7.5f, cloud.gameObject, "FriendsTest");
        }

        // A screen-space panel that starts hidden and fades its canvas; its shade shows only while it is up.
        static T HiddenPanel<T>(string name) where T : TweenDisplayableItem
        {
            // The Canvas and CanvasGroup are fetched from what Panel made, not added here.
            GameObject go = Panel(name);
            // A disabled canvas at alpha 0 keeps everything under it off the screen for
            // ScreenText.OnScreen until the panel is shown.
            go.GetComponent<Canvas>().enabled = false;
            go.GetComponent<CanvasGroup>().alpha = 0f;
            go.AddComponent<CanvasGroupTween>();
            Add<SetActiveTween>("Shade", go.transform);
            var panel = go.AddComponent<T>();
            Set(panel, "m_transitionImmediateFirstTime", true);
            return panel;
        }

        static TextMeshProUGUI Label(string name, Transform parent, string text = "")
        {
            var label = Add<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>
        /// Puts the label on the button's own object, which is why BuildHighscores can fetch it
        /// back with GetComponent for the page and friends texts.
        /// </summary>
        static UButton Labelled(UButton button, string text)
        {
            button.gameObject.AddComponent<TextMeshProUGUI>().text = text;
            return button;
        }

        static PopupPanel BuildPopup()
        {
            var popup = HiddenPanel<PopupPanel>("Popup");
            Transform t = popup.transform;
            Set(popup, "m_parentColor", popup.gameObject.AddComponent<ParentColor>());
            Set(popup, "m_titleText", Label("Title", t));
            Set(popup, "m_subTitleText", Label("Subtitle", t));
            Set(popup, "m_detailsText", Label("Details", t));
            Set(popup, "m_buttonOne", Labelled(UiButton("Ok", t), "Ok"));
            Set(popup, "m_buttonTwo", Labelled(UiButton("Nevermind", t), "Nevermind"));
            return popup;
        }

        static HighscorePanel BuildHighscores()
        {
            var panel = HiddenPanel<HighscorePanel>("Highscores");
            Transform t = panel.transform;
            Set(panel, "m_payouTitleText", Label("Title", t));
            // The title format has one slot: formatted with 12 it reads Insta #12.
            Set(panel, "m_titleFormat", "Insta #{0}");
            Set(panel, "m_displayText", Label("Status", t));
            // The loading and error objects start inactive and are handed to the panel, which
            // holds them from then on.
            TextMeshProUGUI loading = Label("Loading", t);
            loading.gameObject.AddComponent<LoadingText>();
            loading.gameObject.SetActive(false);
            Set(panel, "m_loadingObject", loading.gameObject);
            TextMeshProUGUI error = Label("Error", t);
            error.gameObject.SetActive(false);
            Set(panel, "m_errorText", error);
            // Two slots on two lines: formatting A and B gives A, a line break, then B.
            Set(panel, "m_errorFormat", "{0}\n{1}");
            Set(panel, "m_scoreResultsParent", Obj("Scores", t).transform);
            // The row template is an asset made by ScoreRow, not a child of this panel.
            Set(panel, "m_scoreResultsPrefab", ScoreRow());
            // The page buttons call the panel's own PageDown and PageUp, and each label is passed
            // to the panel beside its button. The friends label starts empty.
            UButton down = Labelled(UiButton("Page Down", t, panel.PageDown), "<");
            Set(panel, "m_downButton", down);
            Set(panel, "m_downButtonText", down.GetComponent<TextMeshProUGUI>());
            UButton up = Labelled(UiButton("Page Up", t, panel.PageUp), ">");
            Set(panel, "m_upButton", up);
            Set(panel, "m_upButtonText", up.GetComponent<TextMeshProUGUI>());
            UButton friends = Labelled(UiButton("Friends", t, panel.ToggleFriends), "");
            Set(panel, "m_friendsButton", friends);
            Set(panel, "m_friendsText", friends.GetComponent<TextMeshProUGUI>());
            // Back only hides the panel, and the button is kept in no field.
            UiButton("Back", t, () => panel.visible = false);
            return panel;
        }

        // One row of the highscore table: rank, player, score; every other row has a stripe.
        static ScoreResultsInfo ScoreRow()
        {
            // Engine.NewAsset makes the row apart from the scene, so its stripe, rank, player and
            // points children belong to the template.
            GameObject row = Engine.NewAsset("Score Row");
            var info = row.AddComponent<ScoreResultsInfo>();
            Set(info, "m_background", Obj("Stripe", row.transform));
            Set(info, "m_positionText", Label("Rank", row.transform));
            // The player name uses UnityEngine.UI.Text, while rank and points use TextMeshProUGUI.
            Set(info, "m_unityPlayerText", Add<UnityEngine.UI.Text>("Player", row.transform));
            Set(info, "m_resultsText", Label("Points", row.transform));
            return info;
        }

        static TournamentsPanel BuildTournaments()
        {
            var panel = HiddenPanel<TournamentsPanel>("Tournaments");
            Transform t = panel.transform;
            Label("Title", t, "Insta Tournaments");
            // Adds one MedalDisplay per medal type, in the order gold, silver, bronze, each on a
            // label named after its type.
            foreach (MedalType medal in new[] { MedalType.Gold, MedalType.Silver, MedalType.Bronze })
            {
                Set(Label(medal.ToString(), t).gameObject.AddComponent<MedalDisplay>(), "m_medalType", medal);
            }

            // The tournament row template has a button, a ParentColor and a CanvasGroup on its
            // root and four labels under it. With the formats below, deal 7 shows #7 and a score
            // of 350 shows 350 pts, while the medal label gets no format.
            GameObject row = Engine.NewAsset("Tournament");
            row.AddComponent<UButton>();
            row.AddComponent<ParentColor>();
            row.AddComponent<CanvasGroup>();
            var details = row.AddComponent<InstantTournamentDetails>();
            Set(details, "m_tournamentIDText", Label("Deal", row.transform));
            Set(details, "m_tournamentIDTextFormat", "#{0}");
            Set(details, "m_scoreText", Label("Result", row.transform));
            Set(details, "m_scoreTextFormat", "{0} pts");
            Set(details, "m_bulletText", Label("Medal", row.transform));
            Set(details, "m_completeInText", Label("Results In", row.transform));
            Set(details, "m_completeInTextFormat", "Complete in {0}");
            Set(panel, "m_prefabTournamentDetails", details);

            // A placeholder asset with fixed text, handed to the panel beside the row template.
            GameObject none = Engine.NewAsset("No Tournaments");
            none.AddComponent<TextMeshProUGUI>().text = "No tournaments played yet.";
            Set(panel, "m_noTournamentsItemPrefab", none);
            Set(panel, "m_detailsParent", Obj("List", t).transform);

            var helper = panel.gameObject.AddComponent<TournamentEventHelper>();
            UiButton("Leaderboard", t, () => helper.ShowLeaderboard("tournament"));
            // Close only hides the panel; the main menu's results button toggles it back.
            UiButton("Close", t, () => panel.visible = false);
            return panel;
        }
    }
}
