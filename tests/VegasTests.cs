/*
 * Tests the Vegas and Grit modes: the bet levels the bank allows, how a win is turned into bank
 * money, the ad-paid reset, the unlock after three Single Deck clears, and Grit's separate bank
 * that ends at zero. Install builds a returning player's install in which the listed tips are
 * already seen and Vegas is already unlocked. Its prefs callback runs last, so a test's own prefs
 * override these defaults. GritUnlocked and the Game.SaveGame calls prepare the state before the
 * game starts. Bank reads each mode's saved total, and results are checked through Game.Line on
 * the shown screen and through ObscuredPrefs.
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
    public class VegasTests
    {
        // A returning player's install, past the tips, with Vegas unlocked; `prefs` sets more before the game starts.
        static Game Install(Action prefs = null) => Game.Returning(Game.TableTips + " Insta 5CardBonus VegasOverview VegasOverview2 VegasJackpot VegasHandRequirement VegasZero", prefs: () =>
        {
            PlayerPrefs.SetInt("executedTutorialTrash", 1);
            // Three Single Deck clears is the count that unlocks Vegas; the unlock test lowers it
            // to 2 and gets "1 more Clear".
            ObscuredPrefs.SetInt("totalClears_single", 3);
            ObscuredPrefs.SetInt("showedVegasNotification", 1);
            // Runs after the defaults above, so a test can replace them, as the unlock test does
            // for totalClears_single and showedVegasNotification.
            prefs?.Invoke();
        });

        /// <summary>
        /// A Vegas highscore of 800 is what unlocks Grit in the Grit test. The notice and tutorial
        /// flags are also set here so neither appears during a test.
        /// </summary>
        static void GritUnlocked()
        {
            ObscuredPrefs.SetInt("highscore_vegas", 800);
            ObscuredPrefs.SetInt("showedGritNotification", 1);
            PlayerPrefs.SetInt("doneTutorialGrit", 1);
        }

        /// <summary>
        /// Falls back to 500 when the key is missing, which matches the $500 a fresh bank shows.
        /// </summary>
        static int Bank(string mode) => ObscuredPrefs.GetInt("vegasStateTotalSavings_" + mode, 500);

        [Fact]
        public void BetWindowOffersTheLevelsTheBankAllowsAndTheBetIsPaidFromTheBank()
        {
            var g = Install();
            string s = g.Run("wait 2", "tap Vegas", "wait 5", "show");
            // The bet window opens at $50.
            Assert.Equal("BET $50", Game.Line(s, "Bet"));
            Assert.Equal("Multiplier Clear Bonus: +1.50", Game.Line(s, "Bet Bonus"));
            Assert.Equal("+0.50", Game.Line(s, "Pile 0 Bet"));
            Assert.Equal("+0.00", Game.Line(s, "Pile 8 Bet"));

            // With $500 the top level is 2 ($200); a bank of $1,000 opens level 3.
            s = g.Run("tap Bet Up", "tap Bet Up", "tap Bet Up", "show");
            Assert.Equal("BET $200.00", Game.Line(s, "Bet"));
            Assert.Equal("Multiplier Clear Bonus: +9.00", Game.Line(s, "Bet Bonus"));
            // Three Bet Ups from $50 stop at $200, level 2. Bet Down takes it to level 1 ($100),
            // and betting pays it from the bank: 500 − 100 = 400.
            s = g.Run("tap Bet Down", "tap Bet", "wait 2", "show");
            Assert.Null(Game.Line(s, "Bet"));
            Assert.Equal("$400", Game.Line(s, "Best"));
            Assert.Equal(400, Bank("vegas"));
            // The wager is saved under the prefs key for the Vegas state, so a resumed game knows
            // a bet was made and at which level.
            var saved = PlayerPrefsSerializer.Load<GameStateVegasAdditional>("savestateDataVegas_vegas");
            Assert.True(saved.madeWager);
            Assert.Equal(1, saved.wagerLevel);

            // A $1,500 bank lets five Bet Ups reach the $1,000 level, where each pile bet adds
            // +10.00.
            g = Install(() => ObscuredPrefs.SetInt("vegasStateTotalSavings_vegas", 1500));
            s = g.Run("wait 2", "tap Vegas", "wait 5", "tap Bet Up", "tap Bet Up", "tap Bet Up", "tap Bet Up", "tap Bet Up", "show");
            Assert.Equal("BET $1,000.00", Game.Line(s, "Bet"));
            Assert.Equal("+10.00", Game.Line(s, "Pile 0 Bet"));
        }

        [Fact]
        public void WinIsScoreTimesMultiplierWithRowAndClearBonusesAddedToTheBank()
        {
            // Level 1: the top row adds 0.75 and the middle 0.45 to the saved 0.5; a table clear adds 4 more. Crossing
            // $1,000 opens the $500 bets.
            var g = Install(() =>
            {
                GritUnlocked();
                Game.SaveGame("vegas", "K_Hearts", "A_Hearts@0 A_Spades@3", score: 10, level: 1, multiplier: 0.5f, bank: 990);
            });
            string s = g.Run("wait 2", "tap Vegas", "wait 3", "tap [A_Hearts]", "tap [A_Spades]", "tap Cash In", "wait 8", "show");
            Assert.Equal("Table Clear!", Game.Line(s, "Result"));
            // The multiplier is 0.5 + 0.75 + 0.45 + 4 = 5.70, and $11 × 5.70 = 62.7 is paid as
            // $62.
            Assert.Equal("Won: $11 x 5.70", Game.Line(s, "Final"));
            Assert.Equal("Total: $62", Game.Line(s, "Time"));
            Assert.Equal("Total Bank: $1,052", Game.Line(s, "Clears"));
            Assert.Equal("$500 Bets /  / For a bank of $1,000.", Game.Line(s, "Details"));
            // The bank becomes 990 + 62 = 1052, which also becomes the Vegas highscore, while 62
            // becomes the biggest win.
            Assert.Equal(1052, Bank("vegas"));
            Assert.Equal(1052, ObscuredPrefs.GetInt("highscore_vegas"));
            Assert.Equal(62, ObscuredPrefs.GetInt("biggestWin_vegas"));

            // Level 5: each bottom-row pile cleared takes 40 off the multiplier (+10 for the middle): the game loses money.
            g = Install(() => Game.SaveGame("vegas", "K_Hearts", "2_Spades@3 2_Hearts@6 9_Clubs@7 5_Clubs@8", score: 10, ditches: 0, level: 5, bank: 20000));
            s = g.Run("wait 2", "tap Vegas", "wait 3", "tap [2_Spades]", "tap [2_Hearts]", "tap Cash In", "wait 3", "tap [9_Clubs]", "tap Cash In", "wait 8", "show");
            Assert.Equal("Won: $11 x -70.00", Game.Line(s, "Final"));
            // Two bottom-row piles take 80 off and the middle row adds 10, giving −70; $11 × −70 =
            // −770, and 20000 − 770 = 19230.
            Assert.Equal(19230, Bank("vegas"));
        }

        [Fact]
        public void UnpaidResetWatchesARewardedVideoAndStartsOverWithFiveHundred()
        {
            // A bank below $500 turns New Game into the offer to reset by watching an ad.
            var g = Install(() => ObscuredPrefs.SetInt("vegasStateTotalSavings_vegas", 350));
            string s = g.Run("wait 2", "tap Vegas", "wait 5", "show");
            Assert.Equal("Watch an Ad to Reset Vegas Winnings to $500", Game.Line(s, "New Game"));
            Assert.Equal("$350", Game.Line(s, "Best"));
            int coins = ObscuredPrefs.GetInt("coins");

            // The first tap only asks for confirmation, so the bank stays at 350.
            s = g.Run("tap New Game", "show");
            Assert.Equal("Tap again to confirm permanent reset.", Game.Line(s, "New Game"));
            Assert.Equal(350, Bank("vegas"));

            // The second tap plays the video; its reward resets the bank and deals anew without an interstitial.
            s = g.Run("tap New Game", "wait 6", "show");
            Assert.Equal(500, Bank("vegas"));
            Assert.Equal("$500", Game.Line(s, "Best"));
            Assert.Equal("BET $50", Game.Line(s, "Bet"));
            Assert.Equal("Watch an Ad to Reset Vegas Winnings to $500", Game.Line(s, "New Game"));
            // The reset reward gives no coins, and the rewarded-video flag is cleared afterwards.
            Assert.Equal(coins, ObscuredPrefs.GetInt("coins"));
            Assert.False(g.Manager.adHandler.justShowedRewarded);
        }

        [Fact]
        public void ThirdSingleDeckClearUnlocksVegasWithANoticeOnce()
        {
            var g = Install(() =>
            {
                // Two clears saved plus the one made in this test gives the third clear, which
                // unlocks Vegas.
                ObscuredPrefs.SetInt("totalClears_single", 2);
                ObscuredPrefs.DeleteKey("showedVegasNotification");
                Game.SaveGame("single", "K_Hearts", "A_Hearts@0 A_Spades@3", score: 300);
            });
            string s = g.Run("wait 2", "show");
            Assert.Equal("Get 1 more Clear in Single Deck to Unlock Vegas Mode", Game.Line(s, "Vegas Unlock"));
            // The [Tap] line lists the buttons that can be tapped; Vegas is not among them while
            // it is locked.
            Assert.DoesNotContain("Vegas", s.Split('\n').Single(l => l.StartsWith("[Tap]")).Split(", "));

            s = g.Run("tap Single", "wait 3", "tap [A_Hearts]", "tap [A_Spades]", "tap Cash In", "wait 6", "show");
            Assert.Equal("Table Clear!", Game.Line(s, "Result"));
            Assert.Equal("Vegas Mode /  / For clearing the table 3 times in Single Deck.", Game.Line(s, "Details"));
            // The notice is recorded once it has been shown, so it is not shown again.
            Assert.Equal(1, ObscuredPrefs.GetInt("showedVegasNotification"));

            s = g.Run("tap Ok", "tap Menu", "wait 3", "show");
            Assert.Equal("Current Bank: $500", Game.Line(s, "Vegas Bank"));
            Assert.Null(Game.Line(s, "Vegas Unlock"));
            g.Quit();
            // After a relaunch no notice Details line appears, and the menu offers Vegas Mode.
            s = new Game(g.Prefs).Run("wait 2", "show");
            Assert.Null(Game.Line(s, "Details"));
            Assert.Equal("Vegas Mode", Game.Line(s, "Vegas"));
        }

        [Fact]
        public void GritBetsFromItsOwnBankHasNoResetAndDiesAtZero()
        {
            // Unlocked at the start by the Vegas highscore: the tip shows on the menu.
            var g = Install(() => ObscuredPrefs.SetInt("highscore_vegas", 800));
            string s = g.Run("wait 2", "show");
            Assert.StartsWith("True Grit unlocked", Game.Line(s, "Tip"));
            Assert.Equal("Current Bank: $500", Game.Line(s, "Grit Bank"));
            // Bet Up then Bet takes a $100 bet at level 1 from Grit's own bank; 500 − 100 = 400.
            s = g.Run("tap Grit", "wait 5", "tap Bet Up", "tap Bet", "wait 2", "show");
            Assert.Equal("GRIT", Game.Line(s, "Mode"));
            Assert.Null(Game.Line(s, "New Game"));
            Assert.Equal("$400", Game.Line(s, "Best"));
            Assert.Equal(400, Bank("grit"));
            // The Vegas bank is left at its default, so the two modes keep separate banks.
            Assert.Equal(500, Bank("vegas"));
            Assert.Equal(1, PlayerPrefsSerializer.Load<GameStateVegasAdditional>("savestateDataVegas_grit").wagerLevel);

            // A wagered game keeps a bank below zero alive until it ends without a win.
            g = Install(() =>
            {
                GritUnlocked();
                // A saved wagered game with the Grit bank at −50 keeps the mode playable until
                // that game ends.
                Game.SaveGame("grit", "K_Hearts", "2_Spades@3 2_Clubs@6 9_Clubs@7 5_Clubs@8", score: 0, ditches: 0, level: 0, bank: -50);
            });
            s = g.Run("wait 2", "show");
            Assert.Equal("Current Bank: -$50", Game.Line(s, "Grit Bank"));
            s = g.Run("tap Grit", "wait 3", "tap [2_Spades]", "tap [2_Clubs]", "tap Cash In", "wait 3", "tap [9_Clubs]", "tap Cash In", "wait 8", "show");
            Assert.Equal("Game Over", Game.Line(s, "Result"));
            // Once Grit has ended, Try Again shows Done rather than another deal.
            Assert.Equal("Done", Game.Line(s, "Try Again"));
            s = g.Run("tap Try Again", "wait 3", "tap Grit", "wait 3", "show");
            Assert.Equal("Final Bank: -$50  /  Best: $0", Game.Line(s, "Grit Bank"));
            // After the final game the Grit mode name is shown in grey and struck through.
            Assert.Equal("<#383838><s>True Grit Mode</s>", g.Manager.vegasManager.gritModeNameText.text);
            Assert.NotNull(Game.Line(s, "Title"));
        }
    }
}
