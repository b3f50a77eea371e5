/*
 * Checks the equipment screens: the list, the detail with its gammes, its files and its
 * interventions, the gamme page, the search page by customer, by text and by QR code, and how the
 * sync's new equipment is paged in. OpenEquipments signs in and opens the menu entry, and
 * OpenSearch continues from there to the search page. Rows returns each row's text after its "]
 * row: " marker. The four constants hold the expected text of the equipment rows, which the list
 * shows in that order.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Evrelor.Tests
{
    public class EquipmentTests
    {
        /// <summary>
        /// Only this row ends with a date: equipment without a purchase date shows no date field.
        /// </summary>
        const string Boiler = "Chaudière gaz Viessmann Vitodens | Hôtel du Parc | 18 boulevard Haussmann, 75009 Paris | 20/03/2019";
        const string AirConditioner = "Climatiseur Daikin salle du conseil | Mairie de Vincennes | 53 bis rue de Fontenay, 94300 Vincennes";
        const string Oven = "Four à sole Bongard | Boulangerie Dupont | 12 rue de la Paix, 75002 Paris";
        const string Door = "Porte sectionnelle atelier | Garage Leroy | 40 rue de Paris, 93100 Montreuil";

        static void OpenEquipments(AppHost app, ServerHost server)
        {
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("[InterventionsPage]");
            app.Do("up", "tap Équipement");
            app.WaitFor("[EquipmentsPage]");
        }

        static void OpenSearch(AppHost app, ServerHost server)
        {
            OpenEquipments(app, server);
            app.Do("tap ic_search_white.png");
            app.WaitFor("[SearchEquipmentPage]");
        }

        static string[] Rows(AppHost app)
        {
            return Regex.Matches(app.Screen, @"\] row: (.+)").Select(m => m.Groups[1].Value.Trim()).ToArray();
        }

        [Fact]
        public void TheMenuListsTheDemoEquipmentWithTheirCustomerSiteAndPurchaseDate()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenEquipments(app, server);
                Assert.Contains("Équipements [EquipmentsPage]", app.Screen);
                // The list shows exactly these four rows in this order.
                Assert.Equal(new[] { Boiler, AirConditioner, Oven, Door }, Rows(app));
            }
        }

        [Fact]
        public void AnEquipmentWithTwoGammesShowsItsSectionsAndOpensAGammeItsMapAndItsInterventions()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenEquipments(app, server);
                // Tapping a row opens the detail page. It shows the number, the customer, the site
                // address, both gammes, the extra field and the two interventions.
                app.Do("tap Chaudière gaz Viessmann Vitodens");
                app.WaitFor("Chaudière gaz Viessmann Vitodens [EquipmentDetailPage]");
                var screen = app.Screen;
                Assert.Contains("EQ-0001", screen);
                Assert.Contains(": Hôtel du Parc SAS", screen);
                Assert.Contains(": 18 boulevard Haussmann, 75009 Paris", screen);
                Assert.Contains("tap: N°1 : Entretien annuel chaudière", screen);
                Assert.Contains("tap: N°2 : Contrôle trimestriel climatisation", screen);
                Assert.Contains("tap: Numéro de série | : | VT-2019-4412", screen);
                Assert.Contains("tap: N° 501 - Entretien chaudière", screen);
                Assert.Contains("tap: N° 504 - Contrôle annuel", screen);

                // Tapping a gamme opens its own page with its code and frequency.
                app.Do("tap N°2 : Contrôle trimestriel climatisation");
                app.WaitFor("[GammePage]");
                screen = app.Screen;
                Assert.Contains("N°2 : Contrôle trimestriel climatisation [GammePage]", screen);
                Assert.Contains("G-CL-TR", screen);
                Assert.Contains("Trimestriel", screen);

                // After going back, "Open map" opens a geo: URI with the site's coordinates.
                app.Do("back", "tap Open map");
                Assert.Contains("OPENED: geo:48.8731,2.337", app.Screen);
                // An intervention listed on the equipment opens its intervention detail page.
                app.Do("tap N° 504 - Contrôle annuel");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 504 - Contrôle annuel", app.Screen);
            }
        }

        [Fact]
        public void AnEquipmentWithoutGammesOrInterventionsHidesThoseSectionsAndShowsItsFiles()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenEquipments(app, server);
                app.Do("tap Four à sole Bongard");
                app.WaitFor("[EquipmentDetailPage]");
                // With no gammes, no extra fields and no files, those section headings are left
                // out entirely.
                Assert.DoesNotContain("Gammes:", app.Screen);
                Assert.DoesNotContain("Further infomations", app.Screen);
                Assert.DoesNotContain("Media", app.Screen);

                // The air conditioner has a photo, which opens in the media page.
                app.Do("back", "tap Climatiseur Daikin salle du conseil");
                app.WaitFor("[EquipmentDetailPage]");
                // This equipment has no interventions, so that heading is missing.
                Assert.DoesNotContain("Interventions", app.Screen);
                // Tapping the file opens the media detail page titled with the file name.
                app.Do("tap Unité extérieure");
                app.WaitFor("climatiseur.png [MediaDetailPage]");
            }
        }

        [Fact]
        public void TheEquipmentRowOfAnInterventionOpensItsDetail()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                // The wait is on the intervention's row text, so the list has loaded before the
                // tap.
                app.WaitFor("N° 501 - Entretien chaudière");
                app.Do("tap N° 501");
                app.WaitFor("[InterventionDetailPage]");
                // The equipment's name is the link inside its row.
                var link = Regex.Matches(app.Screen, @"\[(\d+)\] tap: Chaudière gaz Viessmann Vitodens").Last().Groups[1].Value;
                app.Do("tap " + link);
                app.WaitFor("Chaudière gaz Viessmann Vitodens [EquipmentDetailPage]");
                // The detail reached from the intervention is the same equipment detail, with its
                // gamme and its contact.
                Assert.Contains("tap: N°2 : Contrôle trimestriel climatisation", app.Screen);
                Assert.Contains(": Sophie Moreau", app.Screen);
            }
        }

        [Fact]
        public void SearchingByACustomerOrByTextFindsItsEquipmentAndARowOpensInsteadOfTheSearch()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenSearch(app, server);
                // A customer brings their first site with them.
                app.Do("tap Client", "type Search garage", "tap Garage Leroy");
                app.WaitFor("Porte sectionnelle atelier");
                Assert.Contains("entry \"Adresse\": 40 rue de Paris, 93100 Montreuil", app.Screen);
                Assert.Equal(new[] { Door }, Rows(app));

                // Cancel leaves the search, and the search icon opens it again empty for the text
                // searches.
                app.Do("tap Cancel", "tap ic_search_white.png");
                // Case and accents are ignored; the customer and site are searched too.
                app.Do("type Search VINCENNES");
                app.WaitFor("Climatiseur Daikin");
                Assert.Equal(new[] { AirConditioner }, Rows(app));
                // "four a sole" has no accent, yet it still finds the oven.
                app.Do("type Search four a sole");
                app.WaitFor("Four à sole Bongard");
                Assert.Equal(new[] { Oven }, Rows(app));

                // After a result is opened, back returns to the equipment list, not to the search
                // page.
                app.Do("tap Four à sole Bongard");
                app.WaitFor("Four à sole Bongard [EquipmentDetailPage]");
                app.Do("back");
                Assert.Contains("[EquipmentsPage]", app.Screen);
            }
        }

        [Fact]
        public void WithNothingTypedAndNoCustomerTheSearchListsNothing()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenSearch(app, server);
                // The search page opens with no rows at all.
                Assert.Empty(Rows(app));
                app.Do("type Search four");
                app.WaitFor("Four à sole Bongard");
                // Clearing the text removes the row. A WaitFor of 1500 ms that returns false shows
                // the row does not come back.
                app.Do("clear Search");
                Assert.False(Xamarin.Forms.Platform.Android.Screen.WaitFor("Four à sole Bongard", 1500));
                Assert.Empty(Rows(app));
            }
        }

        [Fact]
        public void AScannedEquipmentQrCodeSearchesItsNumber()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenSearch(app, server);
                // The scan icon opens the scanner page, and "scan" feeds it the given text as if
                // read from a code.
                app.Do("tap ic_scan_barcode");
                Assert.Contains("[ZXingScannerPage]", app.Screen);
                app.Do("scan https://demo.example/equipement?type=equipement&id=3");
                app.WaitFor("Four à sole Bongard");
                // Only the id value of the scanned link, 3, goes into the search field.
                Assert.Contains("search \"Search\": 3", app.Screen);
                // Equipment number 3 first, then those whose site holds a 3.
                Assert.Equal(Oven, Rows(app).First());
                app.Do("tap Four à sole Bongard");
                // Opening the first result shows EQ-0003, the equipment whose number was scanned.
                app.WaitFor("EQ-0003");
            }
        }

        [Fact]
        public void TheSyncButtonBringsTheServersNewEquipmentTenRowsAPage()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenEquipments(app, server);
                // Eight pumps added on the web make twelve: a full page, then two more.
                var rows = string.Join(",", Enumerable.Range(1, 8).Select(i => "{\"Title\":\"Pompe " + i + "\",\"FkClientServerId\":4,\"FkAddressServerId\":5,\"IsActif\":1}"));
                // The pumps go to the set-equipements endpoint after the list is open, so only the
                // sync button can bring them in.
                server.Post("/demo/api/set-equipements?login=manager&password=secret3&method=2", "{\"equipements\":[" + rows + "]}");
                app.Do("tap ic_sync_white.png");
                // The wait is on the last pump, so all pages have arrived before the rows are
                // read.
                app.WaitFor("Pompe 8");
                var shown = Rows(app);
                // Twelve rows is four old plus eight new, which fills one ten-row page and part of
                // a second.
                Assert.Equal(12, shown.Length);
                // The pumps are listed between the oven and the door, each with its customer and
                // site, and the door is still last.
                Assert.Equal(new[] { Boiler, AirConditioner, Oven }, shown.Take(3));
                Assert.Equal(Enumerable.Range(1, 8).Select(i => "Pompe " + i + " | Garage Leroy | 40 rue de Paris, 93100 Montreuil"), shown.Skip(3).Take(8));
                Assert.Equal(Door, shown.Last());
            }
        }
    }
}
