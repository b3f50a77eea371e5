/*
 * Exercises the intervention form end to end: signing in as a demo technician, filling the form
 * through AppHost's text commands, saving, syncing, then reading back the local database or the
 * server's lists. Many controls are addressed by their bracketed index rather than a label, so the
 * helpers parse the text dump in app.Screen with regular expressions to find them. The tests rely
 * on the demo data: a new intervention is expected to sync as server id 26 with code 526, and
 * interventions 501, 502, 504 and 512 are opened by their numbers. Row picks one server row from a
 * named list by the app id stored under "k".
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Evrelor.Models;
using Xunit;

namespace Evrelor.Tests
{
    public class NewInterventionTests
    {
        /// <summary>
        /// The list's "+": the form for a new intervention.
        /// </summary>
        static void OpenForm(AppHost app, ServerHost server)
        {
            // Waiting for intervention 501 ensures the list has loaded before "+" is tapped.
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("N° 501 - Entretien chaudière");
            app.Do("tap ic_add_white");
            app.WaitFor("Nouvelle intervention [NewInterventionPage]");
        }

        /// <summary>
        /// Taps the last tappable row of that text (a section's header or a tab; the section bar
        /// above has rows of the same names).
        /// </summary>
        static void TapLast(AppHost app, string text)
        {
            // Only whole lines of the form "[n] tap: text" match, and the index of the last one is
            // tapped. Last throws InvalidOperationException when no such row is on screen.
            app.Do("tap " + Regex.Matches(app.Screen, "\\[(\\d+)\\] tap: " + Regex.Escape(text) + "\n").Last().Groups[1].Value);
        }

        /// <summary>
        /// Taps the box around a look-up's editor (the customer's or the site's).
        /// </summary>
        static void TapBoxOf(AppHost app, string placeholder)
        {
            // The index taken is that of the tap row directly above the editor with this
            // placeholder; with no match the group is empty and "tap " is sent with no index.
            app.Do("tap " + Regex.Match(app.Screen, "\\[(\\d+)\\] tap: [^\n]*\n\\s*\\[\\d+\\] editor \"" + placeholder + "\"").Groups[1].Value);
        }

        static void PickCustomerAndSite(AppHost app)
        {
            // Each look-up is its own page; waiting for the filled editor after each choice keeps
            // the next tap from landing on the look-up page.
            TapBoxOf(app, "Client");
            app.WaitFor("[ClientLookUpPage]");
            app.Do("type Search garage", "tap Garage Leroy");
            app.WaitFor("editor \"Client\": Garage Leroy");
            TapBoxOf(app, "Adresse");
            app.WaitFor("[AddressLookUpPage]");
            app.Do("tap 40 rue de Paris");
            app.WaitFor("editor \"Adresse\": 40 rue de Paris, 93100 Montreuil");
        }

        /// <summary>
        /// A product of the look-up and its quantity, through the line form.
        /// </summary>
        static void AddProduct(AppHost app, string product, int quantity)
        {
            // The line form opens the product look-up, then the quantity is typed and the line
            // added; the second tap on the same label, made on AddProductPage, is what returns to
            // the intervention form.
            app.Do("tap Nouveau produit", "tap Search existing product");
            app.WaitFor("[ProductLookUpPage]");
            app.Do("tap " + product, "type Quantity " + quantity, "tap Add");
            app.WaitFor("[AddProductPage]");
            app.Do("tap Nouveau produit");
            app.WaitFor("[NewInterventionPage]");
        }

        static JsonElement Row(string json, string list, Guid id)
        {
            // Unlike the equipment tests' helper, this one searches only the named list, and
            // Single fails on zero or several matches.
            return JsonDocument.Parse(json).RootElement.GetProperty(list).EnumerateArray()
                .Select(item => item.GetProperty("v"))
                .Single(v => v.TryGetProperty("k", out var k) && k.GetString() == id.ToString());
        }

        [Fact]
        public void ANewInterventionWithEquipmentAndTwoProductsIsListedOnItsDayAndTheSyncGivesItACode()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenForm(app, server);
                // The day is taken relative to today, so the planned date stays ahead of the run
                // date whenever the test runs.
                var day = DateTime.Today.AddDays(6);
                app.Do("type Title Révision pompe à chaleur");
                PickCustomerAndSite(app);
                app.Do("pick date " + day.ToString("yyyy-MM-dd"));
                TapLast(app, "Équipements");
                app.Do("tap Add equipment");
                app.WaitFor("[EquipmentLookUpPage]");
                // The customer's equipment only.
                Assert.DoesNotContain("Chaudière gaz", app.Screen);
                app.Do("tap Porte sectionnelle atelier");
                // The picked equipment comes back as a tappable row on the form.
                app.WaitFor("tap: Porte sectionnelle atelier");
                TapLast(app, "Produits");
                AddProduct(app, "Filtre à air F7", 2);
                AddProduct(app, "Thermostat connecté", 1);
                Assert.Contains("tap: Filtre à air F7 (2)", app.Screen);
                Assert.Contains("tap: Thermostat connecté (1)", app.Screen);
                app.Do("tap Save");
                app.WaitFor("[InterventionsPage]");

                var stored = App.LocalDb.Table<Intervention>().Single(i => i.Nom == "Révision pompe à chaleur");
                Assert.True(stored.IsToSync);
                // Customer 4, site 5 and user 11 are the server ids of the picked customer, the
                // picked site and the signed-in technician.
                Assert.Equal((4, 5, 11), (stored.FkClientServerId, stored.FkAddressServerId, stored.FkUserServerlId));
                Assert.Equal(day, stored.PlanningDateStart);
                // 2 × 24.50 + 149 = 198, with 20 % VAT.
                Assert.Equal((237.6m, 39.6m), (stored.TotalTTC, stored.TotalAmountOfTax));
                // The equipment link stores server id 4, and both product lines are flagged for
                // sync on their own.
                Assert.Equal(4, App.LocalDb.Table<LinkInterventionEquipment>().Single(l => l.FkInterventionAppliId == stored.Id).FkEquipmentServerId);
                Assert.Equal(2, App.LocalDb.Table<LinkInterventionProduct>().Count(l => l.FkInterventionAppliId == stored.Id && l.IsToSync));

                // Picking the day on the list shows that day's interventions; an unsynced one has
                // number 0, with an icon glyph, customer and site.
                app.Do("pick date " + day.ToString("yyyy-MM-dd"));
                app.WaitFor("N° 0 - Révision pompe à chaleur | 󰄰 | Garage Leroy | 40 rue de Paris, 93100 Montreuil");

                app.Do("tap ic_sync_white.png");
                // The list shows the new number once the sync has given the intervention its code.
                app.WaitFor("N° 526 - Révision pompe à chaleur");
                stored = App.LocalDb.Table<Intervention>().Single(i => i.Id == stored.Id);
                // Server id 26 and code 526 come back from the sync, and each product line is then
                // pointed at server id 26.
                Assert.Equal((26, 526, false), (stored.ServerId, stored.Code, stored.IsToSync));
                Assert.All(App.LocalDb.Table<LinkInterventionProduct>().Where(l => l.FkInterventionAppliId == stored.Id).ToList(),
                    l => Assert.Equal((26, false), (l.FkInterventionServerId, l.IsToSync)));

                // The server holds it with its number, customer and site, and its equipment and
                // product links.
                var data = server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0");
                // Columns "1" to "5" hold server id, code, title, customer and site.
                var row = Row(data, "interventions", stored.Id);
                Assert.Equal((26, 526, "Révision pompe à chaleur"), (row.GetProperty("1").GetInt32(), row.GetProperty("2").GetInt32(), row.GetProperty("3").GetString()));
                Assert.Equal((4, 5), (row.GetProperty("4").GetInt32(), row.GetProperty("5").GetInt32()));
                // Product links of intervention 26 are found by column "2"; "3" holds the product
                // id and "4" the quantity, sorted so the order of sending does not matter.
                var products = JsonDocument.Parse(data).RootElement.GetProperty("link_intervention_products").EnumerateArray()
                    .Select(item => item.GetProperty("v")).Where(v => v.GetProperty("2").GetInt32() == 26)
                    .Select(v => (v.GetProperty("3").GetInt32(), v.GetProperty("4").GetDecimal())).OrderBy(p => p).ToList();
                Assert.Equal(new[] { (1, 2m), (2, 1m) }, products);
                // The equipment link also carries intervention 26 in column "2" and equipment 4 in
                // column "3".
                Assert.Contains(JsonDocument.Parse(data).RootElement.GetProperty("link_intervention_equipments").EnumerateArray(),
                    item => item.GetProperty("v").GetProperty("2").GetInt32() == 26 && item.GetProperty("v").GetProperty("3").GetInt32() == 4);
            }
        }

        [Fact]
        public void ACustomFieldValueTheNaturesOfASheetAndAnEditedProductLineReachTheServer()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("N° 501 - Entretien chaudière");
                // 501's product line keeps its note when its quantity is edited.
                app.Do("tap N° 501");
                app.WaitFor("[InterventionDetailPage]");
                app.Do("tap icon_modif.png");
                app.WaitFor("[NewInterventionPage]");
                TapLast(app, "Produits");
                // TapLast picks the product line row rather than a header; the line form shows the
                // note disabled.
                TapLast(app, "Filtre à air F7 (1)");
                app.WaitFor("entry \"\": Filtre de rechange (disabled)");
                // Element 6 is the line form's quantity; typing 2 there and tapping Edit updates
                // the line on the form.
                app.Do("type 6 2", "tap Edit");
                app.WaitFor("tap: Filtre à air F7 (2)");
                app.Do("tap Save");
                // After saving, the detail lists the line with its new quantity and its note.
                app.WaitFor("tap: 2 | Filtre de rechange");
                app.Do("back");

                // A new intervention with a custom field's value, and two natures ticked on its
                // first Cerfa 15497 sheet, which stay ticked when a second sheet is added.
                app.WaitFor("[InterventionsPage]");
                app.Do("tap ic_add_white");
                app.WaitFor("[NewInterventionPage]");
                // The custom field "Type de gaz" is a picker; the server later holds both "2" and
                // "Propane" for it.
                app.Do("type Title Contrôle propane", "pick Type de gaz Propane");
                TapLast(app, "Cerfa");
                app.Do("tap Ajouter un Cerfa 15497");
                app.WaitFor("tap: Cerfa 15497 n°1");
                // Box finds the index of an unchecked-box row followed directly by the nature's
                // text; once ticked, the icon changes and Box no longer finds that nature.
                string Box(string nature) => Regex.Match(app.Screen, "\\[(\\d+)\\] tap: \\(ic_unchecked_box_black\\)\n" + Regex.Escape(nature) + "\n").Groups[1].Value;
                app.Do("tap " + Box("Mise en service de l'équipement"), "tap " + Box("Contrôle d'étanchéité périodique"));
                app.Do("tap Ajouter un Cerfa 15497");
                app.WaitFor("tap: Cerfa 15497 n°2");
                // Splitting at the second sheet's header separates the first sheet's part of the
                // screen from the second's.
                var sheets = Regex.Split(app.Screen, "tap: Cerfa 15497 n°2");
                Assert.Contains("(ic_checked_box_black)\nMise en service de l'équipement\n", sheets[0]);
                Assert.Contains("(ic_checked_box_black)\nContrôle d'étanchéité périodique\n", sheets[0]);
                Assert.DoesNotContain("ic_checked_box_black", sheets[1]);
                // The customer is picked last, just before saving, since saving needs one.
                PickCustomerAndSite(app);
                app.Do("tap Save");
                app.WaitFor("[InterventionsPage]");

                app.Do("tap ic_sync_white.png");
                app.WaitFor("N° 526 - Contrôle propane", 30000);
                var values = server.Get("/demo/api/get-custom-field-values?login=tech1&password=secret1&method=1&last_sync=0&page=1&field=intervention");
                // The tuples compare with ==: field 2, intervention 26, then the picker's value
                // "2" and its label "Propane" in columns "5" and "6".
                Assert.Contains(JsonDocument.Parse(values).RootElement.GetProperty("unite_links").EnumerateArray().Select(item => item.GetProperty("v")),
                    v => (v.GetProperty("2").GetInt32(), v.GetProperty("4").GetInt32(), v.GetProperty("5").GetString(), v.GetProperty("6").GetString()) == (2, 26, "2", "Propane"));
                var data = JsonDocument.Parse(server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0")).RootElement;
                // Sheets of intervention 26 are found by column "34"; a sheet with nothing in "8"
                // counts as "", so the second, untouched sheet sorts first and the first sheet's
                // two natures come back as one comma-separated value.
                var natures = data.GetProperty("cerfa15497_sheets").EnumerateArray().Select(item => item.GetProperty("v"))
                    .Where(v => v.GetProperty("34").GetInt32() == 26).Select(v => v.TryGetProperty("8", out var nature) ? nature.GetString() : "").OrderBy(n => n);
                Assert.Equal(new[] { "", "2,5" }, natures);
                // The line with server id 1 is the one edited earlier: quantity 2 and its note
                // kept.
                var line = data.GetProperty("link_intervention_products").EnumerateArray().Select(item => item.GetProperty("v")).Single(v => v.GetProperty("1").GetInt32() == 1);
                Assert.Equal((2m, "Filtre de rechange"), (line.GetProperty("4").GetDecimal(), line.GetProperty("5").GetString()));
            }
        }

        [Fact]
        public void APhotoACategoryAndASecondTechnicianAreSentAndKeptTheMoreCustomFieldsLoadAndTheUserUnassignsHimself()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenForm(app, server);
                app.Do("type Title Pompe à chaleur");
                PickCustomerAndSite(app);
                // Five custom fields first; "load more" shows the sixth and goes.
                Assert.Contains("entry \"Étage\"", app.Screen);
                Assert.DoesNotContain("entry \"Observations\"", app.Screen);
                // After the tap the sixth field shows and the button is gone.
                app.Do("tap Load more");
                Assert.Contains("entry \"Observations\"", app.Screen);
                Assert.DoesNotContain("Load more", app.Screen);

                // The camera's picture joins the files; its tile opens it.
                var photo = System.IO.Path.Combine(app.DataDir, "pompe.jpg");
                // The photo command hands this file to the camera tap that follows; the saved
                // picture then shows under a name matching IMG_digits.jpg.
                System.IO.File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 });
                app.Do("photo " + photo, "tap Camera");
                app.WaitFor("jpg)");
                // The tile is found by the picture's file name inside its tap label and opened.
                app.Do("tap " + Regex.Match(app.Screen, "\\[(\\d+)\\] tap: \\([^\n]*IMG_\\d+\\.jpg\\)").Groups[1].Value);
                app.WaitFor("[MediaDetailPage]");
                app.Do("back");
                app.WaitFor("[NewInterventionPage]");

                TapLast(app, "Category");
                // The category picker is the last picker titled "Picker title select" on screen,
                // and its index is picked with the category's label.
                app.Do("pick " + Regex.Matches(app.Screen, "\\[(\\d+)\\] picker \"Picker title select\"").Last().Groups[1].Value + " Dépannage");
                // Two technicians added, the second taken off again.
                app.Do("tap Add speaker");
                app.WaitFor("[UserLookUpPage]");
                app.Do("tap Julie Bernard");
                app.WaitFor("tap: Julie Bernard");
                app.Do("tap Add speaker");
                app.WaitFor("[UserLookUpPage]");
                app.Do("tap Claire Petit");
                app.WaitFor("tap: Claire Petit");
                // The cross button directly below the second technician's row removes that
                // technician from the form.
                app.Do("tap " + Regex.Match(app.Screen, "tap: Claire Petit\n\\s*\\[(\\d+)\\] imagebutton \"ico_cross_close\"").Groups[1].Value);
                Assert.DoesNotContain("Claire Petit", app.Screen);
                app.Do("tap Save");
                app.WaitFor("[InterventionsPage]");

                // 502: the user takes himself off; it joins the unassigned ones.
                app.Do("tap N° 502");
                app.WaitFor("[InterventionDetailPage]");
                app.Do("tap icon_modif.png");
                app.WaitFor("[NewInterventionPage]");
                // Here the cross follows the signed-in user's own row, so the user unassigns
                // himself.
                app.Do("tap " + Regex.Match(app.Screen, "Thomas Martin\n\\[(\\d+)\\] imagebutton \"ico_cross_close\"").Groups[1].Value);
                Assert.DoesNotContain("Thomas Martin", app.Screen);
                app.Do("tap Save");
                app.WaitFor("[InterventionDetailPage]");
                app.Do("back");
                app.WaitFor("[InterventionsPage]");
                app.Do("tap ic_sync_white.png");
                app.WaitFor("N° 526 - Pompe à chaleur", 30000);
                // Once synced without its technician, 502 drops out of the user's list.
                Assert.DoesNotContain("N° 502", app.Screen);

                var data = JsonDocument.Parse(server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0")).RootElement;
                var rows = data.GetProperty("interventions").EnumerateArray().Select(item => item.GetProperty("v")).ToList();
                // The new intervention's row holds 2 in column "8".
                Assert.Equal(2, rows.Single(v => v.GetProperty("1").GetInt32() == 26).GetProperty("8").GetInt32());
                // The extra technician shows up as another row whose column "28" refers to 26,
                // carrying 12 in column "6".
                Assert.Equal(12, rows.Single(v => v.TryGetProperty("28", out var parent) && parent.GetInt32() == 26).GetProperty("6").GetInt32());
                // Intervention 502, server id 2, now holds 0 in column "6".
                Assert.Equal(0, rows.Single(v => v.GetProperty("1").GetInt32() == 2).GetProperty("6").GetInt32());
                // The media link ties intervention 26 in "3" to a media id in "2", whose "medias"
                // row holds the file name in "2".
                var link = data.GetProperty("media_links").EnumerateArray().Select(item => item.GetProperty("v")).Single(v => v.GetProperty("3").GetInt32() == 26);
                var media = data.GetProperty("medias").EnumerateArray().Select(item => item.GetProperty("v")).Single(v => v.GetProperty("1").GetInt32() == link.GetProperty("2").GetInt32());
                Assert.Matches("^IMG_\\d+\\.jpg$", media.GetProperty("2").GetString());

                // After a restart: the photo and the category in the detail, the category and the
                // technician in its form.
                app.Start(server.ApiRoot);
                app.WaitFor("N° 526 - Pompe à chaleur");
                app.Do("tap N° 526");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Matches("tap: \\([^\n]*IMG_\\d+\\.jpg\\)", app.Screen);
                Assert.Contains("- Dépannage", app.Screen);
                app.Do("tap icon_modif.png");
                app.WaitFor("[NewInterventionPage]");
                TapLast(app, "Category");
                Assert.Contains("picker \"Picker title select\": Dépannage", app.Screen);
                // The signed-in user's row comes first, then one line, then the second
                // technician's tap row.
                Assert.Matches("Thomas Martin\n.*\n\\[\\d+\\] tap: Julie Bernard\n", app.Screen);
            }
        }

        [Fact]
        public void AnEditedTitleAndDoneDateShowInTheDetail()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenForm(app, server);
                app.Do("type Title Diagnostic chaudière");
                PickCustomerAndSite(app);
                app.Do("tap Save");
                // Unsynced, the new intervention shows number 0 in the list.
                app.WaitFor("N° 0 - Diagnostic chaudière");
                app.Do("tap N° 0 - Diagnostic chaudière");
                app.WaitFor("[InterventionDetailPage]");

                app.Do("tap icon_modif.png");
                app.WaitFor("entry \"Title\": Diagnostic chaudière");
                var done = DateTime.Today.AddDays(-1);
                app.Do("type Title Diagnostic chaudière et brûleur");
                // In the Done section the switch enables the done date, set to yesterday.
                TapLast(app, "Done");
                app.Do("toggle switch", "pick date " + done.ToString("yyyy-MM-dd"), "tap Save");
                app.WaitFor("[InterventionDetailPage]");
                app.WaitFor("N° 0 - Diagnostic chaudière et brûleur");
                Assert.Contains("Done: " + done.ToString("dd/MM/yyyy"), app.Screen);

                var stored = App.LocalDb.Table<Intervention>().Single(i => i.Nom == "Diagnostic chaudière et brûleur");
                Assert.Equal((done, (int)TodoItemStatus.Done, true), (stored.DoneDateStart, stored.IsDone, stored.IsToSync));
            }
        }

        [Fact]
        public void TheContractVehiclesAndTickedTasksOfANewInterventionReachTheServer()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenForm(app, server);
                app.Do("type Title Contrôle chaufferie");
                PickCustomerAndSite(app);
                // The vehicles the user drives.
                TapLast(app, "Vehicles");
                // Both driven vehicles must show on consecutive lines, and the third vehicle must
                // not show.
                Assert.Contains("\nClio AB-123-CD\nTrafic GH-789-JK\n", app.Screen);
                Assert.DoesNotContain("Kangoo", app.Screen);

                TapLast(app, "Contrat de service");
                TapBoxOf(app, "Contrat de service");
                app.WaitFor("[ContractLookUpPage]");
                // The search filters the contracts, so the one with the other code drops out.
                app.Do("type Search vincennes");
                Assert.DoesNotContain("CT-2024-01", app.Screen);
                app.Do("tap #3 CT-2025-01 Climatisation Mairie de Vincennes");
                app.WaitFor("editor \"Contrat de service\": Climatisation Mairie de Vincennes");

                // A ticked task takes the minutes it usually lasts, which may then be changed.
                Func<string, string> row = task => "\\[(\\d+)\\] tap: \\(ic_(?:un)?checked_box_black\\)\n\\[\\d+\\] tap: " + task + "\n\\[(\\d+)\\] time: ";
                app.Do("tap " + Regex.Match(app.Screen, row("Contrôle de combustion")).Groups[1].Value);
                // Ticking sets the usual 00:30, while an unticked task keeps 00:00 and its time
                // stays disabled.
                Assert.Matches(row("Contrôle de combustion") + "00:30\n", app.Screen);
                Assert.Matches(row("Nettoyage du brûleur") + "00:00 \\(disabled\\)", app.Screen);
                // The time picker of the ticked task is then set to 50 minutes.
                app.Do("pick " + Regex.Match(app.Screen, row("Contrôle de combustion")).Groups[2].Value + " 00:50");
                // Done, a tap on its name: the minutes it was planned for.
                TapLast(app, "Done");
                // A tap on the task's name in the Done section copies its planned 50 minutes.
                TapLast(app, "Contrôle de combustion");
                Assert.Matches(row("Contrôle de combustion") + "00:50\n", app.Screen);
                app.Do("tap Save");
                app.WaitFor("[InterventionsPage]");
                app.Do("tap ic_sync_white.png");
                app.WaitFor("N° 526 - Contrôle chaufferie");

                var data = server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0");
                var stored = App.LocalDb.Table<Intervention>().Single(i => i.Code == 526);
                // Column "29" holds the chosen contract, id 3.
                Assert.Equal(3, Row(data, "interventions", stored.Id).GetProperty("29").GetInt32());
                // links takes the rows of a list whose column "2" is intervention 26.
                Func<string, JsonElement[]> links = list => JsonDocument.Parse(data).RootElement.GetProperty(list).EnumerateArray()
                    .Select(item => item.GetProperty("v")).Where(v => v.GetProperty("2").GetInt32() == 26).ToArray();
                // Vehicle ids 1 and 3 are linked, in any order.
                Assert.Equal(new[] { 1, 3 }, links("link_intervention_vehicles").Select(v => v.GetProperty("3").GetInt32()).OrderBy(v => v));
                // Task 1 is sent twice with 50 minutes, its rows differing only in column "4".
                Assert.Equal(new[] { (1, 0, 50), (1, 1, 50) }, links("link_intervention_tasks")
                    .Select(v => (v.GetProperty("3").GetInt32(), v.GetProperty("4").GetInt32(), v.GetProperty("5").GetInt32())).OrderBy(t => t));
            }
        }

        [Fact]
        public void ADuplicateOfADemoInterventionIsListedWithTheSameContent()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("N° 501 - Entretien chaudière");
                app.Do("tap N° 501");
                app.WaitFor("[InterventionDetailPage]");
                // The button is found as the line right after a "Duplicate" text line.
                app.Do("tap " + Regex.Match(app.Screen, "\nDuplicate\n\\[(\\d+)\\] button").Groups[1].Value);
                // The copy opens as a new form, prefilled from 501.
                app.WaitFor("Nouvelle intervention [NewInterventionPage]");
                Assert.Contains("entry \"Title\": Entretien chaudière", app.Screen);
                Assert.Contains("editor \"Client\": Hôtel du Parc", app.Screen);
                app.Do("tap Save");
                // Saving the copy lands on its detail, and back returns to the list.
                app.WaitFor("[InterventionDetailPage]");
                app.Do("back");
                // The same priority, customer and site (its files stay with the original).
                app.WaitFor("N° 0 - Entretien chaudière | 󰈻 | 󰄰 | Hôtel du Parc | 18 boulevard Haussmann, 75009 Paris");
                Assert.Contains("N° 501 - Entretien chaudière", app.Screen);

                var original = App.LocalDb.Table<Intervention>().Single(i => i.Code == 501);
                var copy = App.LocalDb.Table<Intervention>().Single(i => i.Code == 0);
                // Customer, site, category, planned date, hour and comment must match 501's.
                Assert.Equal((original.FkClientServerId, original.FkAddressServerId, original.FkCategoryServerId, original.PlanningDateStart, original.PlanningHourStart, original.PlanningComment),
                    (copy.FkClientServerId, copy.FkAddressServerId, copy.FkCategoryServerId, copy.PlanningDateStart, copy.PlanningHourStart, copy.PlanningComment));
                // The copy also gets its own links: equipment 1 and one product line for product 1
                // with quantity 1.
                Assert.Equal(1, App.LocalDb.Table<LinkInterventionEquipment>().Single(l => l.FkInterventionAppliId == copy.Id).FkEquipmentServerId);
                Assert.Equal((1, 1m), App.LocalDb.Table<LinkInterventionProduct>().Where(l => l.FkInterventionAppliId == copy.Id).ToList().Select(l => (l.FkProductServerId, l.Quantity)).Single());
            }
        }

        [Fact]
        public void ACerfa15497SheetWithTwoBottleLinesShowsTheTotalsOfWhatIsTyped()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenForm(app, server);
                TapLast(app, "Cerfa");
                app.Do("tap Ajouter un Cerfa 15497");
                app.WaitFor("tap: Cerfa 15497 n°1");
                // Field returns the index of the control on the line right after the title.
                string Field(string title) => Regex.Match(app.Screen, title + "\n\\[(\\d+)\\]").Groups[1].Value;
                app.Do("pick " + Field("Cerfa15497 3 nature r") + " R410A", "type " + Field("Cerfa15497 3 charge") + " 3");
                app.Do("type " + Field("Cerfa15497 11 qte chargee vierge") + " 2", "type " + Field("Cerfa15497 11 qte chargee recycle") + " 1.5",
                    "type " + Field("Cerfa15497 11 qte chargee regeneree") + " 0.5");
                app.Do("type " + Field("Cerfa15497 11 qte recuperee traitement") + " 1.25", "type " + Field("Cerfa15497 11 qte recuperee reutilisation") + " 0.75");
                // Two bottle lines: the R410A and the R32 bottles.
                string Bottle(string title) => Regex.Match(app.Screen, "\\[(\\d+)\\] checkbox: \\[ \\]\n" + title + "\n").Groups[1].Value;
                app.Do("toggle " + Bottle("Bouteille R410A 10 kg"), "toggle " + Bottle("Bouteille R32 9 kg"));
                string Amount(string title) => Regex.Match(app.Screen, title + "\n\\[(\\d+)\\] entry").Groups[1].Value;
                app.Do("type " + Amount("Bouteille R410A 10 kg") + " 2.5", "type " + Amount("Bouteille R32 9 kg") + " 1.5");

                var screen = app.Screen;
                // The fluid's GWP entry is the element right after the nature picker, hence the
                // index plus one.
                Assert.Contains("GWP du fluide\n[" + (int.Parse(Field("Cerfa15497 3 nature r")) + 1) + "] entry \"\": 2088 (read-only)", screen);
                // Tonnage: 3 kg × 2088 / 1000; charged: 2 + 1.5 + 0.5, so 4 × 2088 / 1000 in CO2
                // tonnes; recovered: 1.25 + 0.75.
                Assert.Matches("Cerfa15497 3 tonnage\n\\[\\d+\\] entry \"\": 6.264 \\(read-only\\)", screen);
                // The two quantity totals end in a newline with no read-only mark, unlike the
                // tonnage and the CO2 total.
                Assert.Matches("Cerfa15497 11 qte chargee totale\n\\[\\d+\\] entry \"\": 4\n", screen);
                Assert.Matches("Cerfa15497 11 qte chargee totale gwp\n\\[\\d+\\] entry \"\": 8.352 \\(read-only\\)", screen);
                Assert.Matches("Cerfa15497 11 qte recuperee totale\n\\[\\d+\\] entry \"\": 2\n", screen);
                Assert.Matches("Bouteille R410A 10 kg\n\\[\\d+\\] entry \"\": 2.5\n", screen);

                PickCustomerAndSite(app);
                app.Do("tap Save");
                app.WaitFor("[InterventionsPage]");
                // The only sheet flagged for sync is the new one; its totals are stored as text.
                var sheet = App.LocalDb.Table<Cerfa15497New>().Single(c => c.IsToSync);
                Assert.Equal(("R410A", "6.264", "4", "8.352", "2", true), (sheet.NatureR, sheet.Tonnage, sheet.TeChargeeTotale, sheet.TeChargeeTotaleGwp, sheet.QteRecupereeTotale, sheet.IsToSync));
                // Bottles are filtered in memory, after ToList, by the sheet's id: bottle 1 with
                // 2.5 and bottle 2 with 1.5.
                var bottles = App.LocalDb.Table<CerfaBottle>().ToList().Where(b => b.FkCerfa15497ServerUUID == sheet.Id).OrderBy(b => b.FkBottleServerId).ToList();
                Assert.Equal(new[] { (1, 2.5), (2, 1.5) }, bottles.Select(b => (b.FkBottleServerId, b.AmountFluid)));
            }
        }

        [Fact]
        public void SavingWithoutACustomerShowsTheRequiredFieldAlert()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenForm(app, server);
                app.Do("type Title Sans client", "tap Save");
                // The alert ends with its OK button; after dismissing it the form stays and
                // nothing is stored.
                Assert.Contains("The field \"Client\" is required. [OK]", app.Screen);
                app.Do("answer OK");
                Assert.Contains("[NewInterventionPage]", app.Screen);
                Assert.Empty(App.LocalDb.Table<Intervention>().Where(i => i.Nom == "Sans client").ToList());
            }
        }

        [Fact]
        public void LeavingTheFormAsksFirstAndNoStaysOnIt()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenForm(app, server);
                // A typed title makes back ask first; No keeps the text, and "up" with Yes leaves
                // without storing anything.
                app.Do("type Title À ne pas garder", "back");
                Assert.Contains("ALERT Message title warning / Confirm leave edit without save [Yes] [No]", app.Screen);
                app.Do("answer No");
                Assert.Contains("entry \"Title\": À ne pas garder", app.Screen);
                app.Do("up", "answer Yes");
                app.WaitFor("[InterventionsPage]");
                Assert.Empty(App.LocalDb.Table<Intervention>().Where(i => i.Nom == "À ne pas garder").ToList());
            }
        }

        [Fact]
        public void ASignatureDrawnOnThePadJoinsTheFilesOfTheInterventionSaved()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenForm(app, server);
                PickCustomerAndSite(app);
                app.Do("tap Signature");
                app.WaitFor("Signature [SignaturePad]");
                // Nothing drawn: Save does nothing.
                app.Do("tap Save");
                Assert.Contains("signature: 0 stroke(s)", app.Screen);
                // "sign" draws a stroke and the legend is typed before Save returns to the form.
                app.Do("sign", "type Legend: Client sur place", "tap Save");
                app.WaitFor("[NewInterventionPage]");
                app.Do("tap Save");
                app.WaitFor("[InterventionsPage]");

                // The unsynced intervention is found by customer 4 and code 0.
                var intervention = App.LocalDb.Table<Intervention>().Single(i => i.FkClientServerId == 4 && i.Code == 0);
                var link = App.LocalDb.Table<MediaLink>().Single(l => l.FkColumnAppliId == intervention.Id);
                var media = App.LocalDb.Table<Media>().Single(m => m.Id == link.FkMediaAppliId);
                // The signature is linked to the intervention table and saved as a PNG with its
                // legend, flagged for sync.
                Assert.Equal(("intervention", "image/png", "Client sur place", true), (link.LinkTable, media.FileMime, media.Legend, media.IsToSync));
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, System.IO.File.ReadAllBytes(media.FilePathStorage).Take(4));
            }
        }

        [Fact]
        public void TheDetailShowsTheCerfaSheetsAndRowsReadOnly()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("N° 501 - Entretien chaudière");
                // Intervention 504 carries a Cerfa 15497 sheet, and 512 a Cerfa 1301 one.
                app.Do("tap 5", "tap N° 504");
                app.WaitFor("[InterventionDetailPage]");
                TapLast(app, "Cerfa 15497 n°1");
                var screen = app.Screen;
                // Its refrigerant with its GWP, its totals and its two bottle lines, not editable.
                Assert.Matches("picker \"R410A\": R410A \\(disabled\\)\n\\s*\\[\\d+\\] entry \"\": 2088 \\(disabled\\) \\(read-only\\)", screen);
                Assert.Contains("entry \"\": 3.132 (disabled) (read-only)", screen);
                // Both bottle lines show as ticked, disabled checkboxes.
                Assert.Equal(2, Regex.Matches(screen, "checkbox: \\[x\\] \\(disabled\\)").Count);
                Assert.DoesNotContain("Cerfa1301", screen);

                // Intervention 512 is reached through the list's search.
                app.Do("back", "tap ic_search_white.png", "type Search 512");
                app.WaitFor("N° 512");
                app.Do("tap N° 512");
                app.WaitFor("[InterventionDetailPage]");
                screen = app.Screen;
                Assert.Contains("Cerfa1301", screen);
                Assert.Contains("18 boulevard Haussmann", screen);
                Assert.Contains("picker \"Immeuble collectif\": Immeuble collectif (disabled)", screen);
                Assert.Contains("entry \"\": 75009 (disabled)", screen);
                Assert.Contains("(ic_checked_box_black) (disabled)\nInstallations sanitaires et de plomberie", screen);
                Assert.DoesNotContain("Cerfa 15497 n°1", screen);
            }
        }
    }
}
