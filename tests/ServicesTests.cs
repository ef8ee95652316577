/*
 * Tests of the game's services: consent and analytics, the cloud leaderboard, Google Play sign-in,
 * the shared cloud file, replays and ads, and downloaded server settings. Each test drives a Game
 * through scripted commands such as "tap", "wait" and "show", then checks the printed screen, the
 * stored prefs or the managers' state. Outside services are steered through environment variables
 * and the SettingsHost below. Because those settings and the captured error stream outlast a
 * single test, Dispose calls Clean after every test to undo them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using Library.Scripts.Managers;
using Library.Scripts.Utils;
using StandIns;
using Tournament.Scripts.LocalHighscoreData;
using Tournament.Scripts.LocalHighscoreData.iOS;
using UnityEngine;
using Xunit;

namespace SageSolitaire.Tests
{
    // The settings host the game downloads from (ServerSettingsManager's WWW), on 127.0.0.1: every request of the test
    // run reaches it through http_proxy, set before the first one (the HTTP client reads it once). It serves Text, or
    // answers 404 while Text is null, as an unreachable host fails.
    static class SettingsHost
    {
        /// <summary>
        /// Volatile so that the listener thread sees the value a test thread wrote. Null makes the
        /// host answer 404.
        /// </summary>
        public static volatile string Text;

        /// <summary>
        /// A module initializer runs when the test assembly loads, so the proxy is in place before
        /// any test makes a request.
        /// </summary>
        [ModuleInitializer]
        internal static void Start()
        {
            // Port 0 lets the operating system pick a free port, and the chosen port is then read
            // back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            // One background thread serves the connections one at a time, forever. IsBackground
            // lets the test process exit while the thread is still blocked in AcceptTcpClient.
            new Thread(() =>
            {
                while (true)
                {
                    using TcpClient client = listener.AcceptTcpClient();
                    using NetworkStream stream = client.GetStream();
                    var reader = new StreamReader(stream);
                    // Skips the request line and the headers up to the blank line that ends them.
                    // The request itself is never looked at, so every URL gets the same answer.
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    // Text is read once into a local, so the status line and the body agree even
                    // if a test changes Text during the answer.
                    string text = Text;
                    byte[] body = Encoding.UTF8.GetBytes(text ?? "");
                    // Content-Length is the byte count of the UTF-8 body, not its character count.
                    // "Connection: close", together with the using blocks, ends each exchange
                    // after one response.
                    stream.Write(Encoding.ASCII.GetBytes((text == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK")
                        + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
                    stream.Write(body);
                }
            }) { IsBackground = true }.Start();
        }
    }

    // Consent and analytics, the cloud leaderboard, Google Play, iCloud, ads and server settings.
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// The real error stream, captured when the class loads, so that Clean can restore it after
        /// a test redirected the log.
        /// </summary>
        static readonly TextWriter stderr = Console.Error;

        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so Clean runs
        /// after every test, whether it passed or failed.
        /// </summary>
        public void Dispose() => Clean();

        // Undoes what a test set for the whole run: served settings, shared stores, the log.
        internal static void Clean()
        {
            // Null puts the settings host back to answering 404.
            SettingsHost.Text = null;
            Environment.SetEnvironmentVariable("SAGE_CLOUD", null);
            Environment.SetEnvironmentVariable("SAGE_LEADERBOARD_SERVER", null);
            Console.SetError(stderr);
        }

        // The first run asks; "Allow" starts the analytics session, the next run asks nothing, and Privacy in Options asks
        // again and keeps a changed answer.
        [Fact]
        public void ConsentIsAskedAtTheFirstRunAndChangedFromPrivacy()
        {
            // The game writes its log to standard error, so redirecting it lets the test search
            // the log for analytics lines.
            var log = new StringWriter();
            Console.SetError(log);
            var g = new Game(Directory.CreateTempSubdirectory("sage-test-").FullName);
            Assert.Contains("[Alert] Your Privacy", g.Run("wait 1", "show"));
            g.Run("tap Allow", "wait 3", "tap Got It", "wait 1");
            Assert.Contains("Flurry: session started", log.ToString());
            Assert.Contains("limit tracking False", log.ToString());
            g.Quit();

            // Reopening on the same prefs directory counts as the next run of the same install.
            g = new Game(g.Prefs);
            Assert.DoesNotContain("[Alert]", g.Run("wait 1", "show"));
            Assert.Contains("[Alert] Your Privacy", g.Run("tap Options", "wait 1", "tap Privacy", "show"));
            g.Run("tap Don't Allow", "tap More Games");
            Assert.Contains("NoodleNews: more games", log.ToString());
            g.Quit();

            // The log is cleared so that the checks below see only what the third run wrote after
            // "Don't Allow".
            log.GetStringBuilder().Clear();
            new Game(g.Prefs).Run("wait 1");
            Assert.DoesNotContain("Flurry: session started", log.ToString());
            Assert.Contains("limit tracking True", log.ToString());
        }

        // The server is down: the score is kept unposted and the highscores say so; back up, the next read answers and
        // the next sign-in sends the score.
        [Fact]
        public void ScoreKeptWhileTheServerIsDownIsSentAtTheNextSignIn()
        {
            // The server is made unreachable by creating an empty regular file named "file", then
            // pointing the leaderboard server at "file/server.json". A path under a regular file
            // can never be opened.
            Game g = TournamentTests.Installed();
            g.Quit();
            File.WriteAllText(Path.Combine(g.Prefs, "file"), "");
            Environment.SetEnvironmentVariable("SAGE_LEADERBOARD_SERVER", Path.Combine(g.Prefs, "file", "server.json"));
            g = new Game(g.Prefs);
            g.Run("wait 1");
            string id = TournamentUtils.GetPresentTournamentId();
            // A local function, so that each call fetches the list from the current manager
            // instance after the game was reopened.
            LocalHighscoreList Scores() => LocalHighscoreListManager.Instance.getScores("tournament", id);
            Assert.False(LocalHighscoreListManager.Instance.cloudLeaderboardsManager.loggedIn());
            LocalHighscoreListManager.Instance.submitScore(420, "!", "tournament", id);
            Assert.False(Scores().scores[0].posted);
            // With the server down, opening the tournament highscores shows the retrieval error
            // instead of the scores.
            Assert.Contains("Error: Error / Failed to retrieve", g.Run("tap Insta Results", "wait 1", "tap Tournament(Clone)", "wait 1", "show"));

            // Clearing the variable brings the server back for the very next read.
            Environment.SetEnvironmentVariable("SAGE_LEADERBOARD_SERVER", null);
            Assert.Contains("Error: No Scores", g.Run("tap Back", "tap Tournament(Clone)", "wait 1", "show"));
            g.Quit();

            g = new Game(g.Prefs);
            g.Run("wait 1");
            // The score was sent at the sign-in of the new run, so the stored entry is now marked
            // posted.
            Assert.True(Scores().scores[0].posted);
            string screen = g.Run("tap Insta Results", "wait 1", "tap Tournament(Clone)", "wait 1", "show");
            Assert.Contains("Player: Tester\n  Points: 420", screen);
        }

        // Each read answers its caller with records of its own: a friends read done before its last batch leaves no filter
        // for the next read. A read whose query fails, first or between friend batches, still answers, as does a sync.
        [Fact]
        public void EachLeaderboardReadAnswersItsCallerWithItsOwnRecords()
        {
            Game g = TournamentTests.Installed();
            // Seeds leaderboard "1" with Ann 900, Bob 500 and Cy 300, and leaderboard "2" with Ann
            // alone.
            var cloud = LocalHighscoreListManager.Instance.cloudLeaderboardsManager;
            foreach (var (user, score) in new[] { ("Ann", 900), ("Bob", 500), ("Cy", 300) })
                cloud.SubmitScore("1", "tournament", user, user, "android", score);
            cloud.SubmitScore("2", "tournament", "Ann", "Ann", "android", 100);
            g.Run("wait 1");
            string down = Path.Combine(g.Prefs, "file", "server.json");
            File.WriteAllText(Path.Combine(g.Prefs, "file"), "");
            // The read, over 30 frames; the server is unreachable from frame `downAt` on.
            LeaderboardResults Read(string id, int count, string[] friends, int downAt = 30)
            {
                LeaderboardResults results = null;
                cloud.GetLeaderboard(id, "tournament", 1, count, "android", friends, r => results = r);
                // Each read is given exactly 30 frames. With the default downAt of 30 the loop
                // never reaches that frame, so the server stays up for the whole read.
                for (int frame = 0; frame < 30; frame++)
                {
                    if (frame == downAt)
                        Environment.SetEnvironmentVariable("SAGE_LEADERBOARD_SERVER", down);
                    Engine.Frame(Engine.Step);
                }
                // Stays null if the callback did not arrive within the 30 frames.
                return results;
            }
            // Joins the user ids in record order, for example "Ann Bob Cy" for leaderboard "1".
            string Users(LeaderboardResults r) => string.Join(" ", r.Records.Cast<LeaderboardRecord>().Select(x => x.UserId));
            // 51 friend ids: Bob first, then F0 to F49, none of whom has a score.
            string[] friends = Enumerable.Range(0, 50).Select(i => "F" + i).Prepend("Bob").ToArray();

            // A count of 1 with the friends filter returns only Bob, the single friend who has a
            // score.
            Assert.Equal("Bob", Users(Read("1", 1, friends)));
            LeaderboardResults all = Read("1", 10, null);
            Assert.Equal("Ann Bob Cy", Users(all));
            Assert.Equal("Ann", Users(Read("2", 10, null)));
            // Checked again after the read of board "2", to prove that a later read did not change
            // the records an earlier caller already holds.
            Assert.Equal("Ann Bob Cy", Users(all));

            // The server goes down at frame 2. The read still answers, with Success false and the
            // records gathered so far (Bob).
            LeaderboardResults failed = Read("1", 10, friends, 2);
            Assert.Equal((false, "Bob"), (failed.Success, Users(failed)));
            var handler = GamecenterHandler.Instance;
            bool idler = true;
            ScoreTable shown = null;
            handler.idlerVisibleCallback = visible => idler = visible;
            handler.highscoresSetCallback = table => shown = table;
            // The sync runs while the server is still down. It hides the idler and shows a single
            // "no internet" row instead of leaving the caller waiting.
            handler.getAndSyncLeaderboard("tournament", "1");
            g.Run("wait 1");
            Assert.False(idler);
            Assert.Equal("no internet", shown.scores.Single().name);

            // Down at frame 1, the first query itself fails. The read reports the data error
            // message instead of hanging. Clean later clears the variable that Read set again.
            Environment.SetEnvironmentVariable("SAGE_LEADERBOARD_SERVER", null);
            failed = Read("1", 10, null, 1);
            Assert.Equal((false, "Read leaderboards query failed due to a data error."), (failed.Success, failed.Message));
        }

        [Fact]
        public void FailedSignInIsRememberedAndTheOptionsButtonSignsInAndOut()
        {
            Game g = TournamentTests.Installed();
            g.Quit();
            g = new Game(g.Prefs);
            // Makes every sign-in attempt fail from this point on.
            PlayGamesPlatform.SignInFails = true;
            g.Run("wait 1");
            // The failed sign-in is stored in prefs as noGooglePlay = 1.
            Assert.Equal(1, PlayerPrefs.GetInt("noGooglePlay", 0));
            Assert.False(GamecenterHandler.Instance.loggedIntoGameCenter);
            g.Quit();

            g = new Game(g.Prefs);
            // The next run does not sign in on its own; Options offers SIGN IN, and the Single
            // Score button is not shown.
            string screen = g.Run("wait 1", "tap Options", "wait 1", "show");
            Assert.Contains("GooglePlayOptionText: SIGN IN", screen);
            Assert.DoesNotContain("Single Score", screen);
            // Each tap on the Google Play option toggles sign-in, and the label and the Single
            // Score button follow the state.
            screen = g.Run("tap Google Play", "wait 0.5", "show");
            Assert.Contains("GooglePlayOptionText: SIGN OUT", screen);
            Assert.Contains("Single Score", screen);
            Assert.True(GamecenterHandler.Instance.loggedIntoGameCenter);
            screen = g.Run("tap Google Play", "wait 0.5", "show");
            Assert.Contains("GooglePlayOptionText: SIGN IN", screen);
            Assert.DoesNotContain("Single Score", screen);
            Assert.False(GamecenterHandler.Instance.loggedIntoGameCenter);

            // Signed out outside the game (in the Play Games app): the game notices on its next frame.
            g.Run("tap Google Play", "wait 0.5");
            PlayGamesPlatform.Instance.SignOut();
            screen = g.Run("wait 0.1", "show");
            Assert.Contains("GooglePlayOptionText: SIGN IN", screen);
            Assert.False(GamecenterHandler.Instance.loggedIntoGameCenter);
            // After a sign-out done outside the game, the stored flag is 1.
            Assert.Equal(1, PlayerPrefs.GetInt("noGooglePlay", 0));
        }

        [Fact]
        public void FinishedGameIsOnItsGooglePlayLeaderboard()
        {
            Game g = TournamentTests.Installed();
            g.Run("tap Single", "wait 1", "tap New Game", "wait 3");
            TournamentTests.PlayOut(g);
            int score = g.Manager.score;
            string screen = g.Run("tap Menu", "wait 1", "tap Options", "wait 1", "tap Single Score", "show");
            // A single finished game puts the player at rank 1 with exactly the score the manager
            // holds.
            Assert.Contains("1. Tester  " + score, screen);
        }

        [Fact]
        public void TwoInstallsShareTheirRecordsThroughOneCloudFile()
        {
            // Both installs point SAGE_CLOUD at the same fresh file, which is the only channel
            // between them.
            Environment.SetEnvironmentVariable("SAGE_CLOUD", Path.Combine(Directory.CreateTempSubdirectory().FullName, "cloud.json"));
            Game a = TournamentTests.Installed();
            a.Run("tap Single", "wait 1", "tap New Game", "wait 3");
            TournamentTests.PlayOut(a);
            int best = ObscuredPrefs.GetInt("highscore_single", 0);
            Assert.True(best > 0);
            // Sets a Vegas games-finished count so that the second install can show that a derived
            // flag travelled through the cloud file.
            ObscuredPrefs.SetInt("totalGamesFinished_vegas", 2);
            // Pause and resume come before quitting, so that the records are written out while the
            // game is still running.
            a.Run("pause", "resume");
            a.Quit();

            // A second install with its own prefs, which reads the records of the first install
            // from the cloud file.
            Game b = TournamentTests.Installed();
            Assert.Contains("Best Score: " + best, b.Run("tap Single Stats", "wait 1", "show"));
            Assert.Equal(1, PlayerPrefs.GetInt("doneTutorialVegasOverview2", 0));
        }

        // Replays with a low score spend the two rechargeable coins; the next one shows an interstitial, which refills them,
        // each time.
        [Fact]
        public void TwoFreeReplaysThenAnAdBeforeTheNextDeal()
        {
            Game g = TournamentTests.Installed();
            g.Run("tap Single", "wait 3");
            // The stored coin count, with 3 assumed when none is stored, taken before the replays
            // so the test can check it is unchanged at the end.
            int coins = ObscuredPrefs.GetInt("coins", 3);
            // The same pattern holds twice: two low-scoring replays bring rechargeableCoins from 2
            // to 0, and the third replay shows the interstitial, which brings it back to 2.
            for (int round = 0; round < 2; round++)
            {
                g.Run("tap New Game", "wait 5", "tap New Game", "wait 5");
                Assert.Equal(0, ObscuredPrefs.GetInt("rechargeableCoins", 2));
                g.Run("tap New Game", "wait 5");
                Assert.Equal(2, ObscuredPrefs.GetInt("rechargeableCoins", 2));
            }
            // The ordinary coins are never spent for these replays.
            Assert.Equal(coins, ObscuredPrefs.GetInt("coins", 3));
            // The deal after the last ad is a full fresh table that has not yet been started.
            Assert.Equal(51, g.Manager.piles.Sum(p => p.cards.Count));
            Assert.False(g.Manager.gameStarted);
        }

        [Fact]
        public void SettingsAreDownloadedCachedAndKeptWhileTheHostIsDown()
        {
            Game g = TournamentTests.Installed();
            // Before any settings have been received, Insta refuses to start and the camera stays
            // off the table.
            Assert.Contains("Insta: First play requires internet.", g.Run("tap Insta", "wait 1", "show"));
            Assert.False(g.Manager.cameraOnGame);

            // 7200 seconds divided by 3600 is 2, hence the "every 2 hours" text expected below.
            SettingsHost.Text = "tournamentLengthSeconds=7200\nautoShowCurrentResultsInInsta=0\n";
            // Pause and resume make the game fetch the settings again, now from the served Text.
            string screen = g.Run("pause", "resume", "wait 1", "show");
            Assert.Contains("Tournaments currently running every 2 hours", screen);
            Assert.Contains("Insta: Current Deal", screen);
            Assert.False(ServerSettingsManager.Instance.getBool("autoShowCurrentResultsInInsta", true));
            g.Quit();

            // The host is down for the next run (404). The settings are not received, yet the
            // cached values from the previous download still apply.
            SettingsHost.Text = null;
            g = new Game(g.Prefs);
            screen = g.Run("wait 1", "show");
            Assert.False(ServerSettingsManager.Instance.areSettingsReceived);
            Assert.Contains("Tournaments currently running every 2 hours", screen);
            Assert.Contains("Insta: Current Deal", screen);
        }
    }
}
