/*
 * Drives the equipment form end to end against a local ServerHost, then checks the local database
 * rows and the server's sync lists. Each test signs in, waits for the interventions page and
 * pushes the form over it with OpenForm. It then fills the form through the text commands of
 * AppHost.Do and waits on screen text before asserting. A saved row carries IsToSync until the
 * sync icon is tapped; after that it holds its server id, and Row finds the matching server row by
 * the app id stored under "k". Both hosts are disposed at the end of each test.
 */
using System;
using System.Linq;
using System.Text.Json;
using Evrelor.Constants;
using Evrelor.Models;
using Evrelor.ViewModels.Equipments;
using TinyMVVM;
using Xamarin.Forms;
using Xunit;

namespace Evrelor.Tests
{
    public class NewEquipmentTests
    {
        /// <summary>
        /// Opens the equipment form over the current page, new or for the given equipment.
        /// </summary>
        static void OpenForm(AppHost app, Equipment equipment = null)
        {
            // The cast assumes the main page is a NavigationPage whose top page is bound to a
            // TinyViewModel; any other shape throws InvalidCastException before anything is
            // pushed.
            var current = (TinyViewModel)((NavigationPage)Application.Current.MainPage).CurrentPage.BindingContext;
            // With no equipment, null parameters open an empty form; otherwise the equipment goes
            // under ContentKey.SELECTED_EQUIPMENT, which the form reads to prefill itself for
            // editing.
            current.CoreMethods.PushViewModel<NewEquipmentViewModel>(equipment == null ? null : new NavigationParameters { { ContentKey.SELECTED_EQUIPMENT, equipment } });
            // Waiting for the page marker keeps callers from typing into the previous page before
            // the form is shown.
            app.WaitFor("[NewEquipmentPage]");
        }

        [Fact]
        public void ANewEquipmentForACustomerIsSentByTheSyncAndGetsItsServerIdAndNumber()
        {
            // The nested usings dispose the app first, then the server it talks to.
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // The equipment saved below is expected to carry tech1's user id, 11.
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("[InterventionsPage]");
                OpenForm(app);
                // Title, code and category are plain fields; the customer is chosen through its
                // look-up page and shows in the "Client" entry once picked.
                app.Do("type Title Chaudière fioul De Dietrich", "type Code EQ-0100", "pick Category Chaudière");
                app.Do("tap Client", "tap Garage Leroy");
                app.WaitFor("entry \"Client\": Garage Leroy");
                // The site look-up lists the customer's sites only.
                app.Do("tap Site");
                app.WaitFor("40 rue de Paris");
                Assert.DoesNotContain("12 rue de la Paix", app.Screen);
                app.Do("tap 40 rue de Paris");
                app.WaitFor("entry \"Site\": 40 rue de Paris, 93100 Montreuil");
                // The toggle switches on the date control that the pick then fills; it lands in
                // DateInstall, and the untouched buy date stays null, as asserted below.
                app.Do("toggle 9", "pick date 2024-05-02", "type Numéro de série SN-100", "tap Save");
                app.WaitFor("[InterventionsPage]");

                // Before the sync the row has ServerId 0 and IsToSync set; its foreign keys are
                // the server ids of the picked items: category 1, customer 4, site 5.
                var equipment = App.LocalDb.Table<Equipment>().Single(e => e.Title == "Chaudière fioul De Dietrich");
                Assert.True(equipment.IsToSync);
                Assert.Equal(0, equipment.ServerId);
                Assert.Equal(11, equipment.UserId);
                Assert.Equal((1, 4, 5), (equipment.FkCategoryServerId, equipment.FkClientServerId, equipment.FkAddressServerId));
                Assert.Equal(new DateTime(2024, 5, 2), equipment.DateInstall);
                Assert.Null(equipment.DateBuy);
                // The serial number typed into the custom field is stored as its own UniteLink
                // row, pointing at the equipment's app id and flagged for sync on its own.
                var field = App.LocalDb.Table<UniteLink>().Single(l => l.FkLinkAppliId == equipment.Id);
                Assert.True(field.IsToSync);
                Assert.Equal("SN-100", field.UniteValue);

                app.Do("tap ic_sync_white.png");
                // The custom field values' engine runs after the equipment's, in the background.
                var fieldId = field.Id;
                // SpinUntil re-reads the row by id on each poll, because the object read earlier
                // is a snapshot; after 20000 ms it gives up and the assertions below fail instead.
                System.Threading.SpinWait.SpinUntil(() => !App.LocalDb.Table<UniteLink>().Single(l => l.Id == fieldId).IsToSync, 20000);
                equipment = App.LocalDb.Table<Equipment>().Single(e => e.Id == equipment.Id);
                // The server gave id 5, and the code number is expected to equal it; the field row
                // then points at that same server id through FkLinkServerId.
                Assert.Equal(5, equipment.ServerId);
                Assert.Equal(5, equipment.CodeId);
                Assert.False(equipment.IsToSync);
                field = App.LocalDb.Table<UniteLink>().Single(l => l.Id == field.Id);
                Assert.True(field.ServerId > 0);
                Assert.Equal(5, field.FkLinkServerId);
                Assert.False(field.IsToSync);

                // The server holds it with its customer, site, category and date (fields 3 to 8),
                // and the custom field's value on it.
                var row = Row(server.Get("/demo/api/get-equipements?login=tech1&password=secret1&method=1&last_sync=0"), equipment.Id);
                Assert.Equal(5, row.GetProperty("1").GetInt32());
                Assert.Equal("EQ-0100", row.GetProperty("3").GetString());
                Assert.Equal((1, 4, 5), (row.GetProperty("5").GetInt32(), row.GetProperty("6").GetInt32(), row.GetProperty("7").GetInt32()));
                Assert.StartsWith("2024-05-02", row.GetProperty("8").GetString());
                // Custom field values are read with page 1 and field=equipment; "2", "4" and "5"
                // hold field id 1, the equipment's server id 5 and the typed value.
                var value = Row(server.Get("/demo/api/get-custom-field-values?login=tech1&password=secret1&method=1&last_sync=0&page=1&field=equipment"), field.Id);
                Assert.Equal((1, 5, "SN-100"), (value.GetProperty("2").GetInt32(), value.GetProperty("4").GetInt32(), value.GetProperty("5").GetString()));
            }
        }

        [Fact]
        public void AnEditedEquipmentIsSavedForTheSyncAndLeavingTheFormAsksFirst()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("[InterventionsPage]");
                // The demo equipment with server id 2 is opened for editing, and its stored values
                // should prefill every field checked below.
                OpenForm(app, App.LocalDb.Table<Equipment>().Single(e => e.ServerId == 2));
                var screen = app.Screen;
                Assert.Contains("Équipement #2 [NewEquipmentPage]", screen);
                Assert.Contains("picker \"Category\": Climatisation", screen);
                Assert.Contains("entry \"Client\": Mairie de Vincennes", screen);
                Assert.Contains("entry \"Site\": 53 bis rue de Fontenay, 94300 Vincennes", screen);
                Assert.Contains("date: 01/06/2021", screen);
                // Its file, with the tile of the media page.
                Assert.Contains("tap: Unité extérieure", screen);

                // A changed title makes the form ask before going back; answering No leaves the
                // form open with the change still typed.
                app.Do("type Title Climatiseur Daikin salle des mariages", "back");
                Assert.Contains("ALERT Message title warning / Confirm leave edit without save [Yes] [No]", app.Screen);
                app.Do("answer No");
                Assert.Contains("[NewEquipmentPage]", app.Screen);
                // The toolbar's arrow asks too; leaving keeps the equipment as it was.
                app.Do("up", "answer Yes");
                app.WaitFor("[InterventionsPage]");
                var stored = App.LocalDb.Table<Equipment>().Single(e => e.ServerId == 2);
                Assert.Equal("Climatiseur Daikin salle du conseil", stored.Title);
                Assert.False(stored.IsToSync);

                OpenForm(app, stored);
                // The toggle and pick at element 11 set the buy date, while the install date and
                // the foreign keys come through unchanged.
                app.Do("type Title Climatiseur Daikin salle des mariages", "toggle 11", "pick 11 2021-05-20", "tap Save");
                app.WaitFor("[InterventionsPage]");
                stored = App.LocalDb.Table<Equipment>().Single(e => e.ServerId == 2);
                Assert.Equal("Climatiseur Daikin salle des mariages", stored.Title);
                // Value throws if either date is null, so both dates must be stored.
                Assert.Equal((new DateTime(2021, 6, 1), new DateTime(2021, 5, 20)), (stored.DateInstall.Value, stored.DateBuy.Value));
                Assert.Equal((2, 3, 4), (stored.FkCategoryServerId, stored.FkClientServerId, stored.FkAddressServerId));
                Assert.True(stored.IsToSync);
                // An untouched custom field is not stored.
                Assert.Empty(App.LocalDb.Table<UniteLink>().Where(l => l.FkLinkAppliId == stored.Id).ToList());

                app.Do("tap ic_sync_white.png");
                // Right after the tap the row is no longer flagged; on the server, column "4"
                // holds the title and "12" the buy date.
                Assert.False(App.LocalDb.Table<Equipment>().Single(e => e.ServerId == 2).IsToSync);
                var row = Row(server.Get("/demo/api/get-equipements?login=tech1&password=secret1&method=1&last_sync=0"), stored.Id);
                Assert.Equal("Climatiseur Daikin salle des mariages", row.GetProperty("4").GetString());
                Assert.StartsWith("2021-05-20", row.GetProperty("12").GetString());
            }
        }

        [Fact]
        public void TheFormNeedsATitleAndACustomerAndAnotherCustomerDropsTheSite()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("[InterventionsPage]");
                OpenForm(app);
                // A customer alone is not enough: saving without a title raises the alert, and
                // "answer OK" dismisses it.
                app.Do("tap Client", "tap Garage Leroy", "tap Save");
                Assert.Contains("The field \"Title\" is required.", app.Screen);
                app.Do("answer OK");
                app.Do("tap Site", "tap 40 rue de Paris");
                app.WaitFor("entry \"Site\": 40 rue de Paris");
                // The site stays with its own customer.
                app.Do("tap Client", "tap Hôtel du Parc");
                app.WaitFor("entry \"Client\": Hôtel du Parc");
                // An emptied site shows as the label followed directly by a newline.
                Assert.Contains("entry \"Site\": \n", app.Screen);

                // The count taken before proves the second, failed save adds no row.
                var before = App.LocalDb.Table<Equipment>().Count();
                // The first form is still open, since nothing saved or left it; OpenForm pushes a
                // second, empty one from its view model.
                OpenForm(app);
                app.Do("type Title Porte de garage", "tap Save");
                // With a title but no customer the customer alert shows, and the table count must
                // stay as it was.
                Assert.Contains("The field \"Client\" is required.", app.Screen);
                Assert.Equal(before, App.LocalDb.Table<Equipment>().Count());
            }
        }

        /// <summary>
        /// The "v" object of the sync row whose "k" is the given app id.
        /// </summary>
        static JsonElement Row(string data, Guid id)
        {
            // Every top-level list is flattened and each item's "v" object is checked. The "k"
            // string is compared with the Guid's default string form, and Single throws on no
            // match or on several, so a missing or duplicated row fails the test.
            return JsonDocument.Parse(data).RootElement.EnumerateObject()
                .SelectMany(list => list.Value.EnumerateArray())
                .Select(item => item.GetProperty("v"))
                .Single(v => v.TryGetProperty("k", out var k) && k.GetString() == id.ToString());
        }
    }
}
