/*
 * Checks that the sync button moves data both ways between the app and a ServerHost. A change made
 * on the server reaches the list, and a record flagged on the phone is sent and given a server id.
 * Each test signs in as tech1 and reads the server back through its API.
 */
using System;
using System.Linq;
using Evrelor.Models;
using Xunit;

namespace Evrelor.Tests
{
    public class SyncTests
    {
        [Fact]
        public void AChangeOnTheServerShowsAfterTheSyncButton()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("N° 501 - Entretien chaudière");

                // The intervention with ServerId 1 is renamed on the server only, so the old title
                // stays on screen until the sync.
                server.Post("/demo/api/set-data?login=tech1&password=secret1&method=2",
                    "{\"interventions\":[{\"ServerId\":1,\"Nom\":\"Entretien chaudière urgent\"}]}");
                app.Do("tap ic_sync_white.png");
                app.WaitFor("N° 501 - Entretien chaudière urgent");
            }
        }

        [Fact]
        public void ARecordFlaggedOnThePhoneReachesTheServerAndGetsItsServerId()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("[InterventionsPage]");

                var id = Guid.NewGuid();
                // The row goes straight into the local database with IsToSync set. Only the sync
                // can send it; afterwards it must have a positive ServerId and a cleared flag, and
                // get-data must list its Guid.
                App.LocalDb.Insert(new Client { Id = id, Title = "Garage Lefèvre", UserId = 11, IsActif = 1, IsToSync = true });
                app.Do("tap ic_sync_white.png");

                var client = App.LocalDb.Table<Client>().First(c => c.Id == id);
                Assert.True(client.ServerId > 0);
                Assert.False(client.IsToSync);
                var data = server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0");
                Assert.Contains(id.ToString(), data);
                Assert.Contains("Garage Lefèvre", data);
            }
        }
    }
}
