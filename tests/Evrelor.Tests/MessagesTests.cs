/*
 * Tests the messages module on the seeded conversations. They cover the list order, replies, new
 * messages to another user, the alerts for missing fields, attachments, and the links and pictures
 * inside a thread. OpenMessages signs in and opens the Messages page, and Lines pulls the texts of
 * one kind of screen element. WaitUntilSent polls the local database until a message is no longer
 * flagged for upload, because the upload finishes after the send tap returns. The server's state
 * is then read through its API, often as the other user, to prove what was sent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Evrelor.Models;
using Xunit;

namespace Evrelor.Tests
{
    public class MessagesTests
    {
        /// <summary>
        /// Signs in as the first technician unless another account is given.
        /// </summary>
        static void OpenMessages(AppHost app, ServerHost server, string user = "tech1", string password = "secret1")
        {
            LoginTests.SignIn(app, server, user, password);
            app.WaitFor("[InterventionsPage]");
            app.Do("up", "tap Messages");
            app.WaitFor("[MessagesPage]");
        }

        static string[] Lines(AppHost app, string kind)
        {
            // The kind is a screen element type such as "row" or "tap". The rest of each matching
            // line is returned, trimmed.
            return Regex.Matches(app.Screen, @"\] " + kind + ": (.+)").Select(m => m.Groups[1].Value.Trim()).ToArray();
        }

        /// <summary>
        /// Waits until the message with that text went to the server.
        /// </summary>
        static Message WaitUntilSent(string content)
        {
            // Polls every 100 ms for at most 10 s. Single throws if no message, or more than one,
            // has that text, and the final assert fails if the time runs out.
            var watch = Stopwatch.StartNew();
            while (App.LocalDb.Table<Message>().ToList().Single(m => m.Content == content).IsToSync && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(100);
            }
            var message = App.LocalDb.Table<Message>().ToList().Single(m => m.Content == content);
            Assert.False(message.IsToSync);
            return message;
        }

        /// <summary>
        /// Formatted dd/MM/yyyy, the form the list rows show.
        /// </summary>
        static string Yesterday => DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy");

        [Fact]
        public void TheDemoConversationsAreListedLatestFirstWithTheirLastMessage()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenMessages(app, server);
                // The seeded conversations must be listed latest first, each with its last
                // message.
                Assert.Equal(new[]
                {
                    "Claire Petit | " + Yesterday + " | Pense à envoyer tes notes de frais.",
                    "Julie Bernard | " + Yesterday + " | La notice et la plaque du four : https://www.example.com/notices/four-bongard.pdf",
                }, Lines(app, "row"));
            }
        }

        [Fact]
        public void AReplyShowsAtTheEndOfTheThreadAndGoesToTheServer()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenMessages(app, server);
                app.Do("tap Julie Bernard");
                app.WaitFor("Julie Bernard [MessageDetailPage]");
                // The first two tap lines are the two oldest messages of the thread, in order.
                Assert.Equal("Julie Bernard | Peux-tu prendre le diagnostic fuite demain ?", Lines(app, "tap")[0]);
                Assert.Equal("Thomas Martin | Oui, je m'en occupe.", Lines(app, "tap")[1]);

                app.Do("type 7 Bien reçu, merci.", "tap ic_send_white");
                // Keeping only lines with " | " leaves the message lines and drops plain element
                // taps; the reply must make a fourth message.
                var thread = Lines(app, "tap").Where(l => l.Contains(" | ")).ToArray();
                Assert.Equal(4, thread.Length);
                Assert.Equal("Thomas Martin | Bien reçu, merci.", thread.Last());
                // The reply editor must be cleared after sending.
                Assert.Contains("editor \"\": \n", app.Screen);

                var sent = WaitUntilSent("Bien reçu, merci.");
                // Reads the messages as the other user, so the reply must have reached the server.
                var messages = server.Get("/demo/api/get-messages?login=tech2&password=secret2&method=1&last_sync=0");
                // The server's copy must carry the server id that the app stored locally for the
                // message.
                Assert.Contains("{\"1\":" + sent.ServerId + ",\"2\":11,\"3\":12,\"4\":\"Bien reçu, merci.\"", messages);

                app.Do("back");
                // The list row must change to today's date and the reply's text.
                Assert.Contains("row: Julie Bernard | " + DateTime.Today.ToString("dd/MM/yyyy") + " | Bien reçu, merci.", app.Screen);
            }
        }

        [Fact]
        public void ANewMessageToAnotherUserIsThereWhenThatUserSignsIn()
        {
            // A single server outlives both app hosts, so the second app sees what the first one
            // sent.
            using (var server = new ServerHost())
            {
                using (var app = new AppHost())
                {
                    OpenMessages(app, server);
                    app.Do("tap ic_add_white");
                    app.WaitFor("New message [NewMessagePage]");
                    app.Do("type 3 Astreinte", "tap ic_add_circle_outline_black");
                    app.WaitFor("[UserLookUpPage]");
                    app.Do("tap Julie Bernard");
                    Assert.Contains("entry \"\": Julie Bernard", app.Screen);
                    app.Do("type 6 Je suis d'astreinte ce week-end.", "tap ic_send_white");
                    app.WaitFor("[MessagesPage]");
                    WaitUntilSent("Je suis d'astreinte ce week-end.");
                }
                Assert.Contains("\"4\":\"Je suis d'astreinte ce week-end.\"", server.Get("/demo/api/get-messages?login=tech2&password=secret2&method=1&last_sync=0"));
                Assert.Contains("\"9\":\"Astreinte\"", server.Get("/demo/api/get-messages?login=tech2&password=secret2&method=1&last_sync=0"));

                // A second app host signs in as the recipient and must show the new conversation
                // at once.
                using (var app = new AppHost())
                {
                    OpenMessages(app, server, "tech2", "secret2");
                    Assert.Contains("row: Thomas Martin | " + DateTime.Today.ToString("dd/MM/yyyy") + " | Je suis d'astreinte ce week-end.", app.Screen);
                    app.Do("tap Thomas Martin");
                    app.WaitFor("Thomas Martin [MessageDetailPage]");
                    Assert.Equal("Thomas Martin | Je suis d'astreinte ce week-end.", Lines(app, "tap").Last(l => l.Contains(" | ")));
                }
            }
        }

        [Fact]
        public void AMessageWithoutTextIsNotSent()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenMessages(app, server);
                // The content typed is only spaces, and the app must refuse it as empty.
                app.Do("tap Claire Petit", "type 3 \"  \"", "tap ic_send_white");
                Assert.Contains("ALERT Messages / The content is empty. [OK]", app.Screen);
                app.Do("answer OK");
                // The refused message must not be stored: the count stays at the seeded 4, and the
                // thread keeps its single message.
                Assert.Equal(4, App.LocalDb.Table<Message>().Count());
                Assert.Single(Lines(app, "tap"), l => l.Contains(" | "));
            }
        }

        /// <summary>
        /// Each case leaves out one field and expects the alert for that field; the app must stay
        /// on the new-message page and store nothing.
        /// </summary>
        [Theory]
        [InlineData("", "", "Hello", "The title is empty.")]
        [InlineData("Planning", "", "Hello", "Choose a user to send to.")]
        [InlineData("Planning", "Claire Petit", "", "The content is empty.")]
        public void ANewMessageNeedsATitleARecipientAndText(string title, string recipient, string text, string alert)
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenMessages(app, server);
                app.Do("tap ic_add_white", "type 3 " + title, "type 6 " + text);
                if (recipient != "")
                {
                    app.Do("tap ic_add_circle_outline_black", "tap " + recipient);
                }
                app.Do("tap ic_send_white");
                Assert.Contains("ALERT Messages / " + alert + " [OK]", app.Screen);
                app.Do("answer OK");
                Assert.Contains("[NewMessagePage]", app.Screen);
                Assert.Equal(4, App.LocalDb.Table<Message>().Count());
            }
        }

        [Fact]
        public void AFileGoesWithTheReplyUnlessTakenOffBeforeSending()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // Both files are written into the data directory before sign-in, so that they can
                // be picked later.
                var quote = Path.Combine(app.DataDir, "devis.pdf");
                var photo = Path.Combine(app.DataDir, "fuite.png");
                Directory.CreateDirectory(app.DataDir);
                File.WriteAllText(quote, "%PDF-1.4 devis");
                File.WriteAllText(photo, "photo de la fuite");
                OpenMessages(app, server);
                app.Do("tap Julie Bernard", "type 7 Le devis.");
                // "pickfile" sets the file that the next attachment tap adds; this adds both files
                // in turn.
                app.Do("pickfile " + quote, "tap ic_attachment", "pickfile " + photo, "tap ic_attachment");
                Assert.Contains("tap: devis.pdf", app.Screen);
                // One remove icon must show for each attachment.
                Assert.Equal(2, Lines(app, "tap").Count(l => l == "(ic_remove)"));
                // Tapping ic_remove takes off the first attachment, devis.pdf, which must then
                // leave the screen.
                app.Do("tap ic_remove");
                Assert.DoesNotContain("tap: devis.pdf", app.Screen);
                app.Do("tap ic_send_white");

                var sent = WaitUntilSent("Le devis.");
                // The MediaLink ties the media to the message through its local id and, once
                // synced, through the message's server id.
                var link = App.LocalDb.Table<MediaLink>().ToList().Single(l => l.FkColumnAppliId == sent.Id);
                Assert.Equal(sent.ServerId, link.FkColumnServerId);
                var media = App.LocalDb.Table<Media>().ToList().Single(m => m.Id == link.FkMediaAppliId);
                Assert.Equal("fuite.png", media.FileName);
                Assert.Equal("image/png", media.FileMime);
                // The server must hold the attached file's exact content.
                Assert.Equal("photo de la fuite", server.Get("/demo/api/get-media-file?login=tech2&password=secret2&id=" + media.ServerId));
                var data = server.Get("/demo/api/get-data?login=tech2&password=secret2&method=1&last_sync=0");
                Assert.Contains("{\"1\":" + link.ServerId + ",\"2\":" + media.ServerId + ",\"3\":" + sent.ServerId + ",\"4\":\"message\"", data);
                // The removed file must not appear in the server's data.
                Assert.DoesNotContain("devis.pdf", data);
            }
        }

        [Fact]
        public void AMessagesLinkOpensAndItsPictureShowsInTheMediaPage()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenMessages(app, server);
                // "tap 5" taps element 5, the link in the message; the app must open its address.
                app.Do("tap Julie Bernard", "tap 5");
                Assert.Contains("OPENED: https://www.example.com/notices/four-bongard.pdf", app.Screen);
                app.Do("tap 6");
                app.WaitFor("plaque-four.png [MediaDetailPage]");
                Assert.Contains("Legend:", app.Screen);
                // The legend shows as disabled, so it cannot be edited from this page.
                Assert.Contains("Plaque du four (disabled)", app.Screen);
            }
        }
    }
}
