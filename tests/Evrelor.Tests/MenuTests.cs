/*
 * Tests the side menu, opened with the "up" command, and the settings pages reached from it. They
 * cover which modules show for each role and setting, navigation to and from each module page, the
 * About page, a stored display setting, and a menu order that takes effect only once saved. They
 * also cover the support-team counts and copying, the switch to developer mode, and log-out. Rows
 * reads the menu titles from the screen text, and App.LocalDb and Settings are checked to confirm
 * what was stored. Every test starts through SignedIn, so the first sync is over before the menu
 * is used.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Evrelor.Models;
using Xunit;

namespace Evrelor.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Waiting for the interventions page means the first sync is over before the menu is
        /// opened.
        /// </summary>
        static void SignedIn(AppHost app, ServerHost server, string user, string password)
        {
            LoginTests.SignIn(app, server, user, password);
            app.WaitFor("[InterventionsPage]");
        }

        /// <summary>
        /// The titles of the rows on the screen, top first.
        /// </summary>
        static List<string> Rows(AppHost app)
        {
            // Takes the text after "] row: " up to the first '|' or line end, then trims it. For
            // example, "row: Unassigned Interventions | 12" gives "Unassigned Interventions".
            return Regex.Matches(app.Screen, @"\] row: ([^|\n]+)").Select(m => m.Groups[1].Value.Trim()).ToList();
        }

        [Fact]
        public void TheMenuIconOpensTheMenuAgainAfterEachSwitchAndAboutOpensTheWorkspacesSite()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server, "tech1", "secret1");
                app.Do("up");
                Assert.Contains("[MenuNewPage]", app.Screen);
                Assert.Contains("Thomas Martin", app.Screen);
                // An admin sees every active module; twelve interventions have nobody.
                Assert.Contains("row: Unassigned Interventions | 12", app.Screen);
                Assert.Contains("Quotes", Rows(app));

                app.Do("tap About");
                Assert.Contains("[AboutPage]", app.Screen);
                // The About page must show the version that Xamarin.Essentials reports for the
                // app.
                Assert.Contains(Xamarin.Essentials.AppInfo.VersionString, app.Screen);
                app.Do("tap Open the web version");
                // An "OPENED:" line records the link the app opened, here the server URL followed
                // by the workspace path.
                Assert.Contains("OPENED: " + server.Url + "/demo/", app.Screen);

                // The current module's row only closes the menu; another one switches.
                app.Do("up", "tap About");
                Assert.Contains("[AboutPage]", app.Screen);
                app.Do("up", "tap Interventions");
                Assert.Contains("[InterventionsPage]", app.Screen);
                app.Do("up");
                Assert.Contains("[MenuNewPage]", app.Screen);

                // No picture named on the menu page may be marked "(missing)".
                Assert.DoesNotContain("(missing)", app.Screen);

                // Every module's page opens the menu from its icon.
                foreach (var module in new[] { "Produits|[ProductsPage]", "Équipement|[EquipmentsPage]", "Tickets|[IssuesPage]", "Expenses|[ExpensesPage]", "Tracking|[TrackingPage]", "Calendar|[CalendarPage]", "Messages|[MessagesPage]" })
                {
                    var parts = module.Split('|');
                    app.Do("tap " + parts[0]);
                    Assert.Contains(parts[1], app.Screen);
                    // Every picture the page names is one the app holds.
                    Assert.DoesNotContain("(missing)", app.Screen);
                    app.Do("up");
                    Assert.Contains("[MenuNewPage]", app.Screen);
                }

                // A thread scrolls to its end as it opens, at once.
                app.Do("tap Messages");
                // Times only the tap that opens the thread; it must finish within 5000 ms, and the
                // message shows the actual time if it does not.
                var clock = System.Diagnostics.Stopwatch.StartNew();
                app.Do("tap Julie Bernard");
                Assert.Contains("[MessageDetailPage]", app.Screen);
                Assert.True(clock.ElapsedMilliseconds < 5000, clock.ElapsedMilliseconds + " ms");
            }
        }

        [Fact]
        public void ACustomRoleSeesOnlyTheModulesItsRestrictionsAllow()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // Checks the rows this account's restrictions allow or hide; Clients and Tracking
                // must be absent.
                SignedIn(app, server, "manager", "secret3");
                app.Do("up");
                var rows = Rows(app);
                Assert.Contains("Interventions", rows);
                Assert.Contains("Tickets", rows);
                Assert.Contains("Invoices", rows);
                Assert.DoesNotContain("Clients", rows);
                Assert.Contains("Produits", rows);
                Assert.DoesNotContain("Tracking", rows);
            }
        }

        [Fact]
        public void AChangedSettingIsStoredAndTheMenuFollowsIt()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // A plain user gets customers and addresses only through this setting.
                SignedIn(app, server, "tech2", "secret2");
                app.Do("up");
                Assert.DoesNotContain("Clients", Rows(app));
                Assert.DoesNotContain("Quotes", Rows(app));

                app.Do("tap Settings", "tap Unassigned interventions");
                // A setting that follows the web cannot be changed on the phone.
                Assert.Contains("[3] switch: on (disabled)", app.Screen);
                app.Do("back", "tap Display");
                Assert.Contains("switch: off", app.Screen);
                // "toggle 3" flips element 3 on the Display page; the menu is reopened to see the
                // effect.
                app.Do("toggle 3", "back", "up");

                Assert.Contains("Clients", Rows(app));
                Assert.Contains("Sites", Rows(app));
                // The setting is stored per user as the string "1". Single fails if the row is
                // absent or present more than once.
                Assert.Equal("1", App.LocalDb.Table<Setting>().Single(s => s.UserId == 12 && s.Name == "MOBILE_DISPLAY_CLIENT_ADDRESS").Value);
            }
        }

        [Fact]
        public void OnlyASavedMenuOrderChangesTheMenuAndItStaysAfterARestart()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server, "tech1", "secret1");
                app.Do("up", "tap Settings", "tap Menu ordering");
                Assert.Contains("[MenuOrderingPage]", app.Screen);
                // A drag followed by back, without Save, must leave Interventions first in the
                // menu.
                app.Do("drag About 1", "back", "up");
                Assert.Equal("Interventions", Rows(app)[0]);

                // The same drag followed by Save must move About to the top.
                app.Do("back", "tap Menu ordering", "drag About 1", "tap Save");
                Assert.Contains("ALERT Messages / The menu order is saved.", app.Screen);
                app.Do("answer OK", "back", "up");
                Assert.Equal(new[] { "About", "Interventions" }, Rows(app).Take(2));

                // Restarting on the same data directory must keep the saved order.
                app.Start(server.ApiRoot);
                app.Do("up");
                Assert.Equal(new[] { "About", "Interventions" }, Rows(app).Take(2));
            }
        }

        [Fact]
        public void SupportTeamCountsTheSyncedRowsCopiesOneAndTheModeSwitchClearsTheData()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server, "tech1", "secret1");
                app.Do("up", "tap Settings", "tap Support team");
                // Counts the local interventions carrying user id 11. The count must be above zero
                // so that the row comparison means something.
                var interventions = App.LocalDb.Table<Intervention>().Count(i => i.UserId == 11);
                Assert.True(interventions > 0);
                Assert.Contains("row: Number of interventions | " + interventions, app.Screen);
                Assert.Contains("row: Number of clients | " + App.LocalDb.Table<Client>().Count(c => c.UserId == 11), app.Screen);

                app.Do("tap Number of interventions");
                Assert.Contains("TOAST: Value copied!", app.Screen);
                // The clipboard must hold the copied count, read synchronously through .Result.
                Assert.Equal(interventions.ToString(), Xamarin.Essentials.Clipboard.GetTextAsync().Result);
                // A tap on the value itself copies it too.
                var clients = Regex.Match(app.Screen, @"row: Number of clients \| (\d+)\n  \[(\d+)\] tap:");
                app.Do("tap " + clients.Groups[2].Value);
                Assert.Equal(clients.Groups[1].Value, Xamarin.Essentials.Clipboard.GetTextAsync().Result);

                // Toggles the first checkbox on the page, which must set SaveDeviceLog.
                app.Do("toggle " + Regex.Match(app.Screen, @"\[(\d+)\] checkbox").Groups[1].Value);
                Assert.True(Settings.SaveDeviceLog);

                // Answering No keeps the page. Answering OK switches to developer mode, returns to
                // the workspace page and leaves no intervention stored.
                app.Do("tap Go Developer Mode", "answer No");
                Assert.Contains("[SupportTeamPage]", app.Screen);
                app.Do("tap Go Developer Mode", "answer OK");
                Assert.Contains("[WorkspaceURLPage]", app.Screen);
                Assert.True(Settings.IsDeveloperMode);
                Assert.Equal(0, App.LocalDb.Table<Intervention>().Count());
            }
        }

        [Fact]
        public void LogOutAsksFirstThenClearsEverythingAndTheNextUserSignsIn()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server, "tech1", "secret1");
                // A photo the app saved.
                Directory.CreateDirectory(Path.Combine(app.DataDir, "Medias"));
                File.WriteAllText(Path.Combine(app.DataDir, "Medias", "photo.jpg"), "jpeg");
                app.Do("up", "tap Log out");
                // Log-out must ask for confirmation first, and answering No must leave the session
                // as it was.
                Assert.Contains("ALERT Log out / Do you want to log out? [Yes] [No]", app.Screen);
                app.Do("answer No");
                Assert.Contains("[MenuNewPage]", app.Screen);
                Assert.True(Settings.LoggedIn);

                app.Do("tap Log out", "answer Yes");
                app.WaitFor("[WorkspaceURLPage]");
                Assert.False(Settings.LoggedIn);
                Assert.Equal(0, App.LocalDb.Table<Intervention>().Count());
                // After Yes, the saved media folder must be gone along with the stored
                // interventions.
                Assert.False(Directory.Exists(Path.Combine(app.DataDir, "Medias")));

                // The app is already running, so the next user signs in by hand here instead of
                // through SignIn.
                app.Do("type 1 demo", "tap Next");
                app.WaitFor("[LoginPage]");
                app.Do("type 1 tech2", "type 2 secret2", "tap Sign in");
                app.WaitFor("N° 506");
                app.Do("up");
                // The menu must show the new user's name and not the previous one's.
                Assert.Contains("Julie Bernard", app.Screen);
                Assert.DoesNotContain("Thomas Martin", app.Screen);
            }
        }
    }
}
