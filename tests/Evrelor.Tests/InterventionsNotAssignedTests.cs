/*
 * Tests for the unassigned interventions page reached from the menu: what it lists, how it pages,
 * and taking an intervention with "Assign to me". OpenUnassigned signs tech1 in, opens the menu
 * with "up" and taps the entry, and RowCount counts "row" controls in the dump. One test calls
 * InterventionService.GetInterventionsNotAssigned directly to check paging by offset and size. The
 * other tests assign through the detail page, including the case where another user took the
 * intervention first through the server's API.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Evrelor.Services;
using Xunit;

namespace Evrelor.Tests
{
    public class InterventionsNotAssignedTests
    {
        static void OpenUnassigned(AppHost app, ServerHost server)
        {
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("[InterventionsPage]");
            // "up" opens the menu, which holds the unassigned entry.
            app.Do("up", "tap Unassigned Interventions");
            app.WaitFor("[InterventionsNotAssignedPage]");
        }

        static int RowCount(AppHost app)
        {
            return Regex.Matches(app.Screen, @"\] row: ").Count;
        }

        [Fact]
        public void TheMenuOpensTheInterventionsNobodyIsAssignedToAndARowOpensItsDetail()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenUnassigned(app, server);
                var screen = app.Screen;
                Assert.Contains("Unassigned Interventions [InterventionsNotAssignedPage]", screen);
                // Each row reads "priority | name | customer | address".
                Assert.Contains("row: Normal | Remplacement robinet | Boulangerie Dupont | 5 avenue Daumesnil, 75012 Paris", screen);
                Assert.Contains("row: Faible | Diagnostic fuite | Boulangerie Dupont", screen);
                Assert.Contains("row: Urgent | Devis sur place | Garage Leroy", screen);
                // The users' own interventions are not listed, and every day shows at once.
                Assert.DoesNotContain("Dépannage four", screen);
                // No "date:" headers show, so the rows are not grouped by day.
                Assert.DoesNotContain("date:", screen);

                // "refresh" fetches again; 515, with priority Immédiat, shows only after it.
                app.Do("refresh");
                Assert.Contains("Immédiat | Fuite toiture", app.Screen);
                app.Do("tap Fuite toiture");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 515 - Fuite toiture", app.Screen);
                // An unassigned intervention's detail offers the "Assign to me" button.
                Assert.Contains("button \"Assign to me\"", app.Screen);
            }
        }

        [Fact]
        public void ScrollingToTheEndLoadsTheNextPage()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenUnassigned(app, server);
                // Ten rows a page: the last two come with the second page, each once.
                app.WaitFor("Révision porte automatique");
                Assert.Contains("Nettoyage VMC", app.Screen);
                Assert.Equal(12, RowCount(app));
                var service = new InterventionService();
                // Called with null, 0 and 10, the service returns 10 items; with null, 10 and 10
                // it returns the remaining two, in this order.
                Assert.Equal(10, service.GetInterventionsNotAssigned(null, 0, 10).Result.Count);
                Assert.Equal(new[] { "Nettoyage VMC", "Révision porte automatique" }, service.GetInterventionsNotAssigned(null, 10, 10).Result.Select(i => i.Nom));
            }
        }

        [Fact]
        public void TakingOneMakesItTheUsersAfterTheSyncAndTheBadgeGoesDown()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenUnassigned(app, server);
                // The success alert must be answered before the page can be used; the assign
                // button is then gone.
                app.Do("tap Fuite toiture", "tap Assign to me");
                app.WaitFor("ALERT Messages / The intervention is now assigned to you.");
                app.Do("answer OK");
                Assert.DoesNotContain("Assign to me", app.Screen);

                app.Do("back");
                // Back on the list the taken row is gone, leaving 11 rows, and the menu badge
                // shows the same 11.
                Assert.DoesNotContain("Fuite toiture", app.Screen);
                Assert.Equal(11, RowCount(app));
                app.Do("up");
                Assert.Contains("row: Unassigned Interventions | 11", app.Screen);
                // 515 is planned for tomorrow.
                app.Do("tap Interventions", "tap 7");
                app.WaitFor("N° 515 - Fuite toiture");
            }
        }

        [Fact]
        public void TakingOneAnotherUserTookMeanwhileShowsItIsAlreadyAssigned()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenUnassigned(app, server);
                // tech2 takes server id 16 through the API before tech1 taps. The app answers with
                // the error alert and stays on the detail page.
                server.Get("/demo/api/set-intervention-assignation?login=tech2&password=secret2&id=16");
                app.Do("tap Entretien climatisation", "tap Assign to me");
                app.WaitFor("ALERT Error / This intervention is already assigned to another user.");
                app.Do("answer OK");
                Assert.Contains("[InterventionDetailPage]", app.Screen);
            }
        }
    }
}
