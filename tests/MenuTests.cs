/*
 * Tests of the menus reached after the intro: panel navigation and the back key, pages of seeded
 * decks, option toggles, card backs and wallpapers, statistics and achievements, the hand list,
 * falling cards, the leaderboard and the test suite. Each test drives a Game with typed commands
 * and checks the printed screen through Game.Taps and Game.Line, or reads the manager, PlayerPrefs
 * and ObscuredPrefs directly. Several tests quit and start a new Game on the same prefs folder to
 * check what lasts across runs. ClearTable finds and plays a full clear so that tests can reach
 * the end-of-game screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using SageHost;
using StandIns;
using UnityEngine;
using Xunit;

namespace SageSolitaire.Tests
{
    public class MenuTests
    {
        // A player who knows the deal: a depth-first search over the piles (face-down cards too) for hands and
        // trashes that empty the table, each hand judged by the game's rules; then taps them, each hand's cards and
        // Cash In (Trash for one card). The last one ends the game a second later.
        static void ClearTable(Game g)
        {
            // The search works on copies and never removes cards: height[i] is how many cards pile
            // i still holds, and its top card is piles[i][height[i] - 1].
            List<CardInfo>[] piles = g.Manager.piles.Select(p => p.cards.ToList()).ToArray();
            int[] height = piles.Select(p => p.Count).ToArray();
            // A state is fully given by the heights and the trashes left, and reaching it again
            // means it already failed, because a success returns at once.
            var seen = new HashSet<string>();
            var plan = new List<int[]>();
            bool IsHand(int[] move)
            {
                // A fresh HandManager for each candidate, so no earlier hand's cards mix in; any
                // quality above Nothing counts as a playable hand.
                var hand = new HandManager();
                hand.init();
                foreach (int i in move)
                    hand.addCard(piles[i][height[i] - 1]);
                hand.processHand();
                return hand.curHandQuality > HandManager.HandQuality.Nothing;
            }
            bool Search(int trashes)
            {
                if (height.Sum() == 0)
                    return true;
                // The key joins the nine heights and the trash count, for example
                // "3,3,2,3,3,3,3,3,3/2".
                if (!seen.Add(string.Join(",", height) + "/" + trashes))
                    return false;
                // Masks 1 to 511 list every non-empty set of the nine piles, with bit i choosing
                // pile i; mask 5, binary 101, gives piles 0 and 2. One pile is a trash and needs a
                // trash left, and two to five piles must form a hand. Longer moves are tried
                // first.
                var moves = Enumerable.Range(1, 511).Select(m => Enumerable.Range(0, 9).Where(i => (m >> i & 1) == 1).ToArray())
                    .Where(m => m.All(i => height[i] > 0) && (m.Length == 1 ? trashes > 0 : m.Length <= 5 && IsHand(m)))
                    .OrderByDescending(m => m.Length);
                foreach (int[] move in moves)
                {
                    Array.ForEach(move, i => height[i]--);
                    plan.Add(move);
                    // A trash costs one, and a hand earns one back, capped at 2: from 0 a hand
                    // leaves 1, and from 2 it stays 2.
                    if (Search(move.Length == 1 ? trashes - 1 : Math.Min(2, trashes + 1)))
                        return true;
                    // Undo the move before trying the next one, so that height and plan match the
                    // state this call began with.
                    plan.RemoveAt(plan.Count - 1);
                    Array.ForEach(move, i => height[i]++);
                }
                return false;
            }
            // It starts from the manager's remaining ditches and fails the test if no order of
            // moves empties all nine piles.
            Assert.True(Search(g.Manager.ditchesRemaining));
            foreach (int[] move in plan)
            {
                // The names are read from the live piles when each move runs; by then earlier taps
                // have removed the cards above, so the top card is the one the plan chose.
                g.Run(move.Select(i => "tap " + g.Manager.piles[i].cards[^1].name).Append("tap Cash In").Append("wait 1").ToArray());
            }
        }

        [Fact]
        public void MenuPanelsSlideAndTheBackKeyStepsBackThenQuits()
        {
            Game g = Game.AfterIntro();
            // The Taps line after Options lists its toggles, and escape goes back to the main
            // menu's list.
            Assert.Contains("Night Mode", Game.Taps(g.Run("tap Options", "wait 1", "show")));
            Assert.Contains("Single,", Game.Taps(g.Run("key escape", "wait 1", "show")));
            Assert.Contains("Seeded Title", g.Run("tap Single Seeded", "wait 1", "show"));
            Assert.Contains("Double Seeded", Game.Taps(g.Run("tap Back", "wait 1", "show")));

            // In a game, escape opens the pause panel with Resume and a second escape closes it;
            // only escape on the main menu requests the quit.
            Assert.Contains("Mode: SINGLE", g.Run("tap Single", "wait 4", "show"));
            Assert.Contains("Resume", Game.Taps(g.Run("key escape", "wait 1", "show")));
            Assert.DoesNotContain("Resume", Game.Taps(g.Run("key escape", "wait 1", "show")));
            g.Run("key escape", "wait 1", "tap Main Menu", "wait 2");
            Assert.False(Engine.QuitRequested);
            g.Run("key escape");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void SeededPagesTurnHeldOrTappedAndAreRemembered()
        {
            Game g = Game.AfterIntro();
            // Decks come in pages of twenty; one tap of Next Decks turns one page.
            Assert.Contains("Seeded Title: Double Deck - Seeded (1-20)", g.Run("tap Double Seeded", "wait 1", "show"));
            Assert.Contains("Seeded Title: Double Deck - Seeded (21-40)", g.Run("tap Next Decks", "wait 2", "show"));
            // Holding Next Decks for six seconds turns page after page and stops on the last one,
            // 981-1000, whose twentieth slot is deck 1000.
            string held = g.Run("press Next Decks", "wait 6", "release Next Decks", "wait 2", "show");
            Assert.Contains("Seeded Title: Double Deck - Seeded (981-1000)", held);
            Assert.Contains("Deck 20: 1000", held);
            Assert.Contains("(961-980)", g.Run("tap Previous Decks", "wait 2", "show"));
            // Single and Double keep their own page: Single still opens on 1-20.
            Assert.Contains("(1-20)", g.Run("tap Back", "wait 1", "tap Single Seeded", "wait 1", "show"));
            g.Quit();

            g = new Game(g.Prefs);
            // The Double page is saved, so a new run reopens on 961-980.
            Assert.Contains("Double Deck - Seeded (961-980)", g.Run("tap Double Seeded", "wait 1", "show"));
        }

        // After a Single game with a new highscore.
        [Fact]
        public void ClearingASeededDeckTicksItDealsTheNextAndEndsThePage()
        {
            Game g = Game.AfterIntro();
            // A saved Single game with one card left and one ditch: tapping it and Cash In clears
            // the table first.
            Game.SaveGame("single", "K_Clubs", "J_Clubs@8", ditches: 1);
            g.Run("tap Single", "wait 2", "tap [J_Clubs]", "tap Cash In", "wait 8", "tap Menu", "wait 1");
            g.Run("tap Single Seeded", "wait 1", "tap Deck 19", "wait 5");
            // Deck n deals with seed n - 1: deck 19 gives 18, and deck 20 gives 19 further on.
            Assert.Equal(18, g.Manager.seed);
            ClearTable(g);
            string over = g.Run("wait 5", "show");
            Assert.Contains("Result: Table Clear!", over);
            Assert.Equal("Final Score: " + g.Manager.score, Game.Line(over, "Final"));
            Assert.Null(Game.Line(over, "Final Note"));
            // After a seeded clear, Try Again offers the next deck, and tapping it deals #20.
            Assert.Contains("Try Again: Next Deck", over);

            Assert.Contains("Mode: S SEED  / #20", g.Run("tap Try Again", "wait 5", "show"));
            string menu = g.Run("tap Menu", "wait 1", "tap Main Menu", "wait 2", "show");
            Assert.Contains("Completed: 1/1000", menu);
            Assert.Contains("Deck 19 Cleared", menu);

            g.Run("tap Deck 20", "wait 5");
            Assert.Equal(19, g.Manager.seed);
            ClearTable(g);
            // Deck 20 ends its page, so Try Again reads Page Complete! and goes back to the menu,
            // still on page 1-20, with two decks ticked.
            Assert.Contains("Try Again: Page Complete!", g.Run("wait 5", "show"));
            menu = g.Run("tap Try Again", "wait 2", "show");
            Assert.Contains("Completed: 2/1000", menu);
            Assert.Contains("Deck 20 Cleared", menu);
            Assert.Contains("Single Deck - Seeded (1-20)", menu);

            // Deck 20, left, resumed and cleared, opens on a new deal.
            Assert.Contains("Mode: S SEED  / #20", g.Run("tap Deck 20", "wait 5", "show"));
            // Resuming a cleared deck deals it anew: the piles hold 51 cards where a cleared table
            // holds none.
            Assert.Equal(51, g.Manager.piles.Sum(p => p.cards.Count));
        }

        [Fact]
        public void OptionTogglesApplyAndLastAcrossRuns()
        {
            Game g = Game.AfterIntro();
            // Next Wallpaper is tapped with night mode on, so it changes the night wallpaper key,
            // not the day one.
            g.Run("tap Options", "wait 1", "tap Night Mode", "tap Low Motion", "tap Conserve Battery", "tap Next Wallpaper", "wait 1");
            string on = g.Run("show");
            Assert.Contains("Night Mode Value: On", on);
            Assert.Contains("Low Motion Value: On", on);
            Assert.Contains("Conserve Battery Value: On", on);
            // With the three toggles on, the frame rate is 30 and the falling cards are paused and
            // hidden.
            Assert.Equal(30, Application.targetFrameRate);
            Assert.True(g.Manager.fallingCardManager.paused);
            Assert.All(g.Manager.fallingCardManager.activeCards, c => Assert.False(c.gameObject.activeSelf));
            Assert.Equal(3, ObscuredPrefs.GetInt("bgPatternNight", 0));
            g.Quit();

            g = new Game(g.Prefs);
            // A new run restores night mode with its own wallpaper and card back; turning the
            // toggles off brings back 60 frames, the day wallpaper 1 and a nightMode pref of 0.
            Assert.True(g.Manager.nightMode);
            Assert.Equal(3, (int)g.Manager.background.GetComponent<BGPatternBuilder>().curPattern);
            Assert.Equal("cardBack9", g.Manager.audioSliderCardback.CurrentSpriteName);
            string off = g.Run("tap Options", "wait 1", "tap Night Mode", "tap Low Motion", "tap Conserve Battery", "wait 1", "show");
            Assert.Contains("Night Mode Value: Off", off);
            Assert.Contains("Low Motion Value: Off", off);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.False(g.Manager.fallingCardManager.paused);
            Assert.Equal(1, (int)g.Manager.background.GetComponent<BGPatternBuilder>().curPattern);
            Assert.Equal(0, PlayerPrefs.GetInt("nightMode", -1));
        }

        [Fact]
        public void CardBacksAndWallpapersWrapAndAreKeptPerDayAndNight()
        {
            Game g = Game.AfterIntro();
            g.Run("tap Options", "wait 1", "tap Prev Card Back", "tap Prev Wallpaper", "wait 1");
            // Prev from the starting choices wraps to the last of each: card back 24 and wallpaper
            // 9. The new back also goes onto every falling card.
            Assert.Equal(24, ObscuredPrefs.GetInt("cardBackground", -1));
            Assert.Equal("cardBack24", g.Manager.audioSliderCardback.CurrentSpriteName);
            Assert.All(g.Manager.fallingCardManager.activeCards, c => Assert.Equal("cardBack24", c.art.backPattern.CurrentSpriteName));
            Assert.Equal(9, ObscuredPrefs.GetInt("bgPattern", -1));
            g.Run("tap Next Card Back", "tap Next Wallpaper", "tap Next Wallpaper");
            // Next wraps the card back from 24 to 0, and two Next taps take the wallpaper from 9
            // to 2.
            Assert.Equal(0, ObscuredPrefs.GetInt("cardBackground", -1));
            Assert.Equal(2, ObscuredPrefs.GetInt("bgPattern", -1));

            g.Run("tap Night Mode", "tap Next Card Back", "wait 1");
            // In night mode the card back has its own key: it moves to 10 while the day key stays
            // at 0, and back in day mode cardBack0 shows again.
            Assert.Equal(10, ObscuredPrefs.GetInt("cardBackgroundNight", -1));
            Assert.Equal(0, ObscuredPrefs.GetInt("cardBackground", -1));
            g.Run("tap Night Mode");
            Assert.Equal("cardBack0", g.Manager.audioSliderCardback.CurrentSpriteName);
        }

        [Fact]
        public void StatisticsAndAchievementsShowAClearedGame()
        {
            Game g = Game.AfterIntro(seed: 3);
            // The fresh install shows a best score of 0 before any game is played.
            Assert.Contains("Best Score: 0", g.Run("tap Single Stats", "wait 1", "show"));
            g.Run("tap Single", "wait 4");
            ClearTable(g);
            int score = g.Manager.score;
            // The FINALLY notice is printed while the finished game is still on screen, before the
            // wait that ends it.
            Assert.Contains("Notice: Achievement Unlocked! / FINALLY", g.Run("show"));

            string stats = g.Run("wait 5", "tap Menu", "wait 2", "show");
            Assert.Contains("Best Score: " + score, stats);
            Assert.Contains("Lifetime Clears: 1", stats);
            Assert.Contains("Total Games: 1", stats);
            Assert.Matches(@"Best Time: \d+(\.\d+)?\r?\n", stats);
            string extended = g.Run("tap More Single Stats", "wait 1", "show");
            Assert.Contains("Statistics Title: Single Deck Mode Statistics", extended);
            // The first of the extended values is the best score.
            Assert.StartsWith("Values: " + score + " / ", extended.Split('\n').Single(l => l.Contains("Values:")).Trim());
            Assert.DoesNotContain("Statistics Title", g.Run("tap Close", "wait 1", "show"));
            string other = g.Run("tap Double Stats", "wait 1", "show");
            // The Stats tabs switch which extended page can be opened: only the Double one is
            // offered after tapping Double Stats.
            Assert.Contains("More Double Stats", Game.Taps(other));
            Assert.DoesNotContain("More Single Stats", Game.Taps(other));

            g.Run("tap Single", "wait 4", "tap Menu", "wait 1", "tap Achievements", "wait 1");
            string list = g.Run("show");
            // At least one of the 44 achievements is done, FINALLY among them; escape closes the
            // list without leaving the game paused.
            Assert.Matches(@"Achievements: [1-9]/44 complete", list);
            Assert.Contains("[x] FINALLY", list);
            Assert.Contains("[ ] BUMMER", list);
            Assert.DoesNotContain("Achievements:", g.Run("key escape", "wait 1", "show"));
            Assert.False(g.Manager.paused);
        }

        [Fact]
        public void HandListShowsTheModesHandsAndClosesIntoTheTryItTip()
        {
            Game g = Game.AfterIntro();
            g.Run("tap Fifteens", "wait 4", "tap Got It", "wait 1");
            // The list opened from Fifteens has a Fifteens heading; closing it shows the TryIt
            // tip, since that tip is not yet done.
            string list = g.Run("tap Hand List", "wait 1", "show");
            Assert.Contains("Fifteens Hands:", list);
            Assert.Contains("Hands: Straight Flush", list);
            string closed = g.Run("tap Close", "wait 1", "show");
            Assert.DoesNotContain("Hands: Straight Flush", closed);
            Assert.Contains("Tip: Now try it", closed);

            g.Run("tap Got It", "tap Menu", "wait 1", "tap Main Menu", "wait 2", "tap Single", "wait 4");
            // Opened from Single, the list has no Fifteens heading.
            Assert.DoesNotContain("Fifteens Hands:", g.Run("tap Hand List", "wait 1", "show"));
        }

        [Fact]
        public void FallingCardsFallOnTheMenuAndRestDuringAGame()
        {
            Game g = Game.AfterIntro();
            FallingCardManager falling = g.Manager.fallingCardManager;
            // A card above the menu's height, so that it has room to fall during the second that
            // follows.
            FallingCard card = falling.activeCards.First(c => c.transform.position.y > Scene.MenuY);
            float y = card.transform.position.y;
            g.Run("wait 1");
            Assert.True(card.transform.position.y < y - 1.5f);
            // Over twenty seconds the number of cards stays between 40 and 100 and every card
            // stays within 11.5 units of the menu, so cards are recycled rather than piling up or
            // running out.
            Assert.InRange(falling.activeCards.Count, 40, 100);
            g.Run("wait 20");
            Assert.InRange(falling.activeCards.Count, 40, 100);
            Assert.All(falling.activeCards, c => Assert.InRange(c.transform.position.y, Scene.MenuY - 11.5f, Scene.MenuY + 11.5f));

            g.Run("tap Single", "wait 3");
            Assert.True(falling.paused);
            // A game pauses the falling cards and makes their backs clear, and going back to the
            // main menu restores both.
            Assert.Equal(0f, falling.activeCards[0].art.backPattern.color.a);
            g.Run("tap Menu", "wait 1", "tap Main Menu", "wait 2");
            Assert.False(falling.paused);
            Assert.Equal(1f, falling.activeCards[0].art.backPattern.color.a);
        }

        [Fact]
        public void LegacyLeaderboardPagesRanksAndCloses()
        {
            Game g = Game.AfterIntro();
            string shown = g.Run("tap Options", "wait 1", "tap Daily Leaderboard", "wait 1", "show");
            Assert.Contains("Leaderboard Title: Daily Leaderboard\n", shown.Replace("\r", ""));
            // Each page holds ten ranks; the first page offers no Prev Page, two Next taps reach
            // 021, Prev goes back to 011, and Prev Day reopens on 001.
            Assert.Contains("Ranks: 001 / 002", shown);
            Assert.DoesNotContain("Prev Page", Game.Taps(shown));
            string next = g.Run("tap Next Page", "tap Next Page", "show");
            Assert.Contains("Ranks: 021 / 022", next);
            Assert.Contains("Prev Page", Game.Taps(next));
            Assert.Contains("Ranks: 011 / 012", g.Run("tap Prev Page", "show"));
            Assert.Contains("Ranks: 001 / 002", g.Run("tap Prev Day", "show"));
            Assert.DoesNotContain("Ranks:", g.Run("tap Close", "wait 2", "show"));
        }

        [Fact]
        public void TestSuiteOpensOnTheTenthTap()
        {
            Game g = Game.AfterIntro();
            g.Run("tap Options", "wait 1");
            // Nine taps open nothing; only the tenth opens the test suite screen, and Close clears
            // it again.
            g.Run(Enumerable.Repeat("tap Test Suite", 9).ToArray());
            Assert.Null(DeviceScreen.Current);
            g.Run("tap Test Suite");
            Assert.Equal("Mediation Test Suite", DeviceScreen.Current.Title);
            g.Run("tap Close");
            Assert.Null(DeviceScreen.Current);
        }
    }
}
