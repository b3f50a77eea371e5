/*
 * Tests the clock-in (tracking) page and the rating prompt. Each test starts a ServerHost and an
 * AppHost and signs in as tech1. The tracking tests compare three views of the same records: the
 * rows on screen (Rows), the local Tracking table (Stored) and the server's copy (ServerRows).
 * Sync taps the button and polls until the table and the screen show nothing left to send. The
 * rating tests change Settings between app.Start calls to set the start count and the last prompt
 * date.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Evrelor.Models;
using Xunit;

namespace Evrelor.Tests
{
    public class TrackingTests
    {
        static void OpenTracking(AppHost app, ServerHost server)
        {
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("[InterventionsPage]");
            // The tracking page is reached from the interventions page through "up" and then the
            // Tracking entry.
            app.Do("up", "tap Tracking");
            app.WaitFor("[TrackingPage]");
        }

        /// <summary>
        /// Each row as its code and sync mark, e.g. "1 uncheck_gray", top first.
        /// </summary>
        static string[] Rows(AppHost app)
        {
            // A row counts only when its "] row: CODE | ..." line is directly followed by a line
            // indented two spaces with "image: NAME". A row without that image line is skipped.
            return Regex.Matches(app.Screen, @"\] row: (\S+) \| [^\n]+\n  image: (\S+)").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
        }

        static Tracking[] Stored()
        {
            // Reads the whole table on each call, so every check sees the current stored state.
            return App.LocalDb.Table<Tracking>().ToList().ToArray();
        }

        /// <summary>
        /// Taps the sync button and waits until nothing is left to send and the list shows it.
        /// </summary>
        static void Sync(AppHost app)
        {
            app.Do("tap ic_sync_white.png");
            var watch = Stopwatch.StartNew();
            // Polls for at most 10 seconds while any stored row is still flagged or any row on
            // screen still shows uncheck_gray. The assertion that follows checks only the table;
            // the screen is left to the caller's Rows check.
            while ((Stored().Any(t => t.IsToSync) || app.Screen.Contains("uncheck_gray")) && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(100);
            }
            Assert.DoesNotContain(Stored(), t => t.IsToSync);
        }

        /// <summary>
        /// The server's clock-ins of tech1 (get-trackings), as their wire objects.
        /// </summary>
        static string[] ServerRows(ServerHost server)
        {
            var data = server.Get("/demo/api/get-trackings?login=tech1&password=secret1&method=1&last_sync=0");
            // Each item's "v" property is returned as raw JSON text, so tests match keys such as
            // "k" and "1" by substring.
            return System.Text.Json.JsonDocument.Parse(data).RootElement.GetProperty("trackings").EnumerateArray()
                .Select(item => item.GetProperty("v").ToString()).ToArray();
        }

        [Fact]
        public void ATrackingCodeScannedTwiceGivesTwoClockInsThatTheSyncSends()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenTracking(app, server);
                // The demo data starts with two synced clock-ins, codes 2 and 1.
                Assert.Equal(new[] { "2 check_green", "1 check_green" }, Rows(app));

                app.Do("tap ic_scan_barcode", "scan 1", "tap ic_scan_barcode", "scan 1");
                // Scanning the same code twice adds two separate unsynced rows at the top; nothing
                // merges them.
                Assert.Equal(new[] { "1 uncheck_gray", "1 uncheck_gray", "2 check_green", "1 check_green" }, Rows(app));

                Sync(app);
                Assert.Equal(new[] { "1 check_green", "1 check_green", "2 check_green", "1 check_green" }, Rows(app));
                // The test relies on the server giving the new rows ids above 3, which sets them
                // apart from the earlier code-1 row.
                var scanned = Stored().Where(t => t.Nonce == "1" && t.ServerId > 3).ToArray();
                Assert.Equal(2, scanned.Length);
                var rows = ServerRows(server);
                // Two demo rows plus the two new scans make four on the server.
                Assert.Equal(4, rows.Length);
                foreach (var tracking in scanned)
                {
                    // Each scan must appear exactly once, found by its local Id under "k", with
                    // its ServerId under "1" followed by code "1" under "2".
                    var row = Assert.Single(rows, r => r.Contains("\"k\":\"" + tracking.Id + "\""));
                    Assert.Contains("\"1\":" + tracking.ServerId + ",\"2\":\"1\"", row);
                    Assert.Contains("\"4\":11,\"5\":1,", row);
                }
            }
        }

        [Fact]
        public void AnotherCodeShowsTheWarningAndAddsNothing()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenTracking(app, server);
                app.Do("tap ic_scan_barcode", "scan type=equipement&id=3");
                // The scanned text "type=equipement&id=3" is refused with an alert. After OK, the
                // list and the table still hold only the two demo clock-ins.
                Assert.Contains("ALERT Tracking / This QR code is not a tracking code [OK]", app.Screen);
                app.Do("answer OK");
                Assert.Equal(new[] { "2 check_green", "1 check_green" }, Rows(app));
                Assert.Equal(2, Stored().Length);
            }
        }

        [Fact]
        public void ACategoryPickedByHandAddsItsClockIn()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenTracking(app, server);
                app.Do("tap ic_touch_app_white");
                Assert.Contains("ACTION SHEET Tracking [Arrivée sur site] [Départ du site] [Cancel]", app.Screen);
                // Picking the second category stores a clock-in with FkCategoryServerId 2, shown
                // as an unsynced code-2 row.
                app.Do("answer Départ du site");
                Assert.Equal(new[] { "2 uncheck_gray", "2 check_green", "1 check_green" }, Rows(app));
                Assert.Equal(2, Stored().Single(t => t.IsToSync).FkCategoryServerId);
            }
        }

        [Fact]
        public void ADeletedClockInLeavesTheListAndTheSyncTurnsItOffOnTheServer()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenTracking(app, server);
                app.Do("tap ic_scan_barcode", "scan 2");
                Assert.Equal(new[] { "2 uncheck_gray", "2 check_green", "1 check_green" }, Rows(app));

                // The new clock-in, which the server never had, then the synced one of category 2.
                app.Do("tap Delete");
                Assert.Equal(new[] { "2 check_green", "1 check_green" }, Rows(app));
                app.Do("tap Delete");
                Assert.Equal(new[] { "1 check_green" }, Rows(app));

                // Only the synced deletion has anything to send. The clock-in deleted first never
                // reached the server, so the server still has two rows.
                Sync(app);
                Assert.Equal(new[] { "1 check_green" }, Rows(app));
                var rows = ServerRows(server);
                Assert.Equal(2, rows.Length);
                // The deleted row, with 2 under key "1", now has 0 under "7"; the kept row has 1.
                Assert.Contains(rows, r => r.StartsWith("{\"1\":2,") && r.Contains("\"7\":0"));
                Assert.Contains(rows, r => r.StartsWith("{\"1\":1,") && r.Contains("\"7\":1"));
            }
        }

        static bool PromptShows(AppHost app)
        {
            // The rating prompt is recognised by its French title.
            return app.Screen.Contains("Votre avis est important !");
        }

        [Fact]
        public void TheRatingPromptShowsAtTheFifthStartAndLaterPutsItOffForAWeek()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("[InterventionsPage]");
                // Signing in does not count as a start.
                Assert.Equal(0, Settings.LoggedInCount);
                // Three earlier starts, as stored on the phone.
                Settings.LoggedInCount = 3;

                // Each Start adds one to LoggedInCount. Here 3 becomes 4 with no prompt, and the
                // next Start, making 5, shows it.
                app.Start();
                Assert.Equal(4, Settings.LoggedInCount);
                Assert.False(PromptShows(app));

                app.Start();
                Assert.True(PromptShows(app), app.Screen);
                Assert.Contains("rating 0/5", app.Screen);
                // After PLUS TARD the following Start stays silent until ShowedRatingDate is moved
                // seven days back.
                app.Do("tap PLUS TARD");
                Assert.False(PromptShows(app));
                Assert.Contains("[InterventionsPage]", app.Screen);

                app.Start();
                Assert.False(PromptShows(app));

                // A week later it asks again.
                Settings.ShowedRatingDate = DateTime.Now.AddDays(-7);
                app.Start();
                Assert.True(PromptShows(app));
                // Putting the prompt off never marks the app as rated.
                Assert.False(Settings.IsRated);
            }
        }

        [Fact]
        public void FiveStarsOpenTheStoreAndAVoteEndsThePrompts()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("[InterventionsPage]");
                // With the count at 4, the next Start is the fifth and shows the prompt.
                Settings.LoggedInCount = 4;
                app.Start();
                Assert.True(PromptShows(app));

                // The rating bar's element number is read from its "[N] rating 0/5" line so the
                // set command can target it.
                var bar = Regex.Match(app.Screen, @"\[(\d+)\] rating 0/5").Groups[1].Value;
                app.Do("set " + bar + " 5", "tap Vote");
                app.WaitFor("OPENED: https://play.google.com/store/apps/details?id=com.evrelor.v3");
                Assert.False(PromptShows(app));
                Assert.True(Settings.IsRated);

                // Even with the last prompt 30 days back, a rated app is not asked again.
                Settings.ShowedRatingDate = DateTime.Now.AddDays(-30);
                app.Start();
                Assert.False(PromptShows(app));
            }
        }

        [Fact]
        public void FewerStarsOpenTheFeedbackPage()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("[InterventionsPage]");
                Settings.LoggedInCount = 4;
                app.Start();
                var bar = Regex.Match(app.Screen, @"\[(\d+)\] rating 0/5").Groups[1].Value;
                // Three stars open the feedback page instead of the store, and the prompt closes.
                app.Do("set " + bar + " 3", "tap Vote");
                app.WaitFor("OPENED: http://fr.ratingapp.example/app/rating_android.php");
                Assert.False(PromptShows(app));
            }
        }
    }
}
