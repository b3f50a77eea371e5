/*
 * Checks the customers screens: the sorted and searchable list, the customer detail with its
 * links, the new and edit form with its checks, paging of the list, and how a new customer and its
 * site reach the server. OpenCustomers signs in, opens the menu entry and waits for a first row.
 * Rows reads the list's row texts, and WaitForRows polls until they match an expected order. Some
 * tests check the IsToSync flag and the ServerId values in App.LocalDb before and after a sync,
 * and also read the server's get-data output.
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
    public class CustomersTests
    {
        static void OpenCustomers(AppHost app, ServerHost server)
        {
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("[InterventionsPage]");
            app.Do("up", "tap Clients");
            app.WaitFor("#1001 Boulangerie Dupont (2 Sites)");
        }

        static string[] Rows(AppHost app)
        {
            // Group 1 takes the rest of each row line, because '.' stops at a newline. Trimming
            // drops trailing spaces, so the texts compare exactly.
            return Regex.Matches(app.Screen, @"\] row: (.+)").Select(m => m.Groups[1].Value.Trim()).ToArray();
        }

        /// <summary>
        /// Waits until the list shows exactly these rows, in this order.
        /// </summary>
        static void WaitForRows(AppHost app, params string[] rows)
        {
            // The list fills and re-sorts asynchronously, so a single read could catch it halfway.
            var watch = Stopwatch.StartNew();
            // The loop re-reads the screen every 100 ms until the rows equal the expected sequence
            // or 10000 ms have passed.
            while (!Rows(app).SequenceEqual(rows) && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(100);
            }
            // The final Assert.Equal reports the expected and actual rows when the wait timed out.
            Assert.Equal(rows, Rows(app));
        }

        [Fact]
        public void ASearchedCustomerOpensWithItsAddressesInterventionsMailAndPhone()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenCustomers(app, server);
                Assert.Contains("Clients [CustomersPage]", app.Screen);
                // By name; the sort button turns the order round.
                WaitForRows(app, "#1001 Boulangerie Dupont (2 Sites)", "#1004 Garage Leroy (1 Site)", "#1002 Hôtel du Parc (2 Sites)", "#1003 Mairie de Vincennes (1 Site)");
                // Tapping the sort icon reverses the name order, so the same four rows return last
                // to first.
                app.Do("tap ic_sort_white.png");
                WaitForRows(app, "#1003 Mairie de Vincennes (1 Site)", "#1002 Hôtel du Parc (2 Sites)", "#1004 Garage Leroy (1 Site)", "#1001 Boulangerie Dupont (2 Sites)");

                // Case and accents are ignored, and the contact's name is searched too.
                app.Do("type 4 marc");
                // Only one row is left after the search, which proves the filter matched through
                // the contact's name.
                WaitForRows(app, "#1001 Boulangerie Dupont (2 Sites)");
                app.Do("tap Boulangerie Dupont");
                app.WaitFor("[CustomerDetailPage]");
                app.WaitFor("#502 | Dépannage four");
                var screen = app.Screen;
                Assert.Contains("Boulangerie Dupont | 12 rue de la Paix | 75002 | Paris", screen);
                Assert.Contains("Boulangerie Dupont - Daumesnil | 5 avenue Daumesnil | 75012 | Paris", screen);
                Assert.Contains("#513 | Remplacement robinet | 5 avenue Daumesnil, 75012 Paris", screen);
                // No pro phone for this customer.
                Assert.DoesNotContain("Pro phone", screen);
                // Its technicians and managers, and among its interventions the user's own.
                Assert.Contains("Techniciens: Thomas Martin, Julie Bernard\nManagers: Claire Petit\n", screen);
                // The screen is cut at the "My interventions" section so that only that section's
                // rows are matched. IndexOf returns -1 if the section is missing, which makes
                // Substring throw.
                var mine = screen.Substring(screen.IndexOf("tap: My interventions"));
                // The section lists the user's own interventions, #523 before #502, and none of
                // the customer's other interventions.
                Assert.Equal(new[] { "#523", "#502" }, Regex.Matches(mine, "tap: (#\\d+) \\|").Select(m => m.Groups[1].Value));

                // Tapping the email opens a mailto: URI.
                app.Do("tap Email: contact@boulangerie-dupont.example");
                Assert.Contains("OPENED: mailto:contact@boulangerie-dupont.example", app.Screen);
                // Tapping the phone opens a tel: URI with the spaces removed, unlike the number as
                // displayed.
                app.Do("tap Mobile phone: 06 12 00 00 01");
                Assert.Contains("OPENED: tel:0612000001", app.Screen);

                // Tapping an intervention in the detail opens its intervention detail page.
                app.Do("tap #502 | Dépannage four");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 502 - Dépannage four", app.Screen);
            }
        }

        [Fact]
        public void ANewCustomerWithAnAddressIsListedAndTheSyncSendsBoth()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenCustomers(app, server);
                app.Do("tap ic_add_white");
                app.WaitFor("New customer [NewCustomerPage]");
                // "Nouveau site" prompts three times: street, then postcode, then city. The
                // answers are joined into the site row checked next.
                app.Do("type Client Pressing Martin", "type Email contact@pressing-martin.example", "tap Nouveau site");
                app.Do("answer 8 rue Neuve", "answer 75011", "answer Paris");
                Assert.Contains("tap: 8 rue Neuve, 75011 Paris", app.Screen);
                app.Do("tap Save");
                app.WaitFor("[CustomersPage]");
                // The new customer is listed with "#" and no number, because it has no server
                // number yet.
                app.WaitFor("# Pressing Martin (1 Site)");

                // Both new rows are saved only locally and are marked for sync. The address points
                // at the customer through its local Id.
                var client = App.LocalDb.Table<Client>().Single(c => c.Title == "Pressing Martin");
                var address = App.LocalDb.Table<Address>().Single(a => a.Adresse == "8 rue Neuve");
                Assert.True(client.IsToSync);
                Assert.True(address.IsToSync);
                Assert.Equal(client.Id, address.FkClientAppliId);

                // The sync gives the customer its server number, shown as #1005 in the list.
                app.Do("tap ic_sync_white.png");
                app.WaitFor("#1005 Pressing Martin (1 Site)");
                // Both rows are read again, because the objects loaded before the sync do not
                // reflect what the sync wrote.
                client = App.LocalDb.Table<Client>().Single(c => c.Id == client.Id);
                address = App.LocalDb.Table<Address>().Single(a => a.Id == address.Id);
                Assert.True(client.ServerId > 0);
                Assert.True(address.ServerId > 0);
                // After the sync the address also refers to the customer by server id, and both
                // IsToSync flags are cleared.
                Assert.Equal(client.ServerId, address.FkClientServerId);
                Assert.False(client.IsToSync || address.IsToSync);

                // last_sync=0 asks for everything, so the new rows, found by their local Ids and
                // the email, must be in the output.
                var data = server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0");
                Assert.Contains(client.Id.ToString(), data);
                Assert.Contains(address.Id.ToString(), data);
                Assert.Contains("contact@pressing-martin.example", data);
                // The address row points at the customer's server id (field 2, FkClientServerId).
                var row = System.Text.Json.JsonDocument.Parse(data).RootElement.EnumerateObject()
                    .SelectMany(list => list.Value.EnumerateArray())
                    .Select(item => item.GetProperty("v"))
                    .Single(v => v.TryGetProperty("k", out var k) && k.GetString() == address.Id.ToString());
                Assert.Equal(client.ServerId, row.GetProperty("2").GetInt32());
            }
        }

        [Fact]
        public void ANewCustomerCannotBeSavedWithoutAName()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenCustomers(app, server);
                // Only the company field is filled, so the required customer name is still empty.
                app.Do("tap ic_add_white", "type Societe Pressing Martin SARL");
                // The red star marks the missing name.
                Assert.Contains("entry \"Client\": \n*\n", app.Screen);
                // Save stays disabled while the required name is missing.
                Assert.Contains("button \"Save\" (disabled)", app.Screen);

                app.Do("type Client Pressing Martin");
                // Once a name is typed, the star disappears and Save is drawn with its background,
                // meaning it is enabled.
                Assert.DoesNotContain("*\n", app.Screen);
                Assert.Contains("button \"Save\" bg", app.Screen);

                // A name of spaces only is no name.
                app.Do("type Client \"   \"");
                // After the name is replaced by spaces, Save is disabled again.
                Assert.Contains("button \"Save\" (disabled)", app.Screen);
            }
        }

        [Fact]
        public void LeavingTheFormAsksFirstAndASavedEditShowsOnTheCustomer()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenCustomers(app, server);
                app.Do("tap Garage Leroy", "tap ic_edit_white.png");
                app.WaitFor("Modifier le client [NewCustomerPage]");
                // A change followed by back asks for confirmation before leaving the unsaved form.
                app.Do("type Client Garage Leroy & Fils", "back");
                Assert.Contains("ALERT Message title warning / Confirm leave edit without save [Yes] [No]", app.Screen);
                // Answering No keeps the form open with the edit still in place.
                app.Do("answer No");
                Assert.Contains("[NewCustomerPage]", app.Screen);
                // The toolbar's arrow asks too; leaving keeps the customer as it was.
                app.Do("up", "answer Yes");
                app.WaitFor("Garage Leroy [CustomerDetailPage]");

                // The saved edit renames the customer on its detail page. The site row keeps its
                // own title, so it still shows the old name.
                app.Do("tap ic_edit_white.png", "type Client Garage Leroy & Fils", "tap Save");
                app.WaitFor("Garage Leroy & Fils [CustomerDetailPage]");
                Assert.Contains("Garage Leroy | 40 rue de Paris | 93100 | Montreuil", app.Screen);
                app.Do("back");
                app.WaitFor("#1004 Garage Leroy & Fils (1 Site)");
                // The edited customer, found by ServerId 4, is marked to be sent at the next sync.
                Assert.True(App.LocalDb.Table<Client>().Single(c => c.ServerId == 4).IsToSync);
            }
        }

        [Fact]
        public void TheListReadsAHundredCustomersAtATime()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // A hundred more customers make 104: a full page and four more.
                var rows = string.Join(",", Enumerable.Range(1, 100).Select(i => "{\"Title\":\"Client " + i.ToString("000") + "\",\"IsActif\":1}"));
                // The hundred customers are added on the server before sign-in, so they arrive
                // with the first sync.
                server.Post("/demo/api/set-data?login=manager&password=secret3&method=2", "{\"clients\":[" + rows + "]}");

                OpenCustomers(app, server);
                // In name order the added "Client" rows sit among the original four, and this row
                // is the last. Waiting for it means every page has been read.
                app.WaitFor("Mairie de Vincennes");
                // 104 rows is one full page of a hundred plus four more. Distinct shows that
                // loading the next page repeated no row.
                Assert.Equal(104, Rows(app).Length);
                Assert.Equal(104, Rows(app).Distinct().Count());
            }
        }
    }
}
