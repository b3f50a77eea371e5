/*
 * End-to-end tests of the expenses screens: each test starts a fresh ServerHost and AppHost, signs
 * in as tech1 and drives the app with scripted commands, then checks the rendered screen text, the
 * app's local database or the server's API data. The list tests read rows from the screen and poll
 * until the expected count appears, because searching and syncing finish asynchronously. Media
 * tests write files into the app's data folder and hand their paths to the gallery, camera or
 * file-picker commands. Sync tests tap the sync icon, wait for the completion toast, then read the
 * server's expenses or data feed to check what arrived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Evrelor.Tests
{
    public class ExpensesTests
    {
        /// <summary>
        /// A tiny PNG picture, as the gallery or the file chooser holds it.
        /// </summary>
        static readonly byte[] Picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR4nGM4YaOBFTEMLQkAdntLARs7+acAAAAASUVORK5CYII=");

        /// <summary>
        /// Signs in, goes from the interventions page to the expenses list, and waits until row
        /// #1002 is on screen so later taps and row reads see a loaded list.
        /// </summary>
        static void OpenExpenses(AppHost app, ServerHost server)
        {
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("[InterventionsPage]");
            app.Do("up", "tap Expenses");
            app.WaitFor("#1002");
        }

        /// <summary>
        /// Opens the detail of expense 1001 from the list; it relies on OpenExpenses having waited
        /// for the list first.
        /// </summary>
        static void OpenExpense1001(AppHost app, ServerHost server)
        {
            OpenExpenses(app, server);
            app.Do("tap #1001");
            app.WaitFor("Expense detail N° 1001 [ExpenseDetailPage]");
        }

        static List<string> Rows(AppHost app)
        {
            // Every screen line containing "] row: " gives one entry, the trimmed text after it,
            // in screen order.
            return Regex.Matches(app.Screen, @"\] row: (.+)").Select(m => m.Groups[1].Value.Trim()).ToList();
        }

        static List<string> WaitForRows(AppHost app, int count)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // Polls every 100 ms for up to 10 s; on timeout it still returns the current rows, so
            // a wrong count shows up as a failed assertion instead of an exception.
            while (Rows(app).Count != count && watch.ElapsedMilliseconds < 10000)
            {
                // The search waits 250 ms for the next key before it runs.
                System.Threading.Thread.Sleep(100);
                app.Do("settle");
            }
            return Rows(app);
        }

        /// <summary>
        /// A file in the app's data folder (the phone's storage).
        /// </summary>
        static string File(AppHost app, string name, byte[] content)
        {
            // The folder is created first so the write cannot fail on a fresh data folder; the
            // full path is returned for the gallery, photo and pickfile commands.
            Directory.CreateDirectory(app.DataDir);
            var path = Path.Combine(app.DataDir, name);
            System.IO.File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>
        /// The server's expense rows ("v" objects) and their lines.
        /// </summary>
        static (List<JsonElement> Expenses, List<JsonElement> Lines) ServerExpenses(ServerHost server)
        {
            var data = server.Get("/demo/api/get-expenses?login=tech1&password=secret1&method=1&last_sync=0");
            // The root is an object whose properties each hold an array; all arrays are flattened
            // into one list, and each row's "i" field tells its kind.
            var rows = JsonDocument.Parse(data).RootElement.EnumerateObject().SelectMany(list => list.Value.EnumerateArray()).ToList();
            // Rows of kind "ex" give the expenses and "exp" give their lines; only each row's "v"
            // object is kept.
            return (rows.Where(r => r.GetProperty("i").GetString() == "ex").Select(r => r.GetProperty("v")).ToList(),
                rows.Where(r => r.GetProperty("i").GetString() == "exp").Select(r => r.GetProperty("v")).ToList());
        }

        [Fact]
        public void TheUsersExpensesAreListedAndSearchedByNumberTypedOrScanned()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenExpenses(app, server);
                // 1003 is tech2's.
                Assert.Equal(new[]
                {
                    "Thomas Martin | Catégorie : Péage | #1001 | " + DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy") + " | Status InProgress | 12.5€",
                    "Thomas Martin | Catégorie : Repas | #1002 | " + DateTime.Today.AddDays(-5).ToString("dd/MM/yyyy") + " | Status Paid | 28€",
                }, WaitForRows(app, 2));

                // A single match is awaited because the search only runs after its key delay.
                app.Do("type 3 1002");
                Assert.Contains("#1002", WaitForRows(app, 1).Single());
                // Back from a change to the search's expense, the search is read again.
                app.Do("tap #1002");
                app.WaitFor("Expense detail N° 1002 [ExpenseDetailPage]");
                app.Do("tap ic_edit_white.png");
                app.WaitFor("[NewExpensePage]");
                app.Do("tap Save");
                app.WaitFor("[ExpenseDetailPage]");
                app.Do("back");
                app.WaitFor("[ExpensesPage]");
                Assert.Contains("#1002", WaitForRows(app, 1).Single());

                // The scanned value lands in the search field, and it filters the list just as
                // typed text does.
                app.Do("tap ic_scan_barcode");
                app.WaitFor("[ZXingScannerPage]");
                app.Do("scan 1001");
                app.WaitFor("search \"Search hint search\": 1001");
                app.WaitFor("#1001");
                Assert.Contains("#1001", WaitForRows(app, 1).Single());
            }
        }

        [Fact]
        public void AStatusPickedInARowIsSentByTheSync()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenExpenses(app, server);
                // The picked status shows in the row at once, before any sync.
                app.Do("pick 6 Status Accepted Payer");
                Assert.Contains("#1001 | " + DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy") + " | Status Accepted Payer", app.Screen);

                app.Do("tap ic_sync_white.png");
                app.WaitFor("TOAST: Sync completed", 30000);
                // The expense is found by its number in "2"; the picked status must arrive as 2 in
                // "5".
                var expense = ServerExpenses(server).Expenses.Single(e => e.GetProperty("2").GetString() == "1001");
                Assert.Equal(2, expense.GetProperty("5").GetInt32());
                // After the sync the first row still shows the picked status, so the sync did not
                // overwrite it with older data.
                Assert.Contains("Status Accepted Payer", WaitForRows(app, 2).First());
            }
        }

        [Fact]
        public void TwoPhotosPickedInTheGalleryShowInTheStrip()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenExpense1001(app, server);
                // Both files hold the same picture bytes under two names, so only their names tell
                // them apart on screen.
                app.Do("gallery " + File(app, "receipt1.png", Picture) + " " + File(app, "receipt2.png", Picture));
                app.Do("tap Media files");
                app.WaitFor("[LibraryPopup] (popup)");
                app.Do("tap Media photos");
                // Waiting for the second picture means both have been added.
                app.WaitFor("Medias/receipt2)");
                // Only the text from the media strip onward is checked, so earlier screen lines
                // cannot satisfy the patterns.
                var media = app.Screen.Substring(app.Screen.IndexOf("Media\n"));
                // The server's ticket, then the two pictures, each with its settings button.
                Assert.Matches(@"tap: \(.*ticket-peage\.png\)(.|\n)*tap: \(.*Medias/receipt1\)(.|\n)*tap: \(.*Medias/receipt2\)", media);
                // Three buttons: one for the server's ticket and one for each picture.
                Assert.Equal(3, Regex.Matches(media, "button \"Media settings\"").Count);
            }
        }

        [Fact]
        public void ANewExpenseWithTwoLinesHasTheirTotalsAndTheSyncGivesItsNumber()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenExpenses(app, server);
                app.Do("tap ic_add_white");
                app.WaitFor("Add expense [NewExpensePage]");
                app.Do("pick Category Repas", "type Comment Déjeuner client");
                app.Do("tap Nouveau produit");
                app.WaitFor("[AddProductPage]");
                app.Do("type 3 Déjeuner", "type 7 30", "type 8 10", "tap 9");
                app.WaitFor("tap: Déjeuner (1)");
                app.Do("tap Nouveau produit");
                app.WaitFor("[AddProductPage]");
                app.Do("type 3 Parking", "tap +", "type 7 5", "type 8 20", "tap 9");
                app.WaitFor("tap: Parking (2)");
                // The two lines add up to 40€ before tax and 5€ of VAT, 45€ in all; the list row
                // and the server total both show the same 45.
                Assert.Contains("Total ht 40€\nVat 5€\nTotal ttc 45€", app.Screen);

                // Leaving asks first.
                app.Do("back");
                app.WaitFor("ALERT Message title warning / Confirm leave edit without save");
                // Answering No keeps the unsaved page open, so Save can still run.
                app.Do("answer No", "tap Save");
                app.WaitFor("[ExpensesPage]");
                // The new expense is listed first and has no number segment until the server gives
                // one.
                Assert.Equal("Thomas Martin | Catégorie : Repas | " + DateTime.Today.ToString("dd/MM/yyyy") + " | Status InProgress | 45€", WaitForRows(app, 3).First());

                app.Do("tap ic_sync_white.png");
                app.WaitFor("TOAST: Sync completed", 30000);
                // The server numbers it 1004, after the existing 1001 to 1003.
                Assert.Contains("| #1004 |", WaitForRows(app, 3).First());
                var (expenses, lines) = ServerExpenses(server);
                var expense = expenses.Single(e => e.GetProperty("2").GetString() == "1004");
                Assert.Equal(45m, expense.GetProperty("9").GetDecimal());
                // Lines belong to the expense when their "2" equals its "1"; both lines arrive in
                // the order they were added.
                Assert.Equal(new[] { "Déjeuner", "Parking" }, lines.Where(l => l.GetProperty("2").GetInt32() == expense.GetProperty("1").GetInt32()).Select(l => l.GetProperty("3").GetString()));
            }
        }

        [Fact]
        public void APhotoOfANewExpenseIsLinkedToItOnTheServerAfterOneSync()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenExpenses(app, server);
                // The expense is saved with a category only, enough to list it.
                app.Do("tap ic_add_white", "pick Category Repas", "tap Save");
                app.WaitFor("Catégorie : Repas | " + DateTime.Today.ToString("dd/MM/yyyy"));
                app.Do("tap Catégorie : Repas | " + DateTime.Today.ToString("dd/MM/yyyy"));
                app.WaitFor("[ExpenseDetailPage]");
                // The photo command supplies the file that the Camera action then takes.
                app.Do("photo " + File(app, "receipt.png", Picture), "tap Camera");
                app.WaitFor("button \"Media settings\"");

                app.Do("back", "tap ic_sync_white.png");
                app.WaitFor("TOAST: Sync completed", 30000);
                var expense = ServerExpenses(server).Expenses.Single(e => e.GetProperty("2").GetString() == "1004");
                // The local media link is matched to the server expense through its "k" key, which
                // the app set on that link.
                var photo = App.LocalDb.Table<Evrelor.Models.MediaLink>().ToList().Single(l => l.FkColumnAppliId.ToString() == expense.GetProperty("k").GetString());
                var data = server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0");
                var link = JsonDocument.Parse(data).RootElement.GetProperty("media_links").EnumerateArray().Select(l => l.GetProperty("v"))
                    .Single(l => l.GetProperty("k").GetString() == photo.Id.ToString());
                // One sync is enough: the server's link already points at the expense's "1" id.
                Assert.Equal(expense.GetProperty("1").GetInt32(), link.GetProperty("3").GetInt32());
            }
        }

        [Fact]
        public void ALegendChangedOnAnExpensesFileReachesTheServer()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenExpense1001(app, server);
                app.Do("tap Ticket");
                app.WaitFor("image: 4-ticket-peage.png");
                // The legend is typed into field 3 of the file's page and saved; the strip then
                // shows the new legend.
                app.Do("type 3 Ticket autoroute A4", "tap Save");
                app.WaitFor("tap: Ticket autoroute A4");

                app.Do("back", "tap ic_sync_white.png");
                app.WaitFor("TOAST: Sync completed", 30000);
                // The server's data feed must carry the new legend under "5".
                Assert.Contains("\"5\":\"Ticket autoroute A4\"", server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0"));
            }
        }

        [Fact]
        public void PullToRefreshReadsTheListAgainAndStops()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenExpenses(app, server);
                WaitForRows(app, 2);
                // A change the list was not told of, as a sync from another page makes.
                var expense = App.LocalDb.Table<Evrelor.Models.Expense>().ToList().Single(e => e.ExNumber == "1002");
                expense.StatusIndex = 2;
                App.LocalDb.Update(expense);

                app.Do("refresh");
                app.WaitFor("#1002 | " + DateTime.Today.AddDays(-5).ToString("dd/MM/yyyy") + " | Status Accepted Payer");
                Assert.Equal(2, WaitForRows(app, 2).Count);
                // The refreshing indicator must be gone once the list has been read again.
                Assert.DoesNotContain("(refreshing)", app.Screen);
            }
        }

        [Fact]
        public void AFileOver10MiBIsRefusedWithItsAlert()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenExpense1001(app, server);
                // 11 MiB, just over the 10 MiB limit named in the test.
                var big = new byte[11 * 1024 * 1024];
                app.Do("pickfile " + File(app, "scan.pdf", big), "tap Media files", "tap Library");
                app.WaitFor("ALERT Message title alert / Limit file size");
                app.Do("answer OK");
                // Only the server's ticket keeps its settings button: the refused file was not
                // added.
                Assert.DoesNotContain("scan.pdf", app.Screen);
                Assert.Single(Regex.Matches(app.Screen, "button \"Media settings\""));
            }
        }

        [Fact]
        public void AnAudioFileIsSkippedWithoutAWord()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenExpense1001(app, server);
                // The file holds picture bytes under an audio name, and the test expects it to be
                // dropped with no alert.
                app.Do("pickfile " + File(app, "note.mp3", Picture), "tap Media files", "tap Library");
                Assert.DoesNotContain("ALERT", app.Screen);
                // A document picked next is added: the recording never was.
                app.Do("pickfile " + File(app, "ticket.pdf", System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n")), "tap Media files", "tap Library");
                app.WaitFor("tap: ticket.pdf");
                Assert.DoesNotContain("note.mp3", app.Screen);
                // Two buttons: the server's ticket and the PDF.
                Assert.Equal(2, Regex.Matches(app.Screen, "button \"Media settings\"").Count);
            }
        }
    }
}
