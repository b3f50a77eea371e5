/*
 * End-to-end tests of the intervention detail page and the pages it leads to. Each test starts a
 * fresh ServerHost and AppHost, and the using blocks dispose both when it ends. Tests drive the
 * app through text commands passed to app.Do and read app.Screen, a text dump of the current page
 * in which controls show as "[number] kind: text". ButtonAfter pulls a control's number out of
 * that dump, so a button with no text of its own can be tapped by number. Some tests first change
 * data on the server through its API, then check what the app fetches or sends at the next sync.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Evrelor.Tests
{
    public class InterventionDetailTests
    {
        /// <summary>
        /// Signs tech1 in and waits for 501's title, so the list is loaded before the tap; row is
        /// any text the "tap" command can match, such as "N° 501".
        /// </summary>
        static void OpenIntervention(AppHost app, ServerHost server, string row)
        {
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("N° 501 - Entretien chaudière");
            app.Do("tap " + row);
            app.WaitFor("[InterventionDetailPage]");
        }

        /// <summary>
        /// The number of the button right after a label, e.g. the transparent button over "Vote".
        /// </summary>
        static string ButtonAfter(AppHost app, string label)
        {
            // Matches the label alone on its line, followed directly by a line "[digits] button",
            // and returns the digits. If no such pair exists, Groups[1].Value is the empty string
            // and the caller's "tap " gets no number.
            return Regex.Match(app.Screen, "\n" + label + "\n\\[(\\d+)\\] button").Groups[1].Value;
        }

        [Fact]
        public void TheDetailShowsEachSectionThatHasDataAndHidesTheOthers()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenIntervention(app, server, "N° 501");
                var screen = app.Screen;
                // Each section with data shows: the group line with its "See details" button, a
                // custom field as "name | : | value", the equipment, the product line with its
                // quantity and two prices, the counter and the Vote entry.
                Assert.Contains("- Contrat maintenance Hôtel du Parc", screen);
                Assert.Contains("button \"See details\"", screen);
                Assert.Contains("Type de gaz | : | Gaz naturel", screen);
                Assert.Contains("Chaudière gaz Viessmann Vitodens", screen);
                Assert.Contains("1 | Filtre de rechange", screen);
                Assert.Contains("4.9€", screen);
                Assert.Contains("29.4€", screen);
                Assert.Contains("Compteur gaz", screen);
                Assert.Contains("Vote", screen);
                // Its group's team, its vehicles and its linked issue, which a tap opens.
                Assert.Matches("tap: Thomas Martin \\| \\(Leader\\)\n\\[\\d+\\] tap: Julie Bernard\n", screen);
                Assert.Matches("tap: - Trafic GH-789-JK\n\\[\\d+\\] tap: - Clio AB-123-CD\n", screen);
                // No Cerfa section shows on 501.
                Assert.DoesNotContain("Cerfa", screen);
                // The issue's own address is checked after the tap, which shows that the issue
                // page loads the issue's data and not the intervention's.
                app.Do("tap N° 4 - Radiateur froid chambre 12");
                app.WaitFor("[IssueDetailPage]");
                Assert.Contains("2 quai de Saône, 69001 Lyon", app.Screen);

                // 503 (tomorrow) has no group, no custom field, equipment, product, vehicle, issue
                // or file.
                app.Do("back", "back", "tap 7", "tap N° 503");
                app.WaitFor("N° 503 - Installation climatisation");
                screen = app.Screen;
                Assert.DoesNotContain("Vehicles", screen);
                Assert.DoesNotContain("Issue list", screen);
                Assert.DoesNotContain("See details", screen);
                Assert.DoesNotContain("Category", screen);
                Assert.DoesNotContain("Produits", screen);
                Assert.DoesNotContain("Équipements", screen);
                // History shows even with no other data, unlike the sections checked as absent
                // above.
                Assert.Contains("History", screen);
            }
        }

        [Fact]
        public void ARatingNeedsAStarAndIsShownThenSentAtTheNextSync()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenIntervention(app, server, "N° 501");
                // The vote control is the unlabeled button that directly follows the "Vote" label.
                app.Do("tap " + ButtonAfter(app, "Vote"));
                Assert.Contains("[RatingInterventionPopup] (popup)", app.Screen);
                // The popup opens with no star set, so the save button starts disabled.
                Assert.Contains("button \"Enregistrer\" (disabled)", app.Screen);

                // "set 1 3" sets control number 1 to 3, which the detail then shows as "3/5"; the
                // comment goes into the Comment field.
                app.Do("set 1 3", "type Comment Travail soigné", "tap Enregistrer");
                var screen = app.Screen;
                // After saving, the popup is closed, the rating and comment show, and Vote is
                // gone, so a rated intervention offers no second vote.
                Assert.DoesNotContain("(popup)", screen);
                Assert.Contains("3/5", screen);
                Assert.Contains("Travail soigné", screen);
                Assert.DoesNotContain("Vote", screen);

                // The rating reaches the server only through the sync; get-ratings is asked for
                // everything since last_sync 0.
                app.Do("back", "tap ic_sync_white.png");
                var ratings = server.Get("/demo/api/get-ratings?login=tech1&password=secret1&method=1&last_sync=0");
                Assert.Contains("Travail soigné", ratings);
            }
        }

        [Fact]
        public void ARatingFromTheServerShowsOnItsIntervention()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // 504 was rated on the web: it is yesterday's and done.
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("N° 501 - Entretien chaudière");
                // "tap 5" switches to the day list that holds 504.
                app.Do("tap 5", "tap N° 504");
                app.WaitFor("[InterventionDetailPage]");
                // The server's rating shows with its score and comment, and no Vote is offered
                // because it is already rated.
                Assert.Contains("5/5", app.Screen);
                Assert.Contains("Très bon travail, rapide.", app.Screen);
                Assert.DoesNotContain("Vote", app.Screen);
            }
        }

        [Fact]
        public void TheHistoryListsTheDoneInterventionsAtTheSameAddressFromTheServer()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenIntervention(app, server, "N° 501");
                app.Do("tap " + ButtonAfter(app, "History"));
                app.WaitFor("[InterventionHistoryPage]");
                // The history loads from the server, so the test waits for a known comment before
                // checking. "\n502\n" needs 502 alone on a line, so a longer number that contains
                // 502 does not fail the check.
                app.WaitFor("Chaudière conforme, filtre remplacé.");
                Assert.Contains("512", app.Screen);
                Assert.DoesNotContain("\n502\n", app.Screen);

                // A visit done meanwhile at the same address shows at the sync button.
                server.Post("/demo/api/set-data?login=tech2&password=secret2&method=2",
                    "{\"interventions\":[{\"Nom\":\"Ramonage\",\"FkAddressServerId\":3,\"IsDone\":1,\"DoneComment\":\"Conduit ramoné.\",\"IsActif\":1}]}");
                app.Do("tap ic_sync_white.png");
                app.WaitFor("Conduit ramoné.");
            }
        }

        [Fact]
        public void TheGroupPageListsItsInterventionsPageByPageAndOpensMailAndPhone()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // Eight more interventions in group 1 make twelve: one full page and two more.
                var rows = string.Join(",", Enumerable.Range(1, 8).Select(i => "{\"Nom\":\"Visite " + i + "\",\"FkCategoryServerId\":1,\"IsActif\":1}"));
                server.Post("/demo/api/set-data?login=manager&password=secret3&method=2", "{\"interventions\":[" + rows + "]}");

                OpenIntervention(app, server, "N° 501");
                app.Do("tap See details");
                app.WaitFor("[InterventionGroupPage]");
                // The first page arrives asynchronously; once "Load more" shows, it holds exactly
                // 10 "View" rows.
                app.WaitFor("Load more");
                Assert.Equal(10, Regex.Matches(app.Screen, "tap: View").Count);
                // The second page holds the remaining 2, 512 among them, which brings the count to
                // 12.
                app.Do("tap Load more");
                app.WaitFor("512");
                Assert.Equal(12, Regex.Matches(app.Screen, "tap: View").Count);
                // Paging stops at the first empty page.
                app.Do("tap Load more");
                Assert.Equal(12, Regex.Matches(app.Screen, "tap: View").Count);
                Assert.DoesNotContain("Load more", app.Screen);

                // The app shows each URI it opens as "OPENED:". The tel: URI drops the spaces, so
                // "01 45 00 00 02" becomes "0145000002".
                app.Do("tap Email: technique@hotelduparc.example");
                Assert.Contains("OPENED: mailto:technique@hotelduparc.example", app.Screen);
                app.Do("tap Phone: 01 45 00 00 02");
                Assert.Contains("OPENED: tel:0145000002", app.Screen);
            }
        }

        [Fact]
        public void TheFileTilesOfTheGroupTheDetailAndTheEquipmentShowTheirPicturesAtTheFirstOpen()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // The files are on the server only: each page fetches its own as it opens.
                OpenIntervention(app, server, "N° 501");
                app.Do("tap See details");
                app.WaitFor("[InterventionGroupPage]");
                // The regex fixes only the file name at the end of the tile's path, so the
                // directory in front of it may vary.
                app.Do("tap Media");
                Assert.Matches(@"tap: \(.*/6-plan-chaufferie\.png\)", app.Screen);

                // Two "back" steps return from the group page to the list; "tap 5" then opens the
                // day that holds 504.
                app.Do("back", "back", "tap 5", "tap N° 504");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Matches(@"tap: \(.*/1-plaque-chaudiere\.png\)", app.Screen);

                // "up" opens the menu, and the Équipement entry there leads to the equipment list.
                app.Do("back", "up", "tap Équipement");
                app.WaitFor("[EquipmentsPage]");
                app.Do("tap Climatiseur Daikin salle du conseil");
                app.WaitFor("[EquipmentDetailPage]");
                Assert.Matches(@"tap: \(.*/3-climatiseur\.png\)", app.Screen);
            }
        }
    }
}
