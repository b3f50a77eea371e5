/*
 * Tests for the postponed tab of the intervention list, the status box in search results, search
 * itself, the map, and starting the app on an intervention id kept in preferences. Besides reading
 * the screen dump, several tests read App.LocalDb directly to check sync flags, and TabColor walks
 * the live Xamarin.Forms tree of the current page to read tab colours. Every test that needs a
 * workspace setting calls TurnOn before SignedIn, because the settings are only picked up at
 * sign-in. Sync is triggered by tapping the sync icon, after which the server's get-data output is
 * checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Evrelor.Models;
using Xamarin.Forms;
using Xunit;

namespace Evrelor.Tests
{
    public class InterventionSearchMapTests
    {
        static void SignedIn(AppHost app, ServerHost server)
        {
            // Waits for 501's title, so the day list is loaded before the test acts.
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("N° 501 - Entretien chaudière");
        }

        static int Count(AppHost app, string kind)
        {
            // Counts the controls of one kind in the dump by matching "] kind: "; for example,
            // Count(app, "pin") counts the map pins and Count(app, "row") counts the search
            // results.
            return Regex.Matches(app.Screen, "\\] " + kind + ": ").Count;
        }

        /// <summary>
        /// Turns the workspace's settings on for tech1 on the server; the sign-in fetches them.
        /// </summary>
        static void TurnOn(ServerHost server, params string[] names)
        {
            // Each name becomes {"Name":name,"Value":"1"}. For example, TurnOn(server, "A", "B")
            // posts {"settings":[{"Name":"A","Value":"1"},{"Name":"B","Value":"1"}]}. Names go
            // into the JSON as they are, so they must hold no quote characters.
            server.Post("/demo/api/set-settings?login=tech1&password=secret1&method=2",
                "{\"settings\":[" + string.Join(",", names.Select(n => "{\"Name\":\"" + n + "\",\"Value\":\"1\"}")) + "]}");
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            // A depth-first walk over logical children: each child comes first, then all of its
            // own descendants. The element itself is not included.
            return ((IElementController)element).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>
        /// The colour of the list's shown tab with that text.
        /// </summary>
        static Color TabColor(string text)
        {
            // The cast requires the app's main page to be a NavigationPage; the page on top of its
            // stack is the one searched.
            var page = ((NavigationPage)Application.Current.MainPage).CurrentPage;
            // A tab is the parent of a label with that text, and its BackgroundColor is the
            // result. Hidden copies of the label may exist, so Single keeps only the visible
            // parent and throws if none or more than one is visible.
            return Descendants(page).OfType<Label>().Where(l => l.Text == text).Select(l => (VisualElement)l.Parent).Single(t => t.IsVisible).BackgroundColor;
        }

        [Fact]
        public void ThePostponedTabListsTheEarlierDaysInterventionsNotDoneAndARowOpensIt()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // Today's list would carry the late ones too, but they have their own tab.
                TurnOn(server, "MOBILE_V3_POSTPONE_DISPLAY_INTERVENTION", "MOBILE_V3_POSTPONE_SEPARATED_DISPLAY_INTERVENTION");
                SignedIn(app, server);
                // Today's tab lists 502 but not the late 505, and the tab that is shown has colour
                // #3a66c5.
                Assert.Contains("N° 502 - Dépannage four", app.Screen);
                Assert.DoesNotContain("N° 505", app.Screen);
                Assert.Equal(Color.FromHex("#3a66c5"), TabColor("Interventions today"));

                app.Do("tap Interventions postpone");
                Assert.Contains("N° 505 - Remplacement filtre", app.Screen);
                Assert.Contains("Garage Leroy | 40 rue de Paris", app.Screen);
                Assert.DoesNotContain("N° 501", app.Screen);
                // After switching tabs, the postponed tab takes #3a66c5 and the today tab turns
                // white; the tuple compares both colours at once.
                Assert.Equal((Color.FromHex("#3a66c5"), Color.White), (TabColor("Interventions postpone"), TabColor("Interventions today")));
                app.Do("tap N° 505");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 505 - Remplacement filtre", app.Screen);

                // Done on the web: after the sync the tab has nothing left.
                app.Do("back");
                // The manager marks server id 5 done on the server; after the sync the postponed
                // tab shows its "Empty" placeholder.
                server.Post("/demo/api/set-data?login=manager&password=secret3&method=2", "{\"interventions\":[{\"ServerId\":5,\"IsDone\":1}]}");
                app.Do("tap ic_sync_white.png");
                app.WaitFor("\nEmpty\n");
                Assert.DoesNotContain("N° 505", app.Screen);
                // The placeholder belongs to one tab only: today's tab still has rows and no
                // "Empty".
                app.Do("tap Interventions today");
                Assert.Contains("N° 501 - Entretien chaudière", app.Screen);
                Assert.DoesNotContain("Empty", app.Screen);
            }
        }

        [Fact]
        public void ASearchRowsStatusBoxGoesThroughInProgressToDoneAndTheSyncSendsIt()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                TurnOn(server, "MOBILE_V3_SHOW_IN_PROCESS_STATUT");
                SignedIn(app, server);
                app.Do("tap ic_search_white.png", "type Search 502");
                app.WaitFor("N° 502");
                // Each tap moves the box one step, from unchecked to in progress to checked. The
                // change is stored locally and flagged IsToSync until a sync.
                app.Do("tap ic_checkbox_unchecked");
                Assert.Contains("tap: (ic_in_progress)", app.Screen);
                app.Do("tap ic_in_progress");
                Assert.Contains("tap: (ic_checkbox_checked)", app.Screen);
                Assert.True(App.LocalDb.Table<Intervention>().ToList().Single(i => i.Code == 502).IsToSync);

                // The list shows it done as well (its status glyph); its sync sends it.
                app.Do("tap Cancel");
                // The row in the list shows the same status glyph, followed by the customer name.
                Assert.Contains("\U000F0133 | Boulangerie Dupont", app.Screen);
                app.Do("tap ic_sync_white.png");
                // The sync clears IsToSync on the local row.
                Assert.False(App.LocalDb.Table<Intervention>().ToList().Single(i => i.Code == 502).IsToSync);
                // get-data returns an object of lists whose items carry a kind in "i" and values
                // keyed by column number in "v". The test picks the single "int" item whose column
                // "2" is 502 and checks that its column "11" is now 1.
                var row = System.Text.Json.JsonDocument.Parse(server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0")).RootElement
                    .EnumerateObject().SelectMany(list => list.Value.EnumerateArray())
                    .Single(item => item.GetProperty("i").GetString() == "int" && item.GetProperty("v").GetProperty("2").GetInt32() == 502).GetProperty("v");
                Assert.Equal(1, row.GetProperty("11").GetInt32());
            }
        }

        [Fact]
        public void SearchFindsByNumberOrCustomerAndATapOpensTheDetail()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server);
                app.Do("tap ic_search_white.png", "type Search 502");
                app.WaitFor("N° 502");
                // A number search gives exactly one row, as "priority | number | customer".
                Assert.Contains("row: Faible | N° 502 | Boulangerie Dupont", app.Screen);
                Assert.Equal(1, Count(app, "row"));

                // Accents and case are ignored; the user's interventions of every day match.
                app.Do("type Search hotel du parc");
                app.WaitFor("N° 512");
                Assert.Contains("row: Normal | N° 501 | Hôtel du Parc", app.Screen);
                Assert.Contains("row: Haut | N° 504 | Hôtel du Parc", app.Screen);
                Assert.Equal(3, Count(app, "row"));

                // A blank key gives no rows, also once the search delay has passed.
                app.Do("clear Search");
                Assert.Equal(0, Count(app, "row"));
                Thread.Sleep(800);
                app.Do("settle");
                Assert.Equal(0, Count(app, "row"));

                // The search page goes first: back from the detail is the list.
                app.Do("type Search 502");
                app.WaitFor("N° 502");
                app.Do("tap N° 502");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 502 - Dépannage four", app.Screen);
                // Back from the detail lands on the list, not on the search page.
                app.Do("back");
                Assert.Contains("[InterventionsPage]", app.Screen);

                // Opening search and cancelling it returns to the list.
                app.Do("tap ic_search_white.png", "tap Cancel");
                Assert.Contains("[InterventionsPage]", app.Screen);
            }
        }

        [Fact]
        public void TheMapPinsTheListsInterventionsOrFromTheMenuTheUsersOfToday()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server);
                // From the list, the map pins only that list's interventions: today's 501 and 502,
                // each with its address.
                app.Do("tap ic_map_white.png");
                Assert.Contains("== Intervention map [InterventionMapViewPage] ==", app.Screen);
                Assert.Contains("pin: N° 501 | 18 boulevard Haussmann, 75009 Paris", app.Screen);
                Assert.Contains("pin: N° 502 | 12 rue de la Paix, 75002 Paris", app.Screen);
                Assert.Equal(2, Count(app, "pin"));

                // Tapping a pin's label opens its detail; two "back" steps leave the detail and
                // the map.
                app.Do("tap N° 502");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 502 - Dépannage four", app.Screen);
                app.Do("back", "back");

                // The list of tomorrow gives the map of tomorrow.
                app.Do("tap 7");
                app.WaitFor("N° 503");
                app.Do("tap ic_map_white.png");
                // The map opened from tomorrow's list has one pin, 503.
                Assert.Contains("pin: N° 503 | 53 bis rue de Fontenay, 94300 Vincennes", app.Screen);
                Assert.Equal(1, Count(app, "pin"));

                // Menu id 1 has no row in the menu; what a row would do.
                MenuUtils.NavigateFromMenu(1);
                app.Do("settle");
                Assert.Contains("[InterventionMapViewPage]", app.Screen);
                Assert.Contains("pin: N° 501", app.Screen);
                Assert.Contains("pin: N° 502", app.Screen);
                Assert.Equal(2, Count(app, "pin"));
                app.Do("tap N° 501");
                app.WaitFor("N° 501 - Entretien chaudière");
            }
        }

        [Fact]
        public void TheInterventionTheWidgetStoredOpensAtTheNextStart()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server);
                // Takes 503's local Id, which is not its Code; this is the value the widget would
                // store.
                var id = App.LocalDb.Table<Intervention>().ToList().First(i => i.Code == 503).Id;

                // What the widget does: store the id and start the app.
                Xamarin.Essentials.Preferences.Set("interventionId", id.ToString());
                // Restarts the app against the same server. The stored id opens the detail, and
                // the preference is emptied so the next start does not open it again.
                app.Start(server.ApiRoot);
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 503 - Installation climatisation", app.Screen);
                Assert.Equal("", Xamarin.Essentials.Preferences.Get("interventionId", null));
                // Back goes from the detail to the map and then to the list, so the detail sits on
                // top of the map, which sits on top of the list.
                app.Do("back");
                Assert.Contains("[InterventionMapViewPage]", app.Screen);
                app.Do("back");
                Assert.Contains("[InterventionsPage]", app.Screen);

                // Nothing stored: the list; an id that is no Guid: the map only.
                app.Start(server.ApiRoot);
                Assert.Contains("[InterventionsPage]", app.Screen);
                // "503" is a Code, not a local Id. The start stops at the map, does not crash, and
                // still empties the preference.
                Xamarin.Essentials.Preferences.Set("interventionId", "503");
                app.Start(server.ApiRoot);
                Assert.Contains("[InterventionMapViewPage]", app.Screen);
                Assert.DoesNotContain("CRASH", app.Screen);
                Assert.Equal("", Xamarin.Essentials.Preferences.Get("interventionId", null));
            }
        }
    }
}
