/*
 * Checks Insta tournaments end to end by driving a scripted Game through "tap", "wait" and "show"
 * commands, then asserting on the rendered screen text, the saved prefs and the managers' state.
 * Installed gives every test the same signed-in install on the main menu. PlayOut finishes a deal
 * by repeatedly choosing a hand from the top cards. Scores reads the local "tournament" highscore
 * list for one tournament id. Earlier tournaments are built by moving the present tournament's
 * date back whole days, which matches the one-day window set by Daily. Each test sets
 * SettingsHost.Text before creating its Game, and Dispose clears the services afterwards.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using Library.Scripts.Managers;
using Library.Scripts.Utils;
using Tournament.Scripts.LocalHighscoreData;
using Xunit;

namespace SageSolitaire.Tests
{
    // Insta tournaments: play, the tournaments and highscore panels, finished tournaments and medals.
    public class TournamentTests : IDisposable
    {
        /// <summary>
        /// Settings text used by every test here: results show automatically in Insta, and each
        /// tournament lasts 86400 seconds, which is one day, so each AddDays(-n) below lands in a
        /// different, already finished window.
        /// </summary>
        internal const string Daily = "autoShowCurrentResultsInInsta=1\ntournamentLengthSeconds=86400\n";

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so
        /// ServicesTests.Clean runs after every test and no state carries over to the next one.
        /// </summary>
        public void Dispose() => ServicesTests.Clean();

        // An install whose first session (the intro deal) is over: it opens on the main menu, signed in to Google.
        internal static Game Installed()
        {
            Game g = Game.AfterIntro();
            // Gives the main menu time to open before a test starts tapping.
            g.Run("wait 3");
            return g;
        }

        // Plays the deal out as a player would: the best hand on the table, else a trash, until the game is over.
        internal static void PlayOut(Game g)
        {
            // Capped at 100 turns so a deal that never reaches game over cannot loop forever; the
            // loop stops as soon as gameOverManager reports the game over.
            for (int turn = 0; turn < 100 && !g.Manager.gameOverManager.gameover; turn++)
            {
                g.Run("wait 1.5");
                // Takes the last card of each pile as its top card and keeps a null for each empty
                // pile, so the array stays aligned with the pile order that BestHandFinder checks.
                CardInfo[] tops = g.Manager.piles.Select(p => p.cards.Count > 0 ? p.cards[^1] : null).ToArray();
                var finder = new BestHandFinder();
                finder.checkHands(tops, g.Manager.scoringHand.cribbageMode);
                // A hand better than Nothing is tapped card by card; otherwise the first non-null
                // top card is tapped alone to be trashed. If every pile is empty the list is empty
                // and only Cash In is tapped.
                var hand = finder.bestHand.curHandQuality > HandManager.HandQuality.Nothing
                    ? finder.bestHand.cards.ToList() : tops.Where(c => c != null).Take(1).ToList();
                foreach (CardInfo card in hand)
                    g.Run("tap " + card.gameObject.name);
                g.Run("tap Cash In");
            }
            // Lets the end-of-game screens finish before the caller reads the score or the screen.
            g.Run("wait 3");
        }

        /// <summary>
        /// Looks up the scores stored under the "tournament" list for a single tournament id, such
        /// as a value taken from Manager.tournamentId or from Past(n).
        /// </summary>
        static LocalHighscoreList Scores(string id) => LocalHighscoreListManager.Instance.getScores("tournament", id);

        [Fact]
        public void InstaDealIsPlayedScoredInTheCloudAndShownOnTheHighscores()
        {
            SettingsHost.Text = Daily;
            Game g = Installed();
            // Got It closes the Insta notice. The tournament id is read only after this, once the
            // deal has been opened.
            g.Run("tap Insta", "wait 3", "tap Got It");
            string id = g.Manager.tournamentId;
            PlayOut(g);
            int score = g.Manager.score;
            Assert.True(score > 0);
            // Single() requires exactly one stored score for this tournament, and that score must
            // be marked as posted.
            Assert.True(Scores(id).scores.Single().posted);

            string screen = g.Run("tap Try Again", "wait 3", "show");
            Assert.Contains("Title: Insta #" + id.GetDisplayName(), screen);
            Assert.Contains("Rank: #1", screen);
            Assert.Contains("Player: Tester", screen);
            Assert.Contains("Points: " + score, screen);
            Assert.Contains("Result: " + score + " pts", screen);
            Assert.Contains("Insta: Next Deal", screen);

            // The next deal, left unfinished, is kept to resume.
            screen = g.Run("tap Back", "tap Insta", "wait 3", "tap Menu", "wait 1", "tap Main Menu", "wait 2", "show");
            // Display numbers go up by one per tournament, so the deal after #N shows as #N+1 and
            // offers Resume.
            Assert.Matches("Insta: Next Deal: #" + (int.Parse(id.GetDisplayName()) + 1) + " .* Resume", screen);
        }

        [Fact]
        public void InstaAsksForGooglePlayAndSignsInOnOk()
        {
            SettingsHost.Text = Daily;
            Game g = Installed();
            // Installed starts out signed in, so tapping Google Play in Options here leaves the
            // app signed out before Insta is tried.
            g.Run("tap Options", "wait 1", "tap Google Play", "tap Back", "wait 1");
            Assert.Contains("Title: Google Play Required", g.Run("tap Insta", "wait 1", "show"));
            g.Run("tap Nevermind", "wait 1");
            Assert.False(PlayGamesPlatform.Instance.IsAuthenticated());
            Assert.Contains("Title: Insta Tournaments", g.Run("show"));

            // Ok on the Google Play Required prompt signs in, and the service alias becomes the
            // test account's name.
            g.Run("tap Insta", "wait 1", "tap Ok", "wait 1");
            Assert.True(PlayGamesPlatform.Instance.IsAuthenticated());
            Assert.Equal("Tester", LocalHighscoreListManager.serviceAlias);
            g.Run("tap Insta", "wait 3");
            Assert.Equal("INSTA", g.Manager.txt_mode.text);

            // Signed out again, a Single game's score reaches Google Play at the next sign-in.
            g.Run("tap Menu", "wait 1", "tap Main Menu", "wait 2", "tap Options", "wait 1", "tap Google Play", "tap Back", "wait 1", "tap Single", "wait 3");
            PlayOut(g);
            // Signing in again through Insta's Ok is what sends the Single score to Google Play.
            // Close then dismisses the Insta panel so the Single Score list can be opened.
            g.Run("tap Menu", "wait 1", "tap Main Menu", "wait 2", "tap Insta", "wait 1", "tap Ok", "wait 1");
            Assert.Contains("1. Tester  " + g.Manager.score, g.Run("tap Close", "wait 1", "tap Options", "wait 1", "tap Single Score", "show"));
        }

        // A streak built in a tournament multiplies no hand in the other modes.
        [Fact]
        public void TheTournamentStreakMultipliesNoHandInOtherModes()
        {
            SettingsHost.Text = Daily;
            Game g = Installed();
            // Storing the present tournament id as the saved seed name keeps the saved tournament
            // deal below as the current one when Insta opens.
            ObscuredPrefs.SetString("tournamentseedName", TournamentUtils.GetPresentTournamentId());
            Game.SaveGame("tournament", "K_Clubs", "2_Hearts@0 2_Spades@3 9_Clubs@8");
            g.Run("tap Insta", "wait 3", "tap Got It", "tap [2_Hearts]", "tap [2_Spades]", "tap Cash In", "wait 1");
            // Cashing in the pair of twos raises the tournament streak multiplier to 2.
            Assert.Equal(2, g.Manager.getStreakBonusMult());
            Game.SaveGame("single", "K_Clubs", "5_Hearts@0 6_Spades@3 7_Hearts@4 8_Hearts@6 9_Hearts@7");
            g.Run("tap Menu", "wait 1", "tap Main Menu", "wait 2", "tap Single", "wait 2");
            string s = g.Run("tap [5_Hearts]", "tap [6_Spades]", "tap [7_Hearts]", "tap [8_Hearts]", "tap [9_Hearts]", "show");
            Assert.Equal("5 Card Straight - 50pts", Game.Line(s, "Hand"));
            // A 50-point straight scores exactly 50 in Single, so the streak of 2 was not applied
            // there.
            Assert.Equal("50", Game.Line(g.Run("tap Cash In", "wait 0.5", "show"), "Score"));
        }

        // A tournament left unfinished shows as incomplete once its window is over: a deal left in yesterday's window.
        [Fact]
        public void UnfinishedTournamentTurnsIncompleteWhenItsWindowEnds()
        {
            SettingsHost.Text = Daily;
            Game g = Installed();
            // Tournament ids are dates in yyyyMMddHHmmss form, so taking one day off the present
            // id gives yesterday's tournament.
            string id = TournamentUtils.GetDate(TournamentUtils.GetPresentTournamentId()).AddDays(-1).ToString("yyyyMMddHHmmss");
            ObscuredPrefs.SetString("tournamentseedName", id);
            // The seed is computed from the same id so that the saved seed and the saved name
            // describe the same deal.
            ObscuredPrefs.SetInt("tournamentseed", TournamentUtils.GetTournamentSeed(id));
            g.Quit();

            // A new Game on the same prefs acts as a relaunch of the app.
            g = new Game(g.Prefs);
            Assert.Contains("Insta: Current Deal", g.Run("wait 1", "show"));
            // -1 means no score is stored for the local name "!" under yesterday's id.
            Assert.Equal(-1, Scores(id).getBestScoreForName("!"));
            string screen = g.Run("tap Insta Results", "wait 1", "show");
            Assert.Contains("Result: Incomplete", screen);
            Assert.Contains("Results In: Tournament not finished", screen);
        }

        // Finished tournaments are caught up once at start, after the update notice: ranks, medals with 4 players.
        [Fact]
        public void FinishedTournamentsAreCaughtUpOnceWithTheirMedals()
        {
            SettingsHost.Text = Daily;
            Game g = Installed();
            // Scores from other players are put straight onto the cloud leaderboards, so each past
            // tournament gets a known field of players.
            var cloud = LocalHighscoreListManager.Instance.cloudLeaderboardsManager;
            string Past(int days) => TournamentUtils.GetDate(TournamentUtils.GetPresentTournamentId()).AddDays(-days).ToString("yyyyMMddHHmmss");
            // Past(2) holds Ann 900, Bob 500 and Cy 300; with the local 798 that makes 4 players,
            // and the local player ranks #2.
            cloud.SubmitScore(Past(2), "tournament", "Ann", "Ann", "android", 900);
            cloud.SubmitScore(Past(2), "tournament", "Bob", "Bob", "android", 500);
            cloud.SubmitScore(Past(2), "tournament", "Cy", "Cy", "android", 300);
            cloud.SubmitScore(Past(3), "tournament", "Ann", "Ann", "android", 100);
            // The local player scores 800 minus the day count in each of these tournaments, for
            // example 798 on Past(2) and 797 on Past(3).
            foreach (int days in new[] { 2, 3, 4, 5, 9 })
                LocalHighscoreListManager.Instance.submitScore(800 - days, "!", "tournament", Past(days));
            // An older stored update version makes the update notice appear first at launch, ahead
            // of the catch-up.
            EventPrefs.SetString(NotificationsManager.LastUpdateInfoVersion, "0.9");
            g.Run("wait 1");
            g.Quit();

            g = new Game(g.Prefs);
            Assert.Contains("Ok: Leave a review", g.Run("wait 1", "show"));
            // Dismissing the update notice is what lets the catch-up summary show.
            string screen = g.Run("tap Nevermind", "wait 2", "show");
            Assert.Contains("Title: Catching up:", screen);
            Assert.Contains("#" + Past(2).GetDisplayName() + " - You ranked #2", screen);
            Assert.Contains("#" + Past(3).GetDisplayName() + " - You ranked #1", screen);
            // Past(2), with 4 players and rank #2, is the only tournament with a medal. Past(3),
            // rank #1 against Ann alone, gives no gold.
            Assert.Equal((0, 1, 0), (TournamentsManager.gold, TournamentsManager.silver, TournamentsManager.bronze));

            screen = g.Run("tap Ok", "wait 1", "tap Insta Results", "wait 1", "show");
            Assert.Contains("Insta Results: x0   x1   x0", screen);
            Assert.Contains("Results In: Tap Here For Results", screen);
            // Past(9) is not listed in the results, while tournaments with the local player as the
            // only entry show Not Enough Players.
            Assert.DoesNotContain("#" + Past(9).GetDisplayName(), screen);
            Assert.Contains("Results In: Not Enough Players", screen);
            // Tapping a tournament row opens its full leaderboard.
            screen = g.Run("tap Tournament(Clone)", "wait 1", "show");
            Assert.Contains("Title: Insta #" + Past(2).GetDisplayName(), screen);
            Assert.Contains("Player: Ann\n  Points: 900\n  Rank: #2\n  Player: Tester\n  Points: 798\n  Rank: #3", screen);
            g.Quit();

            g = new Game(g.Prefs);
            // A second launch does not show the catch-up again, and the silver medal is not
            // counted twice.
            Assert.DoesNotContain("Catching up:", g.Run("wait 3", "show"));
            Assert.Equal(1, TournamentsManager.silver);

            // One more, finished while the app was away, is caught up when it comes back.
            LocalHighscoreListManager.Instance.submitScore(700, "!", "tournament", Past(6));
            // Pausing and resuming runs the catch-up again, and Past(6), with only the local
            // score, ranks #1.
            Assert.Contains("#" + Past(6).GetDisplayName() + " - You ranked #1", g.Run("wait 1", "pause", "resume", "wait 2", "show"));
        }
    }
}
