/*
 * Drives the app and a local server host end to end to check quotes and invoices: the user's quote
 * list, search, and detail with lines, totals and PDF; building a quote from a free line and a
 * product line; changing a status from the list; deleting a line during an edit; generating an
 * invoice from an intervention; and refusing an empty line. Tests sign in as the technician, open
 * a menu module and read rows from the Screen text. After finds the numeric id of a view below a
 * given row so commands can target it. ServerInvoice fetches all invoices and lines and matches
 * them through the app's Guid, so changes are checked on the server after a sync as well as
 * locally through IsToSync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Evrelor.Models;
using Xunit;

namespace Evrelor.Tests
{
    public class QuotesInvoicesTests
    {
        /// <summary>
        /// Same sign-in path as the products tests, but the caller names the module and a row text
        /// to wait for, so the list is known to have loaded.
        /// </summary>
        static void OpenModule(AppHost app, ServerHost server, string module, string row)
        {
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("[InterventionsPage]");
            app.Do("up", "tap " + module);
            app.WaitFor(row);
        }

        static List<string> Rows(AppHost app)
        {
            return Regex.Matches(app.Screen, @"\] row: (.+)").Select(m => m.Groups[1].Value.Trim()).ToList();
        }

        /// <summary>
        /// Waits until the list shows as many rows, and gives them.
        /// </summary>
        static List<string> WaitForRows(AppHost app, int count)
        {
            // Polls every 100 ms until the row count matches or 10 s pass. On timeout it returns
            // whatever rows are on screen, leaving the failure to the caller's assertion.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (Rows(app).Count != count && watch.ElapsedMilliseconds < 10000)
            {
                System.Threading.Thread.Sleep(100);
            }
            return Rows(app);
        }

        /// <summary>
        /// The number of the first view of a kind after the row holding the text.
        /// </summary>
        static string After(AppHost app, string text, string kind)
        {
            // Finds the text, skips the rest of its line, then lazily skips whole lines until one
            // holds "[digits] " followed by the kind, so the nearest following view of that kind
            // wins. kind is inserted as a pattern, so callers escape special characters
            // themselves. With no match the group value is an empty string.
            return Regex.Match(app.Screen, Regex.Escape(text) + @"[^\n]*\n(?:[^\n]*\n)*?\s*\[(\d+)\] " + kind).Groups[1].Value;
        }

        /// <summary>
        /// The server's invoice and lines ("v" objects) of the app's invoice whose Guid is given.
        /// </summary>
        static (JsonElement Invoice, List<JsonElement> Lines) ServerInvoice(ServerHost server, Guid id)
        {
            var data = server.Get("/demo/api/get-invoices?login=tech1&password=secret1&method=1&last_sync=0");
            // Every list in the root object is flattened into one list. Each item has an "i" tag
            // ("inv" or "invl") and a "v" payload.
            var rows = JsonDocument.Parse(data).RootElement.EnumerateObject().SelectMany(list => list.Value.EnumerateArray()).ToList();
            // Single throws unless exactly one invoice carries the Guid as "k".
            var invoice = rows.Single(r => r.GetProperty("i").GetString() == "inv" && r.GetProperty("v").GetProperty("k").GetString() == id.ToString()).GetProperty("v");
            // A line belongs to the invoice when its "2" equals the invoice's "1". Lines the app
            // deleted are still found here, which one test relies on.
            var lines = rows.Where(r => r.GetProperty("i").GetString() == "invl" && r.GetProperty("v").GetProperty("2").GetInt32() == invoice.GetProperty("1").GetInt32())
                .Select(r => r.GetProperty("v")).ToList();
            return (invoice, lines);
        }

        [Fact]
        public void TheUsersQuotesAreListedSearchedAndOpenWithTheirLinesTotalsAndPdf()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // Rows give customer, address, number, date counted back from today, status, and
                // totals before and after tax: 463 × 1.2 = 555.6 and 110 × 1.2 = 132.
                OpenModule(app, server, "Quotes", "DEV-00003");
                // DEV-00002 is tech2's.
                Assert.Equal(new[]
                {
                    "Boulangerie Dupont | 12 rue de la Paix, 75002 Paris | DEV-00001 | " + DateTime.Today.AddDays(-3).ToString("dd/MM/yyyy") + " | Status Draft | 463€ | 555.6€",
                    "Mairie de Vincennes | 53 bis rue de Fontenay, 94300 Vincennes | DEV-00003 | " + DateTime.Today.AddDays(-10).ToString("dd/MM/yyyy") + " | Status InProgress | 110€ | 132€",
                }, Rows(app));
                Assert.Contains("picker \"Status\": Status InProgress", app.Screen);

                // "type 3" types into view 3, the search entry that "clear 3" empties later.
                app.Do("type 3 vincennes");
                // Waits for the filter to leave exactly one row rather than reading the screen
                // once.
                Assert.StartsWith("Mairie de Vincennes", WaitForRows(app, 1).Single());
                app.Do("tap DEV-00003");
                app.WaitFor("Quote detail [QuoteDetailPage]");
                var screen = app.Screen;
                // A title line, a product line and a comment line, then the totals.
                Assert.Contains("Mise aux normes\n", screen);
                // The product line shows 2 × 55 = 110 before tax, 22 VAT at 20% and 132 with tax.
                Assert.Contains("tap: Main d'œuvre (heure) | 2 x 55€ | Tax20% | Discount desc0% | Total ht | Vat | Discount | Total ttc | 110€ | 22€ | 0€ | 132€", screen);
                Assert.Contains("Intervention un samedi matin\n", screen);
                Assert.Contains("Total ht\n110€\nVat\n22€\nTotal ttc\n132€", screen);
                // This quote offers no Download, while DEV-00001 below does.
                Assert.DoesNotContain("Download", screen);

                app.Do("back", "clear 3");
                app.WaitFor("DEV-00001");
                app.Do("tap DEV-00001");
                app.WaitFor("toolbar \"Download\"");
                app.Do("tap Download");
                app.WaitFor("DEV-00001.pdf [MediaDetailPage]");
                // Download opens the PDF in the media page named after the quote number.
                app.WaitFor("pdf: 1 page(s)");
            }
        }

        [Fact]
        public void ANewQuoteWithAFreeLineAndAProductLineMovedUpIsSentAndGetsItsNumber()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenModule(app, server, "Quotes", "DEV-00003");
                // The products' sync is not in this build: the look-up lists this row.
                App.LocalDb.Insert(new Product { Id = Guid.NewGuid(), ServerId = 4, UserId = 11, Nom = "Main d'œuvre (heure)", Code = "MO-H", SellPuHt = 55, SellTxTax = 20, IsActif = 1 });

                app.Do("tap ic_add_white");
                app.WaitFor("New quote [NewQuotePage]");
                app.Do("tap Client");
                app.WaitFor("Garage Leroy");
                app.Do("tap Garage Leroy");
                app.WaitFor("entry \"Client\": Garage Leroy");

                // A free line: label, price and VAT typed.
                app.Do("tap Nouveau produit");
                app.WaitFor("[AddProductPage]");
                // Typing into views 3, 8 and 9 sets the label, price and VAT rate: 80 × 1.2 = 96.
                app.Do("type 3 Diagnostic", "type 8 80", "type 9 20");
                Assert.Contains("Total ttc\n96€", app.Screen);
                // Tapping the same button again adds the line and returns to the quote form, where
                // the line shows with quantity 1.
                app.Do("tap Nouveau produit");
                app.WaitFor("row: Diagnostic (1)");

                // A product line: the product and quantity picked in the look-up.
                app.Do("tap Nouveau produit", "tap Search existing product");
                app.WaitFor("[ProductLookUpPage]");
                app.Do("tap Main d'œuvre");
                app.Do("type Quantity 3", "tap Add");
                app.WaitFor("[AddProductPage]");
                // Once a product is picked from the look-up, the label entry holds its name and is
                // disabled. 3 × 55 = 165 before tax and 33 VAT.
                Assert.Contains("entry \"\": Main d'œuvre (heure) (disabled)", app.Screen);
                Assert.Contains("Total ht\n165€\nVat\n33€", app.Screen);
                app.Do("tap Nouveau produit");
                app.WaitFor("row: Main d'œuvre (heure) (3)");

                // Dragging the product line to position 1 puts it above the free line, and that
                // order is what the server later receives.
                app.Do("drag Main d'œuvre 1");
                Assert.Equal(new[] { "Main d'œuvre (heure) (3)", "Diagnostic (1)" }, Rows(app));
                // 80 + 165 = 245 before tax and 96 + 198 = 294 with tax.
                Assert.Contains("Total ttc 294€", app.Screen);
                app.Do("tap Save");
                app.WaitFor("[QuotesPage]");
                app.WaitFor("Garage Leroy | " + DateTime.Today.ToString("dd/MM/yyyy") + " | Status Draft | 245€ | 294€");
                // The new quote has no number before the sync, so it is found by its pre-tax
                // total.
                var quote = App.LocalDb.Table<Invoice>().Single(i => i.CachePtHt == 245);
                Assert.True(quote.IsToSync);

                app.Do("tap ic_sync_white.png");
                // The number DEV-00007 appears only after the server accepts the quote.
                app.WaitFor("Garage Leroy | DEV-00007 |");
                var (invoice, lines) = ServerInvoice(server, quote.Id);
                Assert.Equal("DEV-00007", invoice.GetProperty("3").GetString());
                Assert.Equal(1, invoice.GetProperty("4").GetInt32());
                Assert.Equal(4, invoice.GetProperty("5").GetInt32());
                Assert.Equal(294m, invoice.GetProperty("14").GetDecimal());
                // Sorting the server lines by property "14" gives the dragged order, with the
                // product line first.
                Assert.Equal(new[] { "Main d'œuvre (heure)", "Diagnostic" }, lines.OrderBy(l => l.GetProperty("14").GetInt32()).Select(l => l.GetProperty("4").GetString()));
                // The product line's "3" is 4, the ServerId given to the product inserted into the
                // local database above.
                Assert.Equal(4, lines.First(l => l.GetProperty("4").GetString() != "Diagnostic").GetProperty("3").GetInt32());
                Assert.False(App.LocalDb.Table<Invoice>().Single(i => i.Id == quote.Id).IsToSync);
            }
        }

        [Fact]
        public void AStatusPickedInTheListIsStoredAndSentAtTheSync()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenModule(app, server, "Quotes", "DEV-00001");
                // Picks through the picker found just below the DEV-00001 row.
                app.Do("pick " + After(app, "DEV-00001", "picker") + " Accepted");
                app.WaitFor("DEV-00001 | " + DateTime.Today.AddDays(-3).ToString("dd/MM/yyyy") + " | Status Accepted");
                var quote = App.LocalDb.Table<Invoice>().Single(i => i.InvoiceNumber == "DEV-00001");
                // Accepted is stored locally as 3 and reaches the server's property "11"
                // unchanged.
                Assert.Equal(3, quote.StatusNumber);
                Assert.True(quote.IsToSync);

                app.Do("tap ic_sync_white.png");
                app.WaitFor("[QuotesPage]");
                var watch = System.Diagnostics.Stopwatch.StartNew();
                // Same 10 s poll on IsToSync before reading the server.
                while (App.LocalDb.Table<Invoice>().Single(i => i.Id == quote.Id).IsToSync && watch.ElapsedMilliseconds < 10000)
                {
                    System.Threading.Thread.Sleep(100);
                }
                Assert.Equal(3, ServerInvoice(server, quote.Id).Invoice.GetProperty("11").GetInt32());
            }
        }

        [Fact]
        public void AnEditedQuoteLosesADeletedLineAtTheServer()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenModule(app, server, "Quotes", "DEV-00001");
                app.Do("tap DEV-00001", "tap Edit");
                app.WaitFor("Edit quote [NewQuotePage]");
                // The close icon under the product row removes that line. The parentheses are
                // escaped because After inserts kind as a pattern.
                app.Do("tap " + After(app, "row: Thermostat connecté (2)", "tap: \\(ic_close_black\\)"));
                Assert.Equal(new[] { "Main d'œuvre (heure) (3)" }, Rows(app));
                // Leaving asks first; "no" stays on the form.
                app.Do("back");
                app.WaitFor("ALERT");
                app.Do("answer No");
                // Saving after answering No keeps the edit. The remaining line gives 165 + 33 =
                // 198.
                app.Do("tap Save");
                app.WaitFor("Quote detail [QuoteDetailPage]");
                app.WaitFor("Total ht\n165€\nVat\n33€\nTotal ttc\n198€");
                Assert.DoesNotContain("Thermostat", app.Screen);

                app.Do("back", "tap ic_sync_white.png");
                var id = App.LocalDb.Table<Invoice>().Single(i => i.InvoiceNumber == "DEV-00001").Id;
                var watch = System.Diagnostics.Stopwatch.StartNew();
                while (App.LocalDb.Table<Invoice>().Single(i => i.Id == id).IsToSync && watch.ElapsedMilliseconds < 10000)
                {
                    System.Threading.Thread.Sleep(100);
                }
                var (invoice, lines) = ServerInvoice(server, id);
                Assert.Equal(198m, invoice.GetProperty("14").GetDecimal());
                // The server still returns the removed line for this invoice, with 0 in property
                // "15", while the invoice total drops to 198.
                Assert.Equal(0, lines.Single(l => l.GetProperty("4").GetString() == "Thermostat connecté").GetProperty("15").GetInt32());
            }
        }

        [Fact]
        public void AnInvoiceGeneratedFromAnInterventionIsListedWithTheUsersInvoicesAndNumberedAtTheSync()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("N° 501 - Entretien chaudière");
                app.Do("tap N° 501");
                app.WaitFor("[InterventionDetailPage]");
                // Finds the numeric id of the button on the line after the Generate invoice label.
                app.Do("tap " + Regex.Match(app.Screen, "\nGenerate invoice\n\\[(\\d+)\\] button").Groups[1].Value);
                app.WaitFor("Invoice detail [QuoteDetailPage]");
                // Its customer, site and product (named as the local product).
                var screen = app.Screen;
                Assert.Contains("Hôtel du Parc\n18 boulevard Haussmann, 75009 Paris\nStatus Draft", screen);
                Assert.Contains("tap: Filtre à air F7 | 1 x 24.5€", screen);
                // 24.5 plus 4.9 VAT at 20% gives 29.4.
                Assert.Contains("Total ht\n24.5€\nVat\n4.9€\nTotal ttc\n29.4€", screen);

                // Two backs leave the invoice and intervention details, then "up" opens the menu.
                app.Do("back", "back", "up", "tap Invoices");
                app.WaitFor("FAC-00003");
                var today = DateTime.Today.ToString("dd/MM/yyyy");
                // The new invoice has no number yet, so its row starts with the date. Rows run
                // from newest to oldest.
                Assert.Equal(new[]
                {
                    today + " | Hôtel du Parc | 18 boulevard Haussmann, 75009 Paris | 18 boulevard Haussmann, 75009 Paris | Status Draft | 24.5€ | 29.4€",
                    "FAC-00001 " + DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy") + " | Hôtel du Parc | 18 boulevard Haussmann, 75009 Paris | 18 boulevard Haussmann, 75009 Paris | Status Draft | 114.5€ | 137.4€",
                    "FAC-00003 " + DateTime.Today.AddDays(-5).ToString("dd/MM/yyyy") + " | Boulangerie Dupont | 12 rue de la Paix, 75002 Paris | 12 rue de la Paix, 75002 Paris | Status Paid | 64€ | 76.8€",
                }, Rows(app));

                app.Do("tap ic_sync_white.png");
                // The sync numbers the generated invoice FAC-00007.
                app.WaitFor("FAC-00007 " + today);
                var id = App.LocalDb.Table<Invoice>().Single(i => i.InvoiceNumber == "FAC-00007").Id;
                var (invoice, lines) = ServerInvoice(server, id);
                Assert.Equal(0, invoice.GetProperty("4").GetInt32());
                Assert.Equal(1, invoice.GetProperty("8").GetInt32());
                Assert.Equal(3, invoice.GetProperty("7").GetInt32());
                Assert.Equal("Filtre à air F7", lines.Single().GetProperty("4").GetString());
                Assert.Equal(1, lines.Single().GetProperty("3").GetInt32());
            }
        }

        [Fact]
        public void ALineWithNoLabelAndNoProductIsNotAdded()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenModule(app, server, "Quotes", "DEV-00001");
                app.Do("tap ic_add_white", "tap Nouveau produit");
                app.WaitFor("[AddProductPage]");
                // A price alone, with no label and no product: tapping add leaves the page open
                // instead of adding a line.
                app.Do("type 8 40", "tap Nouveau produit");
                Assert.Contains("[AddProductPage]", app.Screen);
                app.Do("tap Cancel");
                app.WaitFor("New quote [NewQuotePage]");
                // Cancel returns to a new quote with no lines.
                Assert.Empty(Rows(app));
            }
        }
    }
}
