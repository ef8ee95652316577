// The menus of the scene: the options screen, the statistics under the main menu's mode rows, the hand list in the
// game, the seeded deck select and the legacy leaderboard panel.
using System.Collections.Generic;
using System.Linq;
using Tournament.Scripts.LocalHighscoreData.Prefabs;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

namespace SageHost
{
    public static partial class Scene
    {
        /// <summary>
        /// Everything here reads what BuildCore made: Manager, the OptionsMenu, MainMenu and
        /// SeededMenu transforms, and sm.background.
        /// </summary>
        static partial void BuildMenus()
        {
            BuildOptionsScreen(Manager);
            BuildStatisticsRows(Manager);
            BuildHandList(Manager);
            BuildSeededScreen(Manager);
        }

        /// <summary>
        /// Tapping the label calls the method on the manager; the value text beside it, at x 3, is
        /// returned so the manager can write the current setting into it.
        /// </summary>
        static TextMeshPro OptionToggle(string label, float y, string method)
        {
            Tap(label, OptionsMenu, -2f, y, Manager.gameObject, method);
            return Text(label + " Value", OptionsMenu, 3f, y);
        }

        // The Google Play leaderboards, three per mode; two sets, for the paid and the unpaid layout.
        static GameObject LeaderboardButtons(float y, GameObject target)
        {
            GameObject group = Obj("Leaderboards", OptionsMenu, 0f, y);
            string[] modes = { "Single", "Double", "Fifteens", "Vegas", "Grit" };
            for (int i = 0; i < modes.Length; i++)
            {
                // Modes 3 and 4, Vegas and Grit, are bank modes and get the bank labels and
                // suffixes instead of score, time and clears.
                bool bank = i > 2;
                string[] labels = bank ? new[] { "Bank", "Best Win", "Winnings" } : new[] { "Score", "Time", "Clears" };
                string[] suffixes = bank ? new[] { "", "BestWin", "LifetimeWinnings" } : new[] { "", "Time", "Clears" };
                for (int j = 0; j < 3; j++)
                    Tap(modes[i] + " " + labels[j], group.transform, -3.5f + 3.5f * j, -0.8f * i, target, "openGC" + modes[i] + suffixes[j]);
            }
            // The group starts hidden; both groups built below are placed only 0.2 apart and both
            // stay hidden here.
            group.SetActive(false);
            return group;
        }

        static void BuildOptionsScreen(SiegeManager sm)
        {
            Transform o = OptionsMenu;
            GameObject m = sm.gameObject;
            sm.tx_nightModeValue = OptionToggle("Night Mode", 7f, "toggleNightMode");
            sm.tx_lowMotionValue = OptionToggle("Low Motion", 6.2f, "toggleLowMotion");
            sm.tx_conserveBatteryValue = OptionToggle("Conserve Battery", 5.4f, "toggleConserveBattery");
            Tap("Twitter Share", o, -2f, 4.6f, m, "toggleTwitterShare");
            sm.tx_socialNetwork = Text("Social Network", o, 3f, 4.6f, "Twitter");
            // The social icon uses the same height as the Twitter row and sits between its label
            // and its value.
            sm.socialShareButtons = new[] { Sprite("Twitter Icon", o, 1.5f, 4.6f, "twitter") };

            Tap("Prev Card Back", o, -3f, 3.6f, m, "prevCardBackground");
            Tap("Next Card Back", o, 3f, 3.6f, m, "nextCardBackground");
            // The wallpaper buttons call prevPattern and nextPattern on the background object,
            // which BuildBackground must already have set.
            Tap("Prev Wallpaper", o, -3f, 2.8f, sm.background, "prevPattern");
            Tap("Next Wallpaper", o, 3f, 2.8f, sm.background, "nextPattern");
            var sound = Add<AudioSlider>("Sound", o, 0f, 2f);
            sound.manager = sm;
            sound.audioMixer = new AudioMixer();
            // The slider's range runs from -30 to 0, and the end buttons below pass 0 and 1 to
            // setSFXLevel.
            sound.minLevel = -30f;
            sound.maxLevel = 0f;
            sm.audioSliderCardback = Sprite("Sound Level", sound.transform, 0f, 0f, "cardBack0");
            // The slider's ends, as uGUI buttons that pass a fixed level (a drag is no host command).
            UiButton("Sound Off", sound.transform, () => sound.setSFXLevel(0f)).transform.localPosition = new Vector3(-3f, 0f);
            UiButton("Sound On", sound.transform, () => sound.setSFXLevel(1f)).transform.localPosition = new Vector3(3f, 0f);

            Button google = Tap("Google Play", o, -2f, 1f, m, "toggleGooglePlaySignIn");
            // The icon's AndroidSpriteSwap object is renamed "googlePlayIcon", while the Google
            // Play label sits 5 to the right of the button.
            Sprite("Google Play Icon", google.transform, -1f, 0f).gameObject.AddComponent<AndroidSpriteSwap>().name = "googlePlayIcon";
            Text("GooglePlayOptionText", google.transform, 5f, 0f, "SIGN OUT");
            sm.gcButtons = new[] { LeaderboardButtons(-0.2f, m) };
            sm.gcBackup = new[] { LeaderboardButtons(-0.4f, m) };

            Tap("Reset Tutorial", o, -2.5f, -4.6f, m, "resetTutorial");
            Tap("Reset Vegas Tutorial", o, 2.5f, -4.6f, m, "resetTutorialVegas");
            // The privacy button is built and stored but starts hidden.
            sm.privacyButtonInMenu = Tap("Privacy", o, -2.5f, -5.6f, m, "privacyPressed").gameObject;
            sm.privacyButtonInMenu.SetActive(false);
            Tap("More Games", o, 2.5f, -5.6f, m, "openMoreGames");
            // The target can only be the button's own object, which also carries TestSuiteButton,
            // so it is set after Tap has made that object.
            Button suite = Tap("Test Suite", o, 2.5f, -6.6f, null, "onPressTestSuite");
            suite.target = suite.gameObject;
            suite.gameObject.AddComponent<TestSuiteButton>();
            BuildLegacyLeaderboard();
        }

        // The old daily leaderboard panel: it loads nothing, it only pages ranks.
        static void BuildLegacyLeaderboard()
        {
            // The panel hangs under the options screen; the opener tap and every button in the
            // screen call methods on the board object.
            var board = Add<GameLeaderboardObject>("Daily Leaderboard Panel", OptionsMenu);
            GameObject b = board.gameObject;
            Tap("Daily Leaderboard", OptionsMenu, -2.5f, -6.6f, b, "show");
            board.stuff = Obj("Daily Leaderboard Screen", board.transform, 0f, 0f, -5f);
            Transform p = board.stuff.transform;
            board.title = Text("Leaderboard Title", p, 0f, 7.5f, "Daily Leaderboard");
            board.ranks = Text("Ranks", p, -4f, 0f);
            board.names = Text("Names", p, -1f, 0f);
            board.scores = Text("Scores", p, 3.5f, 0f);
            Tap("Prev Day", p, -4f, 6.6f, b, "prevDay");
            Tap("Next Day", p, 4f, 6.6f, b, "nextDay");
            board.friendsBtn = Tap("Friends", p, -2f, 5.8f, b, "showFriends");
            board.globalBtn = Tap("Global", p, 2f, 5.8f, b, "showGlobal");
            board.friendsConnector = Sprite("Friends Tab", p, -2f, 5.3f).gameObject;
            board.globalConnector = Sprite("Global Tab", p, 2f, 5.3f).gameObject;
            board.prevPageButton = Tap("Prev Page", p, -3f, -6f, b, "prevPage").gameObject;
            board.nextPageButton = Tap("Next Page", p, 3f, -6f, b, "nextPage").gameObject;
            Tap("Close", p, -2f, -7f, b, "hide");
            Tap("Quit", p, 2f, -7f, b, "quit");
            // The board's screen starts hidden, so only the "Daily Leaderboard" opener is visible
            // on the options screen.
            board.stuff.SetActive(false);

            var idler = board.idler = Add<ServerContactIdle>("Server Contact", board.transform);
            // The idler's content is placed 16 below the board; its two card sides share one
            // flipping parent, and sideBG is two ints that start at zero.
            idler.content = Obj("Contacting Server", idler.transform, 0f, -16f);
            idler.rotatableCard = Obj("Flipping Card", idler.content.transform);
            idler.cardSide = new[] { Sprite("Front Side", idler.rotatableCard.transform), Sprite("Back Side", idler.rotatableCard.transform) };
            idler.sideBG = new int[2];
            idler.fadeUp = Sprite("Fade", idler.transform);
            idler.text = Text("Contacting", idler.content.transform, 0f, -2.5f);
        }

        // A mode row of the main menu opens its statistics below itself and shoves the rows beneath it down.
        static StatisticsHandler StatisticsRow(GameObject row, string label, string mode, ExtendedStatistics extended)
        {
            // The row's handler shoves other rows by -3.6 when its statistics open, and the Stats
            // tap at x 4 calls openStatistics on the row itself.
            var handler = row.AddComponent<StatisticsHandler>();
            handler.shoveAmmount = -3.6f;
            Tap(label + " Stats", row.transform, 4f, 0f, row, "openStatistics").gameObject.AddComponent<shoveXOnIpad>().shoveAmt = 0.4f;
            var stats = Add<Statistics>(label + " Statistics", row.transform);
            stats.manager = Manager;
            stats.modeName = mode;
            stats.extendedStats = extended;
            Transform t = stats.transform;
            // Vegas and Grit show bank figures in the same three slots that the other modes use
            // for score, time and clears.
            bool bank = mode == "vegas" || mode == "grit";
            stats.tx_score = Text(bank ? "Highest Bank" : "Best Score", t, 0f, 1f);
            stats.tx_score_rank = Text("Score Rank", t, 3f, 1f);
            stats.tx_time = Text(bank ? "Biggest Win" : "Best Time", t, 0f, 0.45f);
            stats.tx_time_rank = Text("Time Rank", t, 3f, 0.45f);
            stats.tx_clears = Text(bank ? "Lifetime Winnings" : "Lifetime Clears", t, 0f, -0.1f);
            stats.tx_clears_rank = Text("Clears Rank", t, 3f, -0.1f);
            stats.tx_leastTrashes = Text("Least Trashes", t, 0f, -0.65f);
            stats.tx_totalGames = Text("Total Games", t, 0f, -1.2f);
            Tap("More " + label + " Stats", t, 0f, -1.75f, stats.gameObject, "openExtendedStats");
            // The statistics start hidden; the handler's shove lists start empty and are filled by
            // BuildStatisticsRows.
            stats.gameObject.SetActive(false);
            handler.statistics = stats.gameObject;
            handler.shoveObjects = new List<GameObject>();
            handler.nonShoveObjects = new List<GameObject>();
            return handler;
        }

        static void BuildStatisticsRows(SiegeManager sm)
        {
            // One extended statistics screen is shared by every row, and each Statistics points at
            // it.
            var extended = Add<ExtendedStatistics>("Extended Statistics", MainMenu);
            extended.manager = sm;
            extended.contentFallIn = Curve();
            extended.contentPullOut = Curve();
            extended.everything = Obj("Extended Statistics Screen", extended.transform, 0f, 0f, -5f);
            extended.fadeBG = Sprite("Fade", extended.everything.transform);
            extended.content = Obj("Content", extended.everything.transform, 0f, 18f).transform;
            extended.modeName = Text("Statistics Title", extended.content, 0f, 5f);
            extended.stats = Obj("Figures", extended.content);
            extended.statsCats = Text("Statistics", extended.stats.transform, 1.48f, 0f);
            extended.statsVats = Text("Values", extended.stats.transform, 2.45f, 0f);
            extended.closeButton = Tap("Close", extended.content, 4f, 3.59f, extended.gameObject, "hide").transform;
            extended.everything.SetActive(false);

            // The Vegas and Grit rows come from sm.vegasManager, so it and its four row objects
            // must be set before this runs.
            VegasModeController vegas = sm.vegasManager;
            // The lookup covers only the main menu's direct children, and First throws
            // InvalidOperationException if no row has that name.
            GameObject ModeRow(string name) => MainMenu.Cast<Transform>().First(t => t.name == name).gameObject;
            // The rows are listed top to bottom, teasers included, so the teasers take part in
            // shoving although they get no statistics.
            GameObject[] rows =
            {
                ModeRow("Single"), ModeRow("Double"), ModeRow("Fifteens"),
                vegas.VegasModeTeaser, vegas.VegasMode, vegas.TrueGritTeaser, vegas.TrueGritMode
            };
            sm.statistics = new[]
            {
                StatisticsRow(rows[0], "Single", "single", extended),
                StatisticsRow(rows[1], "Double", "double", extended),
                StatisticsRow(rows[2], "Fifteens", "cribbage", extended),
                StatisticsRow(rows[4], "Vegas", "vegas", extended),
                StatisticsRow(rows[6], "Grit", "grit", extended)
            };
            // Rows above a handler's row stay put and rows below it are shoved. Double, at index
            // 1, keeps Single and shoves the other five; Vegas, at index 4, keeps rows 0 to 3 and
            // shoves 5 and 6.
            foreach (StatisticsHandler handler in sm.statistics)
            {
                int at = System.Array.IndexOf(rows, handler.gameObject);
                handler.nonShoveObjects.AddRange(rows.Take(at));
                handler.shoveObjects.AddRange(rows.Skip(at + 1));
            }
            // Only the first three rows get an adjuster; each of its four settings starts blank
            // and copyDefaults is then called on it.
            for (int i = 0; i < 3; i++)
            {
                var adjuster = rows[i].AddComponent<AspectRatioAdjuster>();
                adjuster.iPhone = new AAA_Setting();
                adjuster.iPhoneTall = new AAA_Setting();
                adjuster.iPhoneX = new AAA_Setting();
                adjuster.iPad = new AAA_Setting();
                adjuster.copyDefaults();
            }
        }

        static void BuildHandList(SiegeManager sm)
        {
            var list = Add<HandListDisplay>("Hand List Display", Table);
            list.manager = sm;
            list.contentFallIn = Curve();
            list.contentPullOut = Curve();
            list.everything = Obj("Hand List Screen", list.transform, 0f, 0f, -7f);
            list.fadeBG = Sprite("Fade", list.everything.transform);
            list.content = Obj("Content", list.everything.transform, 0f, 18f).transform;
            // The hand list text is fixed here; the Fifteens list and the Vegas note sit alongside
            // it in the same content.
            list.normalHands = Text("Hands", list.content, 0f, -1.08f,
                "Straight Flush 150 pts\nFour Of A Kind 100 pts\nFlush 90 pts\nFull House 70 pts\n5 Card Straight 50 pts\n" +
                "3 Of A Kind 30 pts\n3 Card Straight 20 pts\nPair 10 pts\nBonus suit in the hand: x2").gameObject;
            list.cribbageHands = Text("Fifteens Hands", list.content, 0f, -0.08f, "Fifteen (cards adding up to 15) 20 pts").gameObject;
            list.vegasDisclaimer = Text("Vegas Hands", list.content, 0f, -5f, "Vegas: only hands with a card of the bonus suit pay.").gameObject;
            list.closeButton = Tap("Close", list.content, 0f, 3.59f, list.gameObject, "hideHandList").transform;
            list.everything.SetActive(false);
            // The Hand List button sits on the HUD at the same height as the hand info, to its
            // right, and calls showHandList on the list.
            sm.handListButton = Tap("Hand List", Hud, 3.6f, -6.8f, list.gameObject, "showHandList").gameObject.AddComponent<TextMeshPro>();
            sm.handListButton.text = "Hand List";
        }

        static void BuildSeededScreen(SiegeManager sm)
        {
            Transform s = SeededMenu;
            // The two seeded entry buttons are placed on the main menu, not on the seeded screen
            // they lead to.
            Tap("Single Seeded", MainMenu, -2.5f, -7f, sm.gameObject, "gotoSingleSeeds");
            Tap("Double Seeded", MainMenu, 2.5f, -7f, sm.gameObject, "gotoDoubleSeeds");
            Tap("Back", s, 0f, -8.5f, sm.gameObject, "returnFromSeeded");
            var seeds = sm.seededManager = Add<SeededDeckSetManager>("Seeded Decks", s, 0.089f);
            seeds.manager = sm;
            // decks points at the manager's own object, which is also the parent of every level.
            seeds.decks = seeds.gameObject;
            seeds.setTitle = Text("Seeded Title", s, 0f, 8.5f);
            seeds.amtComplete = Text("Completed", s, 0f, 7.5f);
            seeds.UILeftAnchor = Obj("Left Edge", s, -5.625f).transform;
            seeds.UIRightAnchor = Obj("Right Edge", s, 5.625f).transform;
            // The twenty levels form a grid four wide: x = -3 + 2 * (i % 4) and y = 5 - 2 * (i /
            // 4). Deck 7 (i = 6) sits at (1, 3), and Deck 20 (i = 19) at (3, -3).
            seeds.levels = new SeededDeckLevel[20];
            for (int i = 0; i < 20; i++)
            {
                string name = "Deck " + (i + 1);
                var level = seeds.levels[i] = Add<SeededDeckLevel>(name, seeds.transform, -3f + 2f * (i % 4), 5f - 2f * (i / 4));
                level.manager = seeds;
                level.levelText = level.gameObject.AddComponent<TextMeshPro>();
                level.completed = Text(name + " Cleared", level.transform, 0f, -0.6f, "cleared").gameObject;
                // Each level's "cleared" mark starts hidden.
                level.completed.SetActive(false);
            }
            foreach (var (label, x, method) in new[] { ("Previous Decks", -4f, "prevGroup"), ("Next Decks", 4f, "nextGroup") })
            {
                Button held = Tap(label, s, x, -6.5f, seeds.gameObject, method);
                // These two buttons act when pressed rather than on a full tap, and they also
                // report the release.
                held.actOnPress = true;
                held.reportRelease = true;
            }
        }
    }
}
