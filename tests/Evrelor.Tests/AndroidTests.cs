/*
 * Checks the Android-only ways into the app: the home screen widget, the Android Auto screens,
 * notification taps and the gallery picker. Each test starts its own ServerHost and AppHost, signs
 * in through LoginTests, and then drives the rendered screen with text commands through
 * AppHost.Do. It reads the results back from AppHost.Screen. SignedIn, Rows and Id are shared
 * helpers. OpenGallery does not sign in: it subscribes to the "ImagesSelectedAndroid" message so
 * the tests can see which files the app sends to the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Interventions;
using Xamarin.Forms;
using Xunit;

namespace Evrelor.Tests
{
    public class AndroidTests
    {
        /// <summary>
        /// Waiting for the interventions page means no later command runs before sign-in has
        /// finished and the list page is showing. The defaults sign in the technician whose data
        /// most tests expect.
        /// </summary>
        static void SignedIn(AppHost app, ServerHost server, string user = "tech1", string password = "secret1")
        {
            LoginTests.SignIn(app, server, user, password);
            app.WaitFor("[InterventionsPage]");
        }

        /// <summary>
        /// Each list row renders with the "] row: " marker, so counting matches counts rows on the
        /// current screen. For example, two widget rows give 2. The bracket is escaped because it
        /// is a regex metacharacter.
        /// </summary>
        static int Rows(AppHost app) => Regex.Matches(app.Screen, "\\] row: ").Count;

        /// <summary>
        /// Reads every Intervention in App.LocalDb and returns the local Id of the one with the
        /// given Code, as text ready to go into a command. First throws if no row has that code, so
        /// call this only after sign-in has filled the database.
        /// </summary>
        static string Id(int code) => App.LocalDb.Table<Intervention>().ToList().First(i => i.Code == code).Id.ToString();

        [Fact]
        public void AfterASyncTheWidgetListsTodaysInterventionsAndARowOpensItsDetail()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server);
                // The "widget" command shows the phone's home screen together with the app's
                // widget.
                app.Do("widget");
                Assert.Contains("== Home screen ==", app.Screen);
                Assert.Contains("row: Normal | N° 501 Entretien chaudière | Hôtel du Parc | 18 boulevard Haussmann, 75009 Paris", app.Screen);
                Assert.Contains("row: Faible | N° 502 Dépannage four | Boulangerie Dupont | 12 rue de la Paix, 75002 Paris", app.Screen);
                // Exactly two rows proves the widget lists only today's interventions for this
                // user, with nothing extra.
                Assert.Equal(2, Rows(app));

                app.Do("tap N° 502");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 502 - Dépannage four", app.Screen);
                // Going back from a detail opened from the widget lands on the map view page, not
                // on the home screen.
                app.Do("back");
                Assert.Contains("[InterventionMapViewPage]", app.Screen);
            }
        }

        [Fact]
        public void ASyncReloadsTheWidgetAlreadyOnTheHomeScreen()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server);
                // The widget is shown first so that it is already on the home screen. The app is
                // then reopened from it, and an unassigned intervention is assigned through the
                // menu.
                app.Do("widget", "tap Evrelor", "up", "tap Unassigned Interventions", "tap Remplacement robinet", "tap Assign to me");
                app.WaitFor("ALERT Messages / The intervention is now assigned to you.");
                // The widget is not added again after the alert. A third row can only appear if
                // the assignment reloaded the widget already on the home screen.
                app.Do("answer OK", "widget");
                Assert.Contains("row: Normal | N° 513 Remplacement robinet | Boulangerie Dupont", app.Screen);
                Assert.Equal(3, Rows(app));
            }
        }

        [Fact]
        public void WithNothingForTodayTheWidgetShowsItsEmptyText()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // This account has nothing planned for today, so the widget falls back to its
                // empty text.
                SignedIn(app, server, "manager", "secret3");
                app.Do("widget");
                Assert.Contains("widget \"AppWidget\":\n  No intervention today", app.Screen);
                Assert.Equal(0, Rows(app));
            }
        }

        [Fact]
        public void AWidgetOnAPhoneJustStartedReadsTheDatabaseAndStartsTheApp()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server);
                // The phone restarts: the widget runs in the app's process before the app itself.
                app.Start(server.ApiRoot, home: true);
                // AppHost.Start cleared the static Settings fields and App.LocalDb, so these two
                // rows can only come from the database file left in DataDir.
                app.Do("widget");
                Assert.Equal(2, Rows(app));
                app.Do("tap N° 501");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 501 - Entretien chaudière", app.Screen);
            }
        }

        [Fact]
        public void AndroidAutoListsTodaysInterventionsAndTheDetailDialsAndNavigates()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server);
                // The "auto" command switches the screen to the Android Auto rendering.
                app.Do("auto");
                Assert.Contains("== Android Auto: Evrelor ==", app.Screen);
                // The Android Auto row format differs from the widget's. It has a double space
                // after the number and the customer's phone after a hyphen, which is empty here.
                // The address has no postcode.
                Assert.Contains("row: N° 501  - Entretien chaudière | Hôtel du Parc -  | 18 boulevard Haussmann, Paris", app.Screen);
                Assert.Contains("row: N° 502  - Dépannage four | Boulangerie Dupont - 06 12 00 00 01 | 12 rue de la Paix, Paris", app.Screen);
                Assert.Equal(2, Rows(app));

                app.Do("tap N° 502");
                Assert.Contains("== Android Auto: N° 502  - Dépannage four ==", app.Screen);
                Assert.Contains("Customer | Title: Boulangerie Dupont | Mobile phone: 06 12 00 00 01", app.Screen);
                // Dial opens a tel: URI with the phone exactly as it is displayed. Navigate opens
                // a geo:0,0?q= URI carrying the address text.
                app.Do("tap Dial");
                Assert.Contains("OPENED: tel:06 12 00 00 01", app.Screen);
                app.Do("tap Navigate");
                Assert.Contains("OPENED: geo:0,0?q=12 rue de la Paix, Paris", app.Screen);

                app.Do("back");
                Assert.Contains("== Android Auto: Evrelor ==", app.Screen);
                // Turning Android Auto off returns to the phone app's interventions page.
                app.Do("auto off");
                Assert.Contains("[InterventionsPage]", app.Screen);
            }
        }

        [Fact]
        public void TappingANotificationThatNamesAnInterventionOpensItsDetail()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignedIn(app, server);
                // The push payload carries the local database Id, not the intervention's code,
                // which is why Id is used.
                app.Do("notification push interventionId=" + Id(503));
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 503 - Installation climatisation", app.Screen);

                // A local notification carries the Id alone. The two backs leave the detail first,
                // so the wait on the title shows that the new detail opened.
                app.Do("back", "back", "notification local " + Id(502));
                app.WaitFor("N° 502 - Dépannage four");
                Assert.Contains("[InterventionDetailPage]", app.Screen);
            }
        }

        /// <summary>
        /// Starts on the workspace page without signing in and subscribes a fresh list that
        /// collects every file the app sends under "ImagesSelectedAndroid". The subscription key is
        /// the list itself. OpenGallery is called through DependencyService, and "settle" lets the
        /// screen update before the picker is checked. The returned list fills only once a choice
        /// is made.
        /// </summary>
        static List<CusFileData> OpenGallery(AppHost app, ServerHost server)
        {
            LoginTests.StartOnWorkspacePage(app, server);
            var received = new List<CusFileData>();
            MessagingCenter.Subscribe<App, List<CusFileData>>(received, "ImagesSelectedAndroid", (sender, files) => received.AddRange(files));
            // What the expense's photos button does below Android 13.
            DependencyService.Get<IMediaService>().OpenGallery();
            app.Do("settle");
            Assert.Contains("== Media select photos [Gallery] ==", app.Screen);
            return received;
        }

        [Fact]
        public void TwoPicturesPickedInTheGalleryBothReachTheCaller()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                var received = OpenGallery(app, server);
                var jpeg = Path.Combine(app.DataDir, "chantier.jpg");
                var png = Path.Combine(app.DataDir, "plan.png");
                // Two small files are written into the app's data folder so that their exact bytes
                // can be compared after the pick.
                File.WriteAllBytes(jpeg, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0x4A, 0x46, 0x49, 0x46, 0, 1, 0xFF, 0xD9 });
                File.WriteAllBytes(png, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0x0D, 0x49, 0x48, 0x44, 0x52 });

                // The "choose" command picks the paths given, separated by spaces, in the gallery.
                app.Do("choose " + jpeg + " " + png);
                // Names arrive in the order the files were chosen, and each file's DataArray
                // matches its bytes on disk.
                Assert.Equal(new[] { "chantier.jpg", "plan.png" }, received.Select(f => f.FileName));
                Assert.Equal(File.ReadAllBytes(jpeg), received[0].DataArray);
                Assert.Equal(File.ReadAllBytes(png), received[1].DataArray);
                // After the pick, the gallery closes and the workspace page is back.
                Assert.Contains("[WorkspaceURLPage]", app.Screen);
            }
        }

        [Fact]
        public void MoreThanFivePicturesShowAnErrorAndNoneArrives()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                var received = OpenGallery(app, server);
                // Six files are one more than the five the test name allows.
                var files = Enumerable.Range(1, 6).Select(i => Path.Combine(app.DataDir, "photo" + i + ".jpg")).ToList();
                files.ForEach(f => File.WriteAllBytes(f, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0x4A, 0x46, 0x49, 0x46, 0, 1, 0xFF, 0xD9 }));

                app.Do("choose " + string.Join(" ", files));
                // The error alert appears, and the subscriber list stays empty, so nothing was
                // sent for a rejected selection.
                Assert.Contains("ALERT Error / Select much photos [OK]", app.Screen);
                Assert.Empty(received);
                app.Do("answer OK");
                Assert.Contains("[WorkspaceURLPage]", app.Screen);
            }
        }
    }
}
