/*
 * End-to-end tests for the Sites screens: each test starts a server host and an app host, signs in
 * as tech1, opens the Sites list, then drives the app with typed and tapped commands and waits for
 * text on its screen. Assertions check both the rendered screen and the Address rows in the app's
 * local database. The map link, the geocoded coordinates and the device position all come from the
 * Xamarin.Essentials classes here, so the tests steer them through the geocoding table and the
 * EVRELOR_LOCATION variable.
 */
using System;
using System.Linq;
using Evrelor.Models;
using Xunit;

namespace Evrelor.Tests
{
    public class AddressesTests
    {
        /// <summary>
        /// Waits first for the intervention list and then for a site row, so each test starts on a
        /// Sites list that has finished loading.
        /// </summary>
        static void OpenAddresses(AppHost app, ServerHost server)
        {
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("N° 501 - Entretien chaudière");
            app.Do("up", "tap Sites");
            app.WaitFor("#2006 Hôtel du Parc Lyon");
        }

        /// <summary>
        /// Single throws when no row or several rows have this street, so each lookup also proves
        /// the address was stored exactly once.
        /// </summary>
        static Address Stored(string street)
        {
            return App.LocalDb.Table<Address>().ToList().Single(a => a.Adresse == street);
        }

        [Fact]
        public void ALocatedAddressShowsItsCustomerAndInterventionsAndOpensInTheMapsApp()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenAddresses(app, server);
                app.Do("type 3 daumesnil");
                app.WaitFor("#2002 Boulangerie Dupont - Daumesnil");
                // The filter must hide the other sites; #2001 stands for one that does not match.
                Assert.DoesNotContain("#2001", app.Screen);

                app.Do("tap Daumesnil");
                app.WaitFor("#513 | Remplacement robinet");
                var screen = app.Screen;
                Assert.Contains("Site #2002 [AddressDetailPage]", screen);
                Assert.Contains("Longitude: 2.383", screen);
                Assert.Contains("Latitude: 48.844", screen);
                Assert.Contains("Title: Boulangerie Dupont", screen);
                Assert.Contains("Email: contact@boulangerie-dupont.example", screen);

                app.Do("tap Open map");
                // Map.OpenAsync builds this geo link from the site's coordinates and name, and
                // Launcher records it, which is why it shows as OPENED.
                Assert.Contains("OPENED: geo:48.844,2.383?q=48.844,2.383(Boulangerie Dupont - Daumesnil)", app.Screen);

                app.Do("tap Remplacement robinet");
                app.WaitFor("N° 513 - Remplacement robinet");
            }
        }

        [Fact]
        public void EditingThePhoneKeepsTheStoredCoordinates()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenAddresses(app, server);
                app.Do("tap 12 rue de la Paix", "tap ic_edit_white.png");
                app.WaitFor("[NewAddressPage]");
                Assert.Contains("entry \"Longitude\": 2.3314", app.Screen);

                app.Do("type Phone 01 42 99 99 99", "tap Save");
                app.WaitFor("Phone: 01 42 99 99 99");
                Assert.Contains("[AddressDetailPage]", app.Screen);
                Assert.Contains("Latitude: 48.8686", app.Screen);
                var stored = Stored("12 rue de la Paix");
                // Exact double equality: saving a phone change must write back the very
                // coordinates already stored, and IsToSync flags the row for the next sync.
                Assert.Equal(48.8686, stored.Latitude);
                Assert.Equal(2.3314, stored.Longitude);
                Assert.True(stored.IsToSync);
            }
        }

        [Fact]
        public void ANewAddressWithoutACustomerIsRefused()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenAddresses(app, server);
                app.Do("tap ic_add_white", "type Site 8 rue de Rivoli", "tap Save");
                app.WaitFor("ALERT / Le champ \"Client\" est obligatoire");
                app.Do("answer OK");
                Assert.Contains("Nouveau site [NewAddressPage]", app.Screen);
                // A refused save must leave no row behind, not just show the alert.
                Assert.DoesNotContain(App.LocalDb.Table<Address>().ToList(), a => a.Adresse == "8 rue de Rivoli");
            }
        }

        [Fact]
        public void ANewAddressForACustomerPickedInTheLookUpIsSavedFoundAndSent()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenAddresses(app, server);
                app.Do("tap ic_add_white", "tap Client (*)");
                app.WaitFor("#1004 Garage Leroy");
                app.Do("type Search garage");
                app.WaitFor("Garage Leroy");
                Assert.DoesNotContain("Boulangerie Dupont", app.Screen);
                app.Do("tap Garage Leroy");
                Assert.Contains("entry \"Client (*)\": Garage Leroy", app.Screen);

                // The stand-in geocoder knows this street.
                app.Do("type Site 8 rue de Rivoli", "type Code postal 75004", "type Code ville Paris", "tap Find this address");
                // The entered address words contain the table's street, postal code and town, so
                // that row scores 2+1+1=4 and ranks above the Paris centre row, which scores 1.
                Assert.Contains("entry \"Latitude\": 48.8556", app.Screen);
                app.Do("tap Save");
                app.WaitFor("[AddressesPage]");
                app.Do("type 3 rivoli");
                app.WaitFor("8 rue de Rivoli 75004 Paris");
                Assert.DoesNotContain("#2001", app.Screen);
                var stored = Stored("8 rue de Rivoli");
                Assert.Equal(4, stored.FkClientServerId);
                Assert.True(stored.IsToSync);

                // The next sync sends it; the server numbers it.
                app.Do("tap ic_sync_white.png");
                // Once synced, the list shows the number the server gave the new site, and the
                // server's data feed includes it.
                app.WaitFor("#2007  8 rue de Rivoli");
                Assert.Contains("8 rue de Rivoli", server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0"));
                Assert.False(Stored("8 rue de Rivoli").IsToSync);
            }
        }

        [Fact]
        public void FindMeTakesTheDevicesPositionAndResetClearsIt()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenAddresses(app, server);
                app.Do("tap ic_add_white", "tap Find me");
                // With EVRELOR_LOCATION unset, Location.FromDevice returns null, so the app alerts
                // and the latitude stays at 0.
                app.WaitFor("ALERT Error / Unable to get location!");
                app.Do("answer OK");
                Assert.Contains("entry \"Latitude\": 0", app.Screen);

                // Environment variables are process-wide, so the finally block clears this one
                // even when an assertion fails, keeping other tests without a device position.
                Environment.SetEnvironmentVariable("EVRELOR_LOCATION", "45.75,4.85");
                try
                {
                    app.Do("tap Find me");
                    Assert.Contains("entry \"Latitude\": 45.75", app.Screen);
                    Assert.Contains("entry \"Longitude\": 4.85", app.Screen);
                    // The close icon resets the coordinates to 0.
                    app.Do("tap ic_close_black");
                    Assert.Contains("entry \"Latitude\": 0", app.Screen);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("EVRELOR_LOCATION", null);
                }
            }
        }
    }
}
