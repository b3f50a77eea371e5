/*
 * Drives the app's absence request screens end to end against a server host, checking the rows
 * shown, the request form's alerts, the local Absence table and what the server holds after a
 * sync. Each test builds its own ServerHost and AppHost, signs in as tech1 through OpenRequests,
 * then sends screen commands and waits for text to show. The helpers read rows off the rendered
 * screen, poll Settings.LastSyncAbsence or a row's IsToSync flag with a ten-second cap, and fetch
 * the server's record of an absence by its Guid. Expected dates are built from today, so the rows
 * match on any day the tests run.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Evrelor.Models;
using Xamarin.Forms;
using Xunit;

namespace Evrelor.Tests
{
    public class AbsencesTests
    {
        /// <summary>
        /// Signs in, goes up from the interventions page to Absences and returns only once row N° 2
        /// shows, so every caller starts on a loaded list.
        /// </summary>
        static void OpenRequests(AppHost app, ServerHost server)
        {
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("[InterventionsPage]");
            app.Do("up", "tap Absences");
            app.WaitFor("N° 2 Thomas Martin");
        }

        static string[] Rows(AppHost app)
        {
            // Each match is one screen line from "] row: " to its end ("." stops at a newline),
            // trimmed, in screen order; "x] row: N° 4 Julie Bernard | ..." gives "N° 4 Julie
            // Bernard | ...".
            return Regex.Matches(app.Screen, @"\] row: (.+)").Select(m => m.Groups[1].Value.Trim()).ToArray();
        }

        /// <summary>
        /// Waits a second, long enough for the list (or its search, 250 ms later) to be read again.
        /// </summary>
        static void WaitForReload(AppHost app)
        {
            // Ten rounds of 100 ms make the second, with the screen's settle command run after
            // each sleep.
            for (var i = 0; i < 10; i++)
            {
                System.Threading.Thread.Sleep(100);
                app.Do("settle");
            }
        }

        /// <summary>
        /// Taps the list's sync and waits until it has ended and the list is read again.
        /// </summary>
        static void Sync(AppHost app)
        {
            // The sync counts as ended once LastSyncAbsence differs from this value; if it never
            // changes, the loop gives up after 10 seconds without failing and the caller's asserts
            // catch it.
            var before = Settings.LastSyncAbsence;
            app.Do("tap ic_sync_white.png");
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (Settings.LastSyncAbsence == before && watch.ElapsedMilliseconds < 10000)
            {
                System.Threading.Thread.Sleep(100);
            }
            WaitForReload(app);
        }

        static string Day(int days, string format)
        {
            // Formatted with the current culture: "dd-MM-yyyy" matches the rows, "yyyy-MM-dd" the
            // pick commands and the server's fields; Day(-10, f) is ten days before today.
            return DateTime.Today.AddDays(days).ToString(format);
        }

        /// <summary>
        /// The server's absence ("v" object) of the app's absence whose Guid is given.
        /// </summary>
        static JsonElement ServerAbsence(ServerHost server, Guid id)
        {
            // last_sync=0 asks for the whole list; the "k" string is compared with the Guid's
            // default form, and Single throws, failing the test, on no match or several.
            var data = server.Get("/demo/api/get-absences?login=tech1&password=secret1&method=1&last_sync=0");
            return JsonDocument.Parse(data).RootElement.GetProperty("absences").EnumerateArray()
                .Select(item => item.GetProperty("v")).Single(v => v.GetProperty("k").GetString() == id.ToString());
        }

        static void WaitUntilSent(Guid id)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // Reads the row again every 100 ms until IsToSync clears or 10 seconds pass; no assert
            // here, the caller checks the server.
            while (App.LocalDb.Table<Absence>().Single(a => a.Id == id).IsToSync && watch.ElapsedMilliseconds < 10000)
            {
                System.Threading.Thread.Sleep(100);
            }
        }

        [Fact]
        public void AnAdminsListHasEveryUsersDemoRequestsAndCountsThem()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // The four rows cover two employees, so the list is not limited to tech1's own
                // requests.
                OpenRequests(app, server);
                // tech1 is an admin: Julie Bernard's requests come too.
                Assert.Equal(new[]
                {
                    "N° 1 Thomas Martin | Start date | " + Day(10, "dd-MM-yyyy") + " | End date | " + Day(14, "dd-MM-yyyy") + " | Absence type | Congés payés | Status Accepted",
                    "N° 2 Thomas Martin | Start date | " + Day(6, "dd-MM-yyyy") + " 14:00 | End date | " + Day(6, "dd-MM-yyyy") + " 18:00 | Absence type | RTT | Status New",
                    "N° 3 Julie Bernard | Start date | " + Day(5, "dd-MM-yyyy") + " | End date | " + Day(7, "dd-MM-yyyy") + " | Absence type | Congés payés | Status InProgress",
                    "N° 4 Julie Bernard | Start date | " + Day(-10, "dd-MM-yyyy") + " | End date | " + Day(-9, "dd-MM-yyyy") + " | Absence type | Maladie | Status Accepted",
                }, Rows(app));

                // A sync with a search shown reads the search again, not the whole list.
                app.Do("type 3 Julie");
                // Waiting for N° 4 makes sure the search result shows before the sync starts.
                app.WaitFor("row: N° 4 Julie Bernard");
                Sync(app);
                // Cutting at the first " |" keeps just "N° n Name", so only which requests stay
                // listed is checked.
                Assert.Equal(new[] { "N° 3 Julie Bernard", "N° 4 Julie Bernard" }, Rows(app).Select(r => r.Substring(0, r.IndexOf(" |"))));

                app.Do("up", "tap Settings", "tap Support team");
                app.WaitFor("row: Number of absences | 4");
            }
        }

        [Fact]
        public void ANewRequestForTwoDaysIsSentAtTheSyncAndGetsItsCode()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenRequests(app, server);
                // The form opens with the signed-in employee filled in, checked below.
                app.Do("tap ic_add_white");
                app.WaitFor("Add an absence [NewAbsenceRequestPage]");
                Assert.Contains("Employee\nThomas Martin", app.Screen);
                // Picks 2 and 4 set the start and end dates, as the row waited for below shows.
                app.Do("pick 2 " + Day(20, "yyyy-MM-dd"), "pick 4 " + Day(21, "yyyy-MM-dd"), "pick Absence type Maladie", "type Comment Formation", "tap Save");
                app.WaitFor("[AbsenceRequestsPage]");
                // The new row has no "N° " yet: it only gets its number from the server at the
                // sync.
                app.WaitFor("row: Thomas Martin | Start date | " + Day(20, "dd-MM-yyyy") + " | End date | " + Day(21, "dd-MM-yyyy") + " | Absence type | Maladie | Status New");
                var absence = App.LocalDb.Table<Absence>().Single(a => a.Comment == "Formation");
                Assert.True(absence.IsToSync);

                app.Do("tap ic_sync_white.png");
                // Code 5 follows the four existing requests.
                app.WaitFor("row: N° 5 Thomas Martin | Start date | " + Day(20, "dd-MM-yyyy"));
                var sent = ServerAbsence(server, absence.Id);
                // Field "4" holds the code 5 the row shows; fields "8" and "11" hold the picked
                // dates.
                Assert.Equal(5, sent.GetProperty("4").GetInt32());
                Assert.Equal(11, sent.GetProperty("2").GetInt32());
                Assert.Equal(3, sent.GetProperty("3").GetInt32());
                Assert.Equal(Day(20, "yyyy-MM-dd"), sent.GetProperty("8").GetString());
                Assert.Equal(Day(21, "yyyy-MM-dd"), sent.GetProperty("11").GetString());
                Assert.False(App.LocalDb.Table<Absence>().Single(a => a.Id == absence.Id).IsToSync);
            }
        }

        [Fact]
        public void AnEditedRequestIsListedWithItsChange()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenRequests(app, server);
                // Editing an accepted request keeps its status, as the saved row shows.
                app.Do("tap N° 1");
                app.WaitFor("N° 1 Thomas Martin [NewAbsenceRequestPage]");
                Assert.Contains("picker \"Absence type\": Congés payés", app.Screen);
                app.Do("pick 4 " + Day(15, "yyyy-MM-dd"), "pick Absence type RTT", "tap Save");
                app.WaitFor("row: N° 1 Thomas Martin | Start date | " + Day(10, "dd-MM-yyyy") + " | End date | " + Day(15, "dd-MM-yyyy") + " | Absence type | RTT | Status Accepted");
                var absence = App.LocalDb.Table<Absence>().Single(a => a.Code == 1);
                // The RTT pick is stored as type 2 and flagged for the next sync.
                Assert.Equal(2, absence.AbsenceType);
                Assert.True(absence.IsToSync);

                // A single day with its morning alone takes the morning in the calendar.
                var monday = -(((int)DateTime.Today.DayOfWeek + 6) % 7);
                // monday is this week's Monday as a day offset: Sunday (0) gives -(6 % 7) = -6,
                // Wednesday (3) gives -(9 % 7) = -2, Monday gives 0.
                app.Do("tap N° 1");
                app.WaitFor("N° 1 Thomas Martin [NewAbsenceRequestPage]");
                app.Do("pick 2 " + Day(monday, "yyyy-MM-dd"), "pick 4 " + Day(monday, "yyyy-MM-dd"), "toggle 5", "tap Save");
                app.WaitFor("row: N° 1 Thomas Martin | Start date | " + Day(monday, "dd-MM-yyyy") + " | End date | " + Day(monday, "dd-MM-yyyy"));
                app.Do("up", "tap Calendar");
                // The morning alone shows as the 08:00-12:00 slot.
                app.WaitFor("appointment: 08:00-12:00 | N° 1 RTT");
            }
        }

        [Fact]
        public void AnEndDateBeforeTheStartDateShowsItsAlert()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenRequests(app, server);
                // The end date is one day before the start date.
                app.Do("tap ic_add_white", "pick 2 " + Day(20, "yyyy-MM-dd"), "pick 4 " + Day(19, "yyyy-MM-dd"), "tap Save");
                app.WaitFor("ALERT Error / Set end date error");
                app.Do("answer OK");
                Assert.Contains("[NewAbsenceRequestPage]", app.Screen);
                // Still the four listed requests: nothing was saved.
                Assert.Equal(4, App.LocalDb.Table<Absence>().Count());
            }
        }

        [Fact]
        public void AMissingDateShowsItsAlert()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenRequests(app, server);
                app.Do("tap ic_add_white", "tap Save");
                app.WaitFor("ALERT Error / Set date error");
                app.Do("answer OK");
                Assert.Equal(4, App.LocalDb.Table<Absence>().Count());

                // An end date alone leaves the start unset.
                app.Do("pick 4 " + Day(21, "yyyy-MM-dd"), "tap Save");
                // The same alert as with no dates at all.
                app.WaitFor("ALERT Error / Set date error");
                app.Do("answer OK");
                Assert.Equal(4, App.LocalDb.Table<Absence>().Count());
            }
        }

        [Fact]
        public void AnAdminsStatusChangeIsSentAtTheSync()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenRequests(app, server);
                app.Do("tap N° 2");
                app.WaitFor("picker \"Status\": Status New");
                app.Do("pick Status Accepted");
                // The status pick is stored at once, without Save: 2 for Accepted, and the row is
                // flagged to sync.
                var absence = App.LocalDb.Table<Absence>().Single(a => a.Code == 2);
                Assert.Equal(2, absence.StatusAbsence);
                Assert.True(absence.IsToSync);

                app.Do("back");
                app.WaitFor("RTT | Status Accepted");
                app.Do("tap ic_sync_white.png");
                WaitUntilSent(absence.Id);
                // The server's field "5" now holds the status value 2.
                Assert.Equal(2, ServerAbsence(server, absence.Id).GetProperty("5").GetInt32());
            }
        }

        [Fact]
        public void TheAbsencesListFindsAScannedCodeAndStoresARowsStatus()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenRequests(app, server);
                // Menu id 15 has no row in the menu; what a row would do.
                Device.BeginInvokeOnMainThread(() => MenuUtils.NavigateFromMenu(15));
                // This page's rows have no "N° " prefix, so Rows counts all four.
                app.WaitFor("[AbsencesPage]");
                app.WaitFor("row: Thomas Martin | " + Day(6, "dd-MM-yyyy") + " 14:00");
                Assert.Equal(4, Rows(app).Length);

                // The scanned value 2 fills the search box.
                app.Do("tap ic_scan_barcode", "scan 2");
                app.WaitFor("search \"Search hint search\": 2");
                var watch = System.Diagnostics.Stopwatch.StartNew();
                // Settles without sleeping until the search leaves one row, giving up after 10
                // seconds; the assert below then fails.
                while (Rows(app).Length != 1 && watch.ElapsedMilliseconds < 10000)
                {
                    app.Do("settle");
                }
                Assert.Equal(new[] { "Thomas Martin | " + Day(6, "dd-MM-yyyy") + " 14:00 | " + Day(6, "dd-MM-yyyy") + " 18:00" }, Rows(app));
                // Back from the search's request, saved, the search is read again.
                app.Do("tap Thomas Martin");
                app.WaitFor("[NewAbsenceRequestPage]");
                app.Do("tap Save");
                app.WaitFor("[AbsencesPage]");
                WaitForReload(app);
                // After Save and the reload the search's single row is still all that shows.
                Assert.Single(Rows(app));

                // Picking from the row itself stores the status 3 for Decline and flags it to
                // sync.
                app.Do("pick Status Decline");
                var absence = App.LocalDb.Table<Absence>().Single(a => a.Code == 2);
                Assert.Equal(3, absence.StatusAbsence);
                Assert.True(absence.IsToSync);
            }
        }
    }
}
