/*
 * Table tests. Most load a fixed position with Game.SaveGame, whose cards are written as
 * "rank_suit@pile" ("@T" puts a card in the trash), and then open that mode to resume it. Cards
 * are tapped by their bracketed names, and the printed screen lines (Hand, Score, Trash, Pile n,
 * Tip) are compared with exact text. The bonus suit is the suit of the bonus card given to
 * SaveGame. Example: with K_Hearts as the bonus card, a hand containing a heart pays twice.
 */
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using StandIns;
using UnityEngine;
using Xunit;

namespace SageSolitaire.Tests
{
    // The table: the intro, the single, double and Fifteens deals, hands, cash in, trash, pile bonuses, hint and trash
    // peek, the end of a game with its records, pause, and save and resume.
    public class TableTests
    {
        /// <summary>
        /// Game.Returning gets Game.TableTips unless tips is true, when it gets "Cards" instead.
        /// Tests that expect table tips to appear pass tips: true. The seed fixes the deal.
        /// </summary>
        static Game Install(bool tips = false, int seed = 1) => Game.Returning(tips ? "Cards" : Game.TableTips, seed);

        /// <summary>
        /// A snapshot of each pile as a line of its card names, used to compare whole deals.
        /// </summary>
        static string[] Table(Game g) => g.Manager.piles.Select(p => string.Join(" ", p.cards.Select(c => c.name))).ToArray();

        [Fact]
        public void FirstRunDealsTheIntroWithItsTipsInTurnThenLaterRunsOpenOnTheMenu()
        {
            var g = new Game(seed: 7);
            string s = g.Run("wait 4", "show");
            Assert.Equal("SINGLE", Game.Line(s, "Mode"));
            Assert.StartsWith("Tap cards from at least two rows", Game.Line(s, "Tip"));
            Assert.Equal(51, g.Manager.piles.Sum(p => p.cards.Count));
            Assert.Equal(1, PlayerPrefs.GetInt("doneTutorialCards", 0));
            // Taking the part after '_' keeps the closing bracket. For example, "[K_Hearts]" gives
            // "Hearts]", which matches the end of a pile line exactly.
            string bonus = Game.Line(s, "BonusCard").Split('_')[1];
            // A pile is marked "(bonus)" exactly when its last card has the bonus suit.
            Assert.All(Enumerable.Range(0, 9).Select(i => Game.Line(s, "Pile " + i)), pile => Assert.Equal(pile.Replace(" (bonus)", "").EndsWith(bonus), pile.EndsWith(" (bonus)")));

            // A tip holds the next one back: the trash tip waits for the bonus tip to be put away.
            s = g.Run("tap Got It", "tap Bonus Info", "show");
            Assert.StartsWith("Hands with a card of the bonus suit", Game.Line(s, "Tip"));
            // Taps the top card of pile 8 by its "pileName/cardName" path. A single selected card
            // turns the Cash In button into Trash.
            g.Run("tap " + g.Manager.piles[8].name + "/" + g.Manager.piles[8].cards[^1].name);
            Assert.Equal("Trash", Game.Line(g.Run("show"), "Cash In"));
            s = g.Run("tap Cash In", "wait 1", "show");
            Assert.StartsWith("Hands with a card", Game.Line(s, "Tip"));
            Assert.StartsWith("Trashed!", Game.Line(g.Run("tap Got It", "wait 0.5", "show"), "Tip"));
            // Its indicator, put away, rests where it was built.
            Assert.Equal(-6f, g.Manager.i_trashes.transform.localPosition.y);
            g.Run("tap Got It");
            g.Quit();

            // A second run on the same prefs skips the intro and shows no tip.
            s = new Game(g.Prefs, 7).Run("wait 1", "show");
            Assert.Contains("[Menu Screen]", s);
            Assert.Null(Game.Line(s, "Tip"));
            Assert.Contains("Single, Double, Fifteens", Game.Taps(s));
        }

        [Fact]
        public void HandsAreJudgedByTheRulesAndCashedAtTheirPayout()
        {
            var g = Install();
            Game.SaveGame("single", "K_Hearts", "2_Diamonds@0 5_Hearts@0 Q_Clubs@1 5_Spades@1 Q_Spades@2 6_Spades@2 J_Clubs@3 6_Hearts@3 " +
                "J_Spades@4 7_Hearts@4 10_Clubs@5 3_Clubs@5 4_Clubs@6 8_Hearts@6 4_Spades@7 9_Hearts@7 4_Hearts@8 A_Clubs@8");
            g.Run("wait 1", "tap Single", "wait 2");
            string Hand(params string[] cards)
            {
                // Taps the cards, waits, and captures the screen before anything is cashed.
                string s = g.Run(cards.Select(c => "tap " + c).Append("wait 1").Append("show").ToArray());
                // Taps the cards of the scoring hand again by their pile paths, which deselects
                // them so that each check starts from an empty selection.
                g.Run(g.Manager.scoringHand.cards.Select(c => "tap " + c.parentHand.name + "/" + c.name).Append("wait 1").ToArray());
                return Game.Line(s, "Hand") + (Game.Taps(s).Contains("Cash In") ? " / Cash In" : "");
            }
            Assert.Equal("You must use at least 2 rows", Hand("[5_Hearts]", "[5_Spades]"));
            Assert.Equal("Two Pair isn't a hand in Sage :(", Hand("[5_Hearts]", "[5_Spades]", "[6_Spades]", "[6_Hearts]"));
            Assert.Equal("3 or 5 card straights only", Hand("[5_Spades]", "[6_Hearts]", "[7_Hearts]", "[8_Hearts]"));
            Assert.Equal("Flushes must be 5 cards", Hand("[5_Hearts]", "[6_Hearts]", "[7_Hearts]", "[8_Hearts]"));
            Assert.Equal("Pair - 10x2pts / Cash In", Hand("[6_Spades]", "[6_Hearts]"));
            // A 6 and an 8 form no hand and no complaint, so the Hand line is empty.
            Assert.Equal("", Hand("[6_Spades]", "[8_Hearts]"));

            string s = g.Run("tap [5_Hearts]", "tap [6_Hearts]", "tap [7_Hearts]", "tap [8_Hearts]", "tap [9_Hearts]", "show");
            Assert.Equal("Straight Flush - 150x2pts", Game.Line(s, "Hand"));
            Assert.DoesNotContain("New Game", Game.Taps(s));
            // 150 × 2 = 300 for the straight flush, since it holds hearts, the bonus suit. Cashing
            // it empties pile 0 down to the 2 of Diamonds.
            s = g.Run("tap Cash In", "wait 2", "show");
            Assert.Equal("300", Game.Line(s, "Score"));
            Assert.Equal("[5_Hearts] [6_Hearts] [7_Hearts] [8_Hearts] [9_Hearts]", Game.Line(s, "Trash"));
            Assert.Equal("[2_Diamonds]", Game.Line(s, "Pile 0"));
            Assert.True(g.Manager.achievements.achievements.Single(a => a.appleID == "LUCKY").achieved);

            // A-2-3 is a straight; a hand without the bonus suit pays once.
            Assert.Equal("3 Card Straight - 20pts", Game.Line(g.Run("tap [A_Clubs]", "tap [2_Diamonds]", "tap [3_Clubs]", "show"), "Hand"));
            // 300 + 20 = 320. The A-2-3 holds no heart, so it is not doubled.
            Assert.Equal("320", Game.Line(g.Run("tap Cash In", "wait 1", "show"), "Score"));
        }

        [Fact]
        public void TrashesRunOutAndEachHandCashedInBringsOneBack()
        {
            var g = Install(tips: true);
            Game.SaveGame("single", "K_Hearts", "2_Diamonds@0 5_Hearts@0 Q_Clubs@1 9_Spades@1 J_Clubs@3 5_Clubs@3 J_Spades@6 10_Hearts@6 4_Hearts@8 A_Clubs@8");
            g.Run("wait 1", "tap Single", "wait 2");
            // Tapping a trash icon with nothing selected shows its tip instead of trashing.
            Assert.StartsWith("Select one card and tap Trash", Game.Line(g.Run("tap Trash Icon 1", "show"), "Tip"));
            g.Run("tap Got It");

            // Once the tip was seen, a trash icon trashes the one selected card.
            string s = g.Run("tap [9_Spades]", "tap Trash Icon 1", "wait 1", "tap Got It", "show");
            Assert.Equal("[9_Spades]", Game.Line(s, "Trash"));
            Assert.Equal("[Q_Clubs]", Game.Line(s, "Pile 1"));
            Assert.DoesNotContain("Trash Icon 2", Game.Taps(s));
            // Trashing the 10 of Hearts uses the last trash. After that, a single card offers
            // neither a trash icon nor Cash In.
            s = g.Run("tap [10_Hearts]", "tap Cash In", "wait 1", "tap [A_Clubs]", "show");
            Assert.Equal(0, (int)g.Manager.ditchesRemaining);
            Assert.DoesNotContain("Trash Icon", Game.Taps(s));
            Assert.DoesNotContain("Cash In", Game.Taps(s));

            // The first tap deselects the Ace. Cashing the pair of fives brings one trash back.
            s = g.Run("wait 1", "tap [A_Clubs]", "wait 1", "tap [5_Clubs]", "tap [5_Hearts]", "tap Cash In", "wait 2", "show");
            Assert.Equal(1, (int)g.Manager.ditchesRemaining);
            Assert.Contains("Trash Icon 1", Game.Taps(s));
        }

        [Fact]
        public void AnEmptiedPileScoresItsRowBonusAndOneRowLeftShowsItsTip()
        {
            var g = Install(tips: true);
            // Marks the trash tip as already seen.
            PlayerPrefs.SetInt("doneTutorialTrash", 1);
            // Clubs is the bonus suit, and the pair of eights has no club, so the pair pays 10.
            Game.SaveGame("single", "K_Clubs", "8_Hearts@0 3_Clubs@1 K_Diamonds@1 2_Spades@2 8_Spades@6");
            g.Run("wait 1", "tap Single", "wait 2");
            string s = g.Run("tap [8_Hearts]", "tap [8_Spades]", "tap Cash In", "wait 0.8", "show");
            // The row bonuses are shown first and added a moment later: 10 + 150 + 50 = 210.
            Assert.Equal("10", Game.Line(s, "Score"));
            Assert.Contains("Row Bonus: +150", s);
            Assert.Contains("Row Bonus: +50", s);
            s = g.Run("wait 1", "show");
            Assert.Equal("210", Game.Line(s, "Score"));
            Assert.StartsWith("Clearing a pile scores a bonus", Game.Line(s, "Tip"));
        }

        [Fact]
        public void HintWigglesTheBestHandOrTheTrashAndThePeekSpreadsTheTrashNearTheSelection()
        {
            var g = Install();
            // The first four cards start in the trash ("@T"). The two sevens are the only pair on
            // the tops of the piles.
            Game.SaveGame("single", "K_Clubs", "4_Clubs@T 9_Diamonds@T 6_Spades@T Q_Hearts@T 3_Hearts@0 7_Hearts@1 5_Spades@2 7_Spades@6 A_Diamonds@7");
            g.Run("wait 1", "tap Single", "wait 2");
            // A card counts as wiggling while its scale differs from one.
            bool Wiggling(GameObject o) => o.transform.localScale != Vector3.one;
            g.Run("tap Hint", "wait 0.5");
            Assert.Equal(new[] { "[7_Hearts]", "[7_Spades]" }, g.Manager.piles.Where(p => p.cards.Count > 0).Select(p => p.cards[^1]).Where(c => Wiggling(c.gameObject)).Select(c => c.name));
            string s = g.Run("tap [7_Hearts]", "tap [7_Spades]", "tap Cash In", "wait 2.5", "tap Hint", "wait 0.5", "show");
            // Once the sevens are cashed, no hand is left, so the hint marks trash icon 2 (the "~"
            // in the tap list) instead of cards.
            Assert.Contains(" Trash Icon 2~,", Game.Taps(s));

            // Held down, the trash spreads its cards within one of the selected 3: the 4, not the 6 of the 5 trashed before.
            s = g.Run("tap [5_Spades]", "tap Cash In", "wait 1", "tap [3_Hearts]", "press Trash Peek", "wait 0.1", "show");
            // While Trash Peek is pressed, the "^" marks the trashed card that is spread.
            Assert.Equal("[4_Clubs]^ [9_Diamonds] [6_Spades] [Q_Hearts] [7_Hearts] [7_Spades] [5_Spades]", Game.Line(s, "Trash"));
            s = g.Run("release Trash Peek", "wait 0.1", "show");
            // Releasing the peek removes every mark.
            Assert.DoesNotContain("^", Game.Line(s, "Trash"));
        }

        [Fact]
        public void ClearingTheTableKeepsTheRecordsAndShowsThem()
        {
            var g = Install();
            // A single Jack and one trash left: cashing it as a trash clears the table.
            Game.SaveGame("single", "K_Clubs", "J_Clubs@8", ditches: 1);
            g.Run("wait 1", "tap Single", "wait 2");
            string s = g.Run("tap [J_Clubs]", "tap Cash In", "wait 8", "show");
            Assert.Equal("Table Clear!", Game.Line(s, "Result"));
            Assert.Equal("Final Score: 50", Game.Line(s, "Final"));
            Assert.Equal("New Highscore!", Game.Line(s, "Final Note"));
            // The play time falls in the thirties, which the time pattern and the bestTime range
            // of 30 to 40 both check.
            Assert.Matches(@"^Time: 3\d(\.\d+)?secs$", Game.Line(s, "Time"));
            Assert.Equal("New Best Time!", Game.Line(s, "Time Note"));
            Assert.Equal("Lifetime Clears: 1", Game.Line(s, "Clears"));
            Assert.Equal(1, ObscuredPrefs.GetInt("totalClears_single", 0));
            Assert.Equal(1, ObscuredPrefs.GetInt("leastTrashes_single", 0));
            Assert.InRange(ObscuredPrefs.GetFloat("bestTime_single", 0f), 30f, 40f);
            // The achievements are sorted by id so that the comparison does not depend on their
            // stored order.
            Assert.Equal(new[] { "FINALLY", "LIGHTSPEEDY", "SPEEDY" },
                g.Manager.achievements.achievements.Where(a => a.achieved).Select(a => a.appleID).OrderBy(a => a));

            // Try Again deals the next game, which shows the new best.
            s = g.Run("tap Try Again", "wait 4", "show");
            Assert.Equal("50", Game.Line(s, "Best"));
            Assert.Equal(51, g.Manager.piles.Sum(p => p.cards.Count));
        }

        [Fact]
        public void NoHandAndNoTrashEndsTheGameAndItsSaveAndMenuThenLeavesTheTable()
        {
            var g = Install();
            // After the Queen is trashed, no trash is left and the remaining 9, 2 and 3 make no
            // hand, so the game ends. The saved score of 100 becomes the final score and the high
            // score.
            Game.SaveGame("single", "K_Clubs", "9_Clubs@0 Q_Hearts@0 2_Hearts@6 3_Spades@7", ditches: 1, score: 100);
            g.Run("wait 1", "tap Single", "wait 2");
            string s = g.Run("tap [Q_Hearts]", "tap Cash In", "wait 6", "show");
            Assert.Equal("Game Over", Game.Line(s, "Result"));
            Assert.Equal("Final Score: 100", Game.Line(s, "Final"));
            Assert.Null(Game.Line(s, "Time"));
            Assert.Null(Game.Line(s, "Clears"));
            Assert.Equal(100, ObscuredPrefs.GetInt("highscore_single", 0));
            Assert.Equal(1, ObscuredPrefs.GetInt("totalGamesFinished_single", 0));
            // The default of 1 makes this check fail unless the save state was actually cleared to
            // 0 when the game ended.
            Assert.Equal(0, ObscuredPrefs.GetInt("savestate_single", 1));
            Assert.Contains("[Menu Screen]", g.Run("tap Menu", "wait 1", "show"));
        }

        [Fact]
        public void PauseHidesTheCardsAndRestartNewGameAndMainMenuLeaveTheDeal()
        {
            var g = Install(seed: 5);
            g.Run("wait 1", "tap Single", "wait 4");
            string[] deal = Table(g);
            string s = g.Run("tap Menu", "wait 1", "show");
            Assert.Contains("Resume, Restart, Main Menu, Achievements", Game.Taps(s));
            // While paused, pile 8 shows no card names, and Resume shows its top card again.
            Assert.DoesNotContain("[", Game.Line(s, "Pile 8"));
            Assert.EndsWith(deal[8].Split(' ').Last(), Game.Line(g.Run("tap Resume", "wait 1", "show"), "Pile 8"));

            // Escape toggles pause in both directions.
            g.Run("key escape", "wait 1");
            Assert.True(g.Manager.paused);
            g.Run("key escape", "wait 1");
            Assert.False(g.Manager.paused);

            g.Run("tap Menu", "wait 1", "tap Restart", "wait 4");
            string[] restarted = Table(g);
            // Restart and New Game each deal a different table from the one before.
            Assert.NotEqual(deal, restarted);
            g.Run("tap New Game", "wait 4");
            Assert.NotEqual(restarted, Table(g));
            Assert.Contains("[Menu Screen]", g.Run("tap Menu", "wait 1", "tap Main Menu", "wait 1", "show"));
            // Leaving through Main Menu keeps the unfinished game saved.
            Assert.Equal(1, ObscuredPrefs.GetInt("savestate_single", 0));
        }

        [Fact]
        public void AnUnfinishedGameIsSavedWhenTheAppQuitsAndResumedOnce()
        {
            var g = Install(seed: 3);
            g.Run("wait 1", "tap Single", "wait 4");
            CardInfo top = g.Manager.piles[4].cards[^1];
            // Trashes the top card of pile 4. Pause and resume then write the save state.
            g.Run("tap " + top.name, "tap Cash In", "wait 2", "pause", "resume");
            Assert.Equal(1, ObscuredPrefs.GetInt("savestate_single", 0));
            string[] table = Table(g);
            g.Quit();

            // A different seed, so a matching table can only come from the save.
            g = new Game(g.Prefs, 9);
            string s = g.Run("wait 1", "tap Single", "wait 3", "show");
            Assert.Equal(table, Table(g));
            Assert.Equal(top.name, Game.Line(s, "Trash"));
            Assert.Equal(1, (int)g.Manager.ditchesRemaining);
            // Resuming consumes the save (0), so the game is resumed only once.
            Assert.Equal(0, ObscuredPrefs.GetInt("savestate_single", 1));
            // After the resume, the top card of each pile is face up and every card beneath it is
            // face down.
            Assert.All(g.Manager.piles, p => Assert.True(p.cards[^1].revealed && p.cards.Take(p.cards.Count - 1).All(c => !c.revealed)));
        }

        [Fact]
        public void DoubleDeckDealsTwoPacksOverNinePiles()
        {
            var g = Install(seed: 4);
            string s = g.Run("wait 1", "tap Double", "wait 4", "show");
            Assert.Equal("DOUBLE", Game.Line(s, "Mode"));
            // 16 + 16 + 16 + 14 + 12 + 10 + 8 + 6 + 4 = 102 cards on the piles.
            Assert.Equal(new[] { 16, 16, 16, 14, 12, 10, 8, 6, 4 }, g.Manager.piles.Select(p => p.cards.Count));
            var names = g.Manager.piles.SelectMany(p => p.cards).Select(c => c.name).ToList();
            Assert.Equal(52, names.Distinct().Count());
            // Of the 52 names on the piles, 50 appear twice and 2 appear once, which is 102 cards.
            Assert.Equal(50, names.GroupBy(n => n).Count(n => n.Count() == 2));
            Assert.Single(g.Manager.bonusCard.cards);
            Assert.Equal(1, ObscuredPrefs.GetInt("totalGamesStarted_double", 0));
        }

        [Fact]
        public void FifteensCountsCardsAddingUpToFifteenAsAHand()
        {
            // No poker hand on this table (the pairs share a row), but fifteens: the game goes on without a trash.
            var g = Install(tips: true);
            // No trashes are left, so without a fifteen the game would have nothing to play.
            Game.SaveGame("cribbage", "2_Clubs", "3_Diamonds@0 K_Spades@1 A_Hearts@3 A_Diamonds@4 5_Hearts@6 5_Spades@7", ditches: 0);
            string s = g.Run("wait 1", "tap Fifteens", "wait 3", "show");
            Assert.Equal("FIFTEENS", Game.Line(s, "Mode"));
            Assert.StartsWith("Fifteens: any cards that add up to 15", Game.Line(s, "Tip"));
            Assert.False(g.Manager.gameOverManager.gameover);
            // 5 + K makes 15 with the King counted as 10. The second tap of the same cards
            // deselects them.
            Assert.Equal("Fifteen - 20pts", Game.Line(g.Run("tap [5_Hearts]", "tap [K_Spades]", "wait 1", "show"), "Hand"));
            g.Run("tap [5_Hearts]", "tap [K_Spades]", "wait 1");
            // 3 + 1 + 1 + 5 + 5 = 15, five cards from several rows.
            s = g.Run("tap [3_Diamonds]", "tap [A_Hearts]", "tap [A_Diamonds]", "tap [5_Hearts]", "tap [5_Spades]", "show");
            Assert.Equal("Fifteen - 20pts", Game.Line(s, "Hand"));
            g.Run("tap Cash In", "wait 0.5");
            Assert.Equal(20, (int)g.Manager.score);
            Assert.True(g.Manager.achievements.achievements.Single(a => a.appleID == "WASTEFUL").achieved);
        }
    }
}
