/*
 * Tests for the issues list ("Tickets"), the issue detail, replies and the new issue form.
 * OpenIssues signs tech1 in and opens the list from the menu. Rows returns the text of each "row"
 * control in screen order, and ServerRows reads get-issues from the server and returns each item's
 * "v" object as JSON text for substring checks. Some tests reach into the current page's view
 * model to call what the UI or a look-up would call. They then check App.LocalDb and, after a
 * sync, the server.
 */
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Evrelor.Models;
using Evrelor.ViewModels.Issues;
using Xamarin.Forms;
using Xunit;

namespace Evrelor.Tests
{
    public class IssuesTests
    {
        static void OpenIssues(AppHost app, ServerHost server)
        {
            LoginTests.SignIn(app, server, "tech1", "secret1");
            app.WaitFor("[InterventionsPage]");
            app.Do("up", "tap Tickets");
            app.WaitFor("[IssuesPage]");
        }

        static string[] Rows(AppHost app)
        {
            // Captures the text after "] row: " up to the end of its line, trimmed.
            return Regex.Matches(app.Screen, @"\] row: (.+)").Select(m => m.Groups[1].Value.Trim()).ToArray();
        }

        /// <summary>
        /// The server's rows of that list (get-issues), as text.
        /// </summary>
        static string[] ServerRows(ServerHost server, string list)
        {
            var data = server.Get("/demo/api/get-issues?login=tech1&password=secret1&method=1&last_sync=0");
            // GetProperty throws if the response has no list with that name, for example
            // "issue_replies".
            return JsonDocument.Parse(data).RootElement.GetProperty(list).EnumerateArray().Select(item => item.GetProperty("v").ToString()).ToArray();
        }

        [Fact]
        public void TheOpenIssuesAreListedThenTheClosedOnes()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenIssues(app, server);
                var rows = Rows(app);
                // The open tab lists two issues, 4 before 1, with customer and address.
                Assert.Equal(2, rows.Length);
                Assert.StartsWith("N° 4 - Radiateur froid chambre 12 | Hôtel du Parc | 2 quai de Saône, 69001 Lyon |", rows[0]);
                Assert.StartsWith("N° 1 - Fuite sous l'évier | Boulangerie Dupont | 12 rue de la Paix, 75002 Paris |", rows[1]);
                // Another technician's issue is not listed.
                Assert.DoesNotContain("Bruit climatisation", app.Screen);

                // The sort icon reverses the order, which puts 1 first.
                app.Do("tap ic_sort_white.png");
                Assert.StartsWith("N° 1 - Fuite sous l'évier", Rows(app)[0]);

                // The closed tab holds one issue, 3.
                app.Do("tap Ticket closed");
                rows = Rows(app);
                Assert.Single(rows);
                Assert.StartsWith("N° 3 - Porte bloquée | Garage Leroy | 40 rue de Paris, 93100 Montreuil |", rows[0]);
            }
        }

        [Fact]
        public void AnOpenIssueShowsItsCustomerSiteEquipmentCustomFieldRepliesAndFile()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenIssues(app, server);
                app.Do("tap Fuite sous l'évier");
                app.WaitFor("Ticket #1 [IssueDetailPage]");
                var screen = app.Screen;
                Assert.Contains("Eau au sol du laboratoire chaque matin.", screen);
                Assert.Contains("contact@boulangerie-dupont.example", screen);
                Assert.Contains("Address: 12 rue de la Paix, 75002 Paris", screen);
                Assert.Contains("tap: Four à sole Bongard", screen);
                Assert.Contains("Urgence | : | Haute", screen);
                // Replies read "author - date time | message", in order; \S+ lets the date take
                // any form without spaces.
                Assert.Matches(@"Thomas Martin - \S+ 09:00 \| Passage prévu demain matin\.\n.*Marc Dupont - \S+ 09:30 \| Merci, je serai présent dès 7h\.", screen);
                Assert.Contains("tap: Fuite sous l'évier", screen);

                // "Open map" opens a geo: URI with the site's coordinates.
                app.Do("tap Open map");
                Assert.Contains("OPENED: geo:48.8686,2.3314", app.Screen);
            }
        }

        [Fact]
        public void AReplyShowsAmongTheRepliesAndTheSyncSendsIt()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenIssues(app, server);
                app.Do("tap Fuite sous l'évier");
                app.WaitFor("[IssueDetailPage]");
                // The page's messages registered again (as a second InitAsync does) still run once.
                var detail = (IssueDetailViewModel)((NavigationPage)Application.Current.MainPage).CurrentPage.BindingContext;
                detail.InitAsync(new TinyMVVM.NavigationParameters { { Constants.ContentKey.SELECTED_ISSUE, detail.Issue } });
                app.Do("tap Add a reply");
                app.WaitFor("[AddReplyPage]");
                app.Do("type Detail Je passe demain à 8h.", "tap Ajouter");
                app.WaitFor("[IssueDetailPage]");
                // The new reply shows after the existing ones.
                Assert.Matches(@"Merci, je serai présent dès 7h\.\n.*Thomas Martin - .* \| Je passe demain à 8h\.", app.Screen);
                // The reply is stored locally, flagged IsToSync and linked to the issue's server
                // id 1.
                var reply = App.LocalDb.Table<IssueReply>().Single(r => r.Message == "Je passe demain à 8h.");
                Assert.True(reply.IsToSync);
                Assert.Equal(1, reply.FkIssueServerId);

                // After the sync, the flag is cleared and the server's id 4 is written back. The
                // server row's "k" holds the local Id, which ties the two rows together.
                app.Do("back", "tap ic_sync_white.png");
                reply = App.LocalDb.Table<IssueReply>().Single(r => r.Message == "Je passe demain à 8h.");
                Assert.False(reply.IsToSync);
                Assert.Equal(4, reply.ServerId);
                var row = ServerRows(server, "issue_replies").Single(r => r.Contains("Je passe demain"));
                Assert.Contains("\"1\":4,\"2\":1,\"3\":11,\"4\":\"Thomas Martin\"", row);
                Assert.Contains("\"k\":\"" + reply.Id + "\"", row);
            }
        }

        [Fact]
        public void AnEmptyReplyClosesThePageAndAddsNothing()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenIssues(app, server);
                // Tapping Ajouter with an empty text returns to the detail; both the screen and
                // the table still have two replies.
                app.Do("tap Fuite sous l'évier", "tap Add a reply", "tap Ajouter");
                app.WaitFor("[IssueDetailPage]");
                Assert.Equal(2, Regex.Matches(app.Screen, @" - \S+ \S+ \| ").Count);
                Assert.Equal(2, App.LocalDb.Table<IssueReply>().Count(r => r.FkIssueServerId == 1));
            }
        }

        [Fact]
        public void ANewIssueWithAnEquipmentIsSentByTheSyncAndComesBackWithItsNumber()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenIssues(app, server);
                app.Do("tap ic_add_white");
                app.WaitFor("Nouveau ticket [NewIssuePage]");
                // The title is typed, the client is chosen from its list and "Haute" is picked for
                // the Urgence custom field.
                app.Do("type Title Chaudière en panne", "tap Client", "tap Boulangerie Dupont", "pick Urgence Haute");
                // The branch picker has no label of its own, so its number is found by its title
                // text.
                var branch = Regex.Match(app.Screen, @"\[(\d+)\] picker ""Picker title select""").Groups[1].Value;
                app.Do("pick " + branch + " Agence Lyon");
                // The equipment look-up lands with the equipment module: the form gets the
                // equipment as the look-up would hand it over.
                var form = (NewIssueViewModel)((NavigationPage)Application.Current.MainPage).CurrentPage.BindingContext;
                var equipments = App.LocalDb.Table<Equipment>().ToList();
                form.AddEquipment(equipments.Single(e => e.Code == "EQ-0003"));
                form.AddEquipment(equipments.Single(e => e.Code == "EQ-0001"));
                app.WaitFor("Chaudière gaz Viessmann Vitodens");
                Assert.Contains("Four à sole Bongard", app.Screen);
                // The cross after an equipment removes it.
                var cross = Regex.Match(app.Screen, @"Chaudière gaz Viessmann Vitodens\n\s*\[(\d+)\] imagebutton ""ico_cross_close""").Groups[1].Value;
                app.Do("tap " + cross);
                Assert.DoesNotContain("Chaudière gaz Viessmann Vitodens", app.Screen);

                // Save returns to the list, where the row has no number yet. The issue is stored
                // with ServerId 0, client server id 1 and branch server id 2, and its equipment
                // link is also flagged to sync.
                app.Do("tap Save");
                app.WaitFor("[IssuesPage]");
                Assert.Contains("row: Chaudière en panne | Boulangerie Dupont |", app.Screen);
                var issue = App.LocalDb.Table<Issue>().Single(i => i.Title == "Chaudière en panne");
                Assert.True(issue.IsToSync);
                Assert.Equal((0, 1, 2), (issue.ServerId, issue.FkClientServerId, issue.FkFilialeServerId));
                var link = App.LocalDb.Table<LinkIssueEquipment>().Single(l => l.FkIssueAppliId == issue.Id);
                Assert.True(link.IsToSync);

                // The sync brings back 5 as both ServerId and CodeId and clears the flag. The
                // server then holds the single link row and the custom field value for issue 5.
                app.Do("tap ic_sync_white.png");
                app.WaitFor("row: N° 5 - Chaudière en panne");
                issue = App.LocalDb.Table<Issue>().Single(i => i.Id == issue.Id);
                Assert.Equal((5, 5, false), (issue.ServerId, issue.CodeId, issue.IsToSync));
                Assert.Contains(ServerRows(server, "issues"), r => r.Contains("\"1\":5,\"2\":5,\"3\":\"Chaudière en panne\""));
                Assert.Contains(ServerRows(server, "link_issue_equipments"), r => r.Contains("\"2\":3,\"3\":5"));
                var field = server.Get("/demo/api/get-custom-field-values?login=tech1&password=secret1&method=1&last_sync=0&page=1&field=issue");
                Assert.Contains("\"3\":\"issue\",\"4\":5,\"5\":\"3\",\"6\":\"Haute\"", field);

                // Reopening the issue shows the equipment and the custom field from the synced
                // data.
                app.Do("tap N° 5 - Chaudière en panne");
                app.WaitFor("Ticket #5 [IssueDetailPage]");
                Assert.Contains("tap: Four à sole Bongard", app.Screen);
                Assert.Contains("Urgence | : | Haute", app.Screen);
            }
        }

        [Fact]
        public void LeavingTheNewIssueAsksFirst()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenIssues(app, server);
                // Going back with a typed title asks Yes or No. No keeps the form and its text.
                app.Do("tap ic_add_white", "type Title Porte", "back");
                Assert.Contains("[Yes] [No]", app.Screen);
                app.Do("answer No");
                Assert.Contains("entry \"Title\": Porte", app.Screen);
                // "up" asks again; Yes leaves the form, and no issue with that title is stored.
                app.Do("up", "answer Yes");
                app.WaitFor("[IssuesPage]");
                Assert.Equal(0, App.LocalDb.Table<Issue>().Count(i => i.Title == "Porte"));
            }
        }
    }
}
