/*
 * Drives the app and a local server host end to end to check the products module: the synced list,
 * search by name or code, the detail page with its tax total, creating, editing and deleting
 * products, hiding edit and delete for a role without edit rights, and paging. Each test starts
 * its own ServerHost and AppHost in using blocks, signs in through OpenProducts, then sends text
 * commands with Do and reads the rendered Screen text. Local state is read from App.LocalDb, and
 * server state by fetching get-products and finding the row by the app's Guid. After a sync tap,
 * WaitUntilSent polls the local IsToSync flag before the server is queried.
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
    public class ProductsTests
    {
        /// <summary>
        /// Signs in, leaves the interventions page with "up" and opens the products menu entry.
        /// Waiting for a seeded product name ensures the list has rows before the caller reads it.
        /// The defaults are the technician account most tests use.
        /// </summary>
        static void OpenProducts(AppHost app, ServerHost server, string user = "tech1", string password = "secret1")
        {
            LoginTests.SignIn(app, server, user, password);
            app.WaitFor("[InterventionsPage]");
            app.Do("up", "tap Produits");
            app.WaitFor("Filtre à air F7");
        }

        static string[] Rows(AppHost app)
        {
            // Each list row is rendered as "] row: " followed by its text on one line. Because .
            // stops at a newline, each match is one row, trimmed, in screen order.
            return Regex.Matches(app.Screen, @"\] row: (.+)").Select(m => m.Groups[1].Value.Trim()).ToArray();
        }

        static Product Stored(string name)
        {
            // Reads the whole local product table and picks by Nom. Single throws when no row or
            // more than one row has the name, so the name must be unique in the local database.
            return App.LocalDb.Table<Product>().ToList().Single(p => p.Nom == name);
        }

        /// <summary>
        /// The server's product row (get-products) with that app Guid, as text.
        /// </summary>
        static string ServerRow(ServerHost server, Guid id)
        {
            // last_sync=0 asks for everything, so a product sent at any time is included.
            var data = server.Get("/demo/api/get-products?login=tech1&password=secret1&method=1&last_sync=0");
            // The root is an object whose property values are arrays. All arrays are flattened,
            // each item's "v" object is taken, and the one whose "k" equals the Guid's default
            // string form is returned as raw JSON text. No match, or two, throws.
            return System.Text.Json.JsonDocument.Parse(data).RootElement.EnumerateObject()
                .SelectMany(list => list.Value.EnumerateArray())
                .Select(item => item.GetProperty("v"))
                .Single(v => v.GetProperty("k").GetString() == id.ToString()).ToString();
        }

        /// <summary>
        /// Waits until the sync has sent the product.
        /// </summary>
        static void WaitUntilSent(string name)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 100 ms for up to 10 s. The check after the loop turns a timeout into an
            // assertion failure rather than a hang.
            while (Stored(name).IsToSync && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(100);
            }
            Assert.False(Stored(name).IsToSync);
        }

        [Fact]
        public void TheSyncedProductsAreListedSearchedByNameOrCodeAndOpened()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenProducts(app, server);
                // The five seeded products appear in name order, each shown as name, code, price
                // with two decimals and quantity.
                Assert.Equal(new[]
                {
                    "Déplacement (DEP) (35.00€) (0)",
                    "Filtre à air F7 (FLT-F7) (24.50€) (40)",
                    "Joint de porte four (JNT-FOUR) (32.00€) (12)",
                    "Main d'œuvre (heure) (MO-H) (55.00€) (0)",
                    "Thermostat connecté (THM-200) (149.00€) (8)",
                }, Rows(app));

                // Search matches the name ("thermo") and the code ("flt") regardless of case.
                app.Do("type Chercher un produit thermo");
                Assert.Equal(new[] { "Thermostat connecté (THM-200) (149.00€) (8)" }, Rows(app));
                app.Do("type Chercher un produit flt");
                Assert.Equal(new[] { "Filtre à air F7 (FLT-F7) (24.50€) (40)" }, Rows(app));

                app.Do("tap Filtre à air F7");
                app.WaitFor("Produit [ProductDetailPage]");
                var screen = app.Screen;
                Assert.Contains("Code\n: FLT-F7", screen);
                // 24.5 with 20% VAT gives 24.5 × 1.2 = 29.4.
                Assert.Contains("Price :\n24.5€", screen);
                Assert.Contains("TVA :\n20%", screen);
                Assert.Contains("Total with tax :\n29.4€", screen);
                Assert.Contains("Comment\n: Filtre poches 592x592", screen);
            }
        }

        [Fact]
        public void ANewProductGetsItsPriceWithTaxAndTheSyncSendsIt()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenProducts(app, server);
                app.Do("tap ic_add_white");
                app.WaitFor("Nouveau produit [NewProductPage]");
                app.Do("type Product name Vanne 3 voies", "type Supplier Danfoss", "type Quantity 5", "type Price 100");
                // With no VAT rate typed, the total equals the price. Typing 20 recomputes it to
                // 100 × 1.2 = 120.
                Assert.Contains("entry \"Total with tax\": 100", app.Screen);
                app.Do("type Rate vat 20");
                Assert.Contains("entry \"Total with tax\": 120", app.Screen);

                app.Do("tap Save");
                // No code was typed, so the row has two spaces where the code would be.
                app.WaitFor("row: Vanne 3 voies  (100.00€) (5)");
                var product = Stored("Vanne 3 voies");
                // A new product is saved locally first, flagged for sync, with no server id yet.
                Assert.True(product.IsToSync);
                Assert.Equal(0, product.ServerId);

                app.Do("tap ic_sync_white.png");
                WaitUntilSent("Vanne 3 voies");
                product = Stored("Vanne 3 voies");
                // After the sync the server id is filled in, and the server's row for the app's
                // Guid carries the name, the 120 total and the supplier.
                Assert.Equal(6, product.ServerId);
                var row = ServerRow(server, product.Id);
                Assert.Contains("\"6\":\"Vanne 3 voies\"", row);
                Assert.Contains("\"15\":120", row);
                Assert.Contains("\"21\":\"Danfoss\"", row);
            }
        }

        [Fact]
        public void ANewProductWithoutANameIsRefused()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenProducts(app, server);
                app.Do("tap ic_add_white", "type Price 10", "tap Save");
                app.WaitFor("ALERT / The product name is required.");
                app.Do("answer OK");
                Assert.Contains("[NewProductPage]", app.Screen);
                // Still only the five seeded products, since nothing was saved.
                Assert.Equal(5, App.LocalDb.Table<Product>().Count());
            }
        }

        [Fact]
        public void AnAdminEditsAndDeletesAProductAndTheSyncSendsTheDeletion()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenProducts(app, server);
                app.Do("tap Filtre à air F7", "tap ic_edit_white.png");
                app.WaitFor("[NewProductPage]");
                app.Do("type Price 30", "tap Save");
                // The new price gives 30 × 1.2 = 36 on the detail page, which the form returns to
                // after saving.
                app.WaitFor("Total with tax :\n36€");
                Assert.Contains("[ProductDetailPage]", app.Screen);
                Assert.True(Stored("Filtre à air F7").IsToSync);

                app.Do("tap ic_delete_white");
                Assert.Contains("ALERT Product / Delete this product? [Yes] [No]", app.Screen);
                app.Do("answer Yes");
                app.WaitFor("[ProductsPage]");
                Assert.DoesNotContain("Filtre à air F7", app.Screen);
                // The five seeded rows less the deleted one.
                Assert.Equal(4, Rows(app).Length);

                app.Do("tap ic_sync_white.png");
                WaitUntilSent("Filtre à air F7");
                // Stored still finds the product after deletion, so the local row is kept for the
                // sync. The server row shows the new price and 0 in property "20".
                var row = ServerRow(server, Stored("Filtre à air F7").Id);
                Assert.Contains("\"14\":30", row);
                Assert.Contains("\"20\":0", row);
            }
        }

        [Fact]
        public void ACustomRoleWithoutEditAllGetsNeitherEditNorDelete()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // The manager's role reads all products but has no product_edit_all.
                OpenProducts(app, server, "manager", "secret3");
                app.Do("tap Filtre à air F7");
                app.WaitFor("[ProductDetailPage]");
                Assert.DoesNotContain("ic_edit_white.png", app.Screen);
                Assert.DoesNotContain("ic_delete_white", app.Screen);
            }
        }

        [Fact]
        public void TheListReadsTwentyProductsAtATime()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // Twenty more products make 25: a full page and five more.
                var rows = string.Join(",", Enumerable.Range(1, 20).Select(i => "{\"Nom\":\"Produit " + i.ToString("00") + "\",\"IsActif\":1}"));
                // Seeds twenty extra active products on the server before the app signs in, so the
                // first sync brings in 25.
                server.Post("/demo/api/set-products?login=manager&password=secret3&method=2", "{\"products\":[" + rows + "]}");

                OpenProducts(app, server);
                // Waiting for the last name in sort order ensures the second read has appeared. 25
                // rows with 25 distinct texts show that reading twenty at a time neither drops nor
                // repeats rows.
                app.WaitFor("Thermostat connecté");
                Assert.Equal(25, Rows(app).Length);
                Assert.Equal(25, Rows(app).Distinct().Count());
            }
        }
    }
}
