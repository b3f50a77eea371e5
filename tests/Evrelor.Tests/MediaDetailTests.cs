/*
 * Tests the media detail page, reached by tapping the picture of intervention 501 after signing
 * in. One test saves a new legend and checks that it shows on the intervention, is stored with
 * IsToSync set, and reaches the server after a sync. The other tests the drawing editor: going
 * back leaves the file unchanged, while Save rewrites the same file as a PNG and uploads it on
 * sync. For a JPEG camera photo, Save keeps the size and the lower rows of pixels. State is
 * checked through App.LocalDb and the server's API, and StbImageSharp decodes both pictures to
 * RGBA for the comparison.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Evrelor.Models;
using StbImageSharp;
using Xunit;

namespace Evrelor.Tests
{
    public class MediaDetailTests
    {
        [Fact]
        public void ANewLegendSavedInTheMediaPageShowsOnTheInterventionAndGoesWithTheNextSync()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("N° 501 - Entretien chaudière");
                app.Do("tap N° 501");
                app.WaitFor("[InterventionDetailPage]");
                app.Do("tap Compteur gaz");
                // The file is downloaded, then shown with its details.
                app.WaitFor("image: 5-compteur-gaz.png");
                Assert.Contains("compteur-gaz.png [MediaDetailPage]", app.Screen);
                // The legend editor starts out holding the current legend.
                Assert.Contains("editor \"\": Compteur gaz", app.Screen);

                app.Do("type 3 Compteur gaz relevé 4521", "tap Save");
                Assert.Contains("[InterventionDetailPage]", app.Screen);
                Assert.Contains("tap: Compteur gaz relevé 4521", app.Screen);
                // Reads the stored row directly; Single throws unless exactly one media has that
                // server id.
                var media = App.LocalDb.Table<Media>().ToList().Single(m => m.ServerId == 5);
                Assert.Equal("Compteur gaz relevé 4521", media.Legend);
                // The edited media stays flagged for upload until a sync clears it.
                Assert.True(media.IsToSync);

                app.Do("back", "tap ic_sync_white.png");
                // Queries the server after the sync to prove that the new legend was sent.
                Assert.Contains("Compteur gaz relevé 4521", server.Get("/demo/api/get-data?login=tech1&password=secret1&method=1&last_sync=0"));
            }
        }

        [Fact]
        public void ModifyDrawsOnThePictureWhoseNewFileShowsAndGoesWithTheNextSync()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                LoginTests.SignIn(app, server, "tech1", "secret1");
                app.WaitFor("N° 501 - Entretien chaudière");
                app.Do("tap N° 501");
                app.WaitFor("[InterventionDetailPage]");
                app.Do("tap Compteur gaz");
                app.WaitFor("image: 5-compteur-gaz.png");
                // The file on disk is kept as bytes, so that later checks can compare the file
                // before and after exactly.
                var path = App.LocalDb.Table<Media>().ToList().Single(m => m.ServerId == 5).FilePathStorage;
                var before = File.ReadAllBytes(path);

                // Going back from the editor leaves the picture as it was.
                app.Do("tap Modifier");
                Assert.Contains("image editor: 5-compteur-gaz.png, 0 stroke(s)", app.Screen);
                // Going by the screen line above, "sign" adds a stroke in the editor; "back" then
                // leaves without saving.
                app.Do("sign", "back");
                Assert.Contains("[MediaDetailPage]", app.Screen);
                Assert.Equal(before, File.ReadAllBytes(path));

                // The same stroke with Save rewrites the file at the same stored path.
                app.Do("tap Modifier", "sign", "tap Save");
                Assert.Contains("[MediaDetailPage]", app.Screen);
                var after = File.ReadAllBytes(path);
                Assert.NotEqual(before, after);
                // The first four bytes must be the PNG signature.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, after.Take(4));
                // The size shown on the page must follow the new file length, in bytes.
                Assert.Contains(after.Length + " B", app.Screen);
                Assert.True(App.LocalDb.Table<Media>().ToList().Single(m => m.ServerId == 5).IsToSync);

                app.Do("back", "back", "tap ic_sync_white.png");
                using (var client = new HttpClient())
                {
                    // After the sync, the file the server returns must be byte-for-byte the saved
                    // local file.
                    Assert.Equal(after, client.GetByteArrayAsync(server.Url + "/demo/api/get-media-file?login=tech1&password=secret1&id=5").Result);
                }

                // A camera photo (a JPEG) keeps its size and its pixels away from the stroke.
                app.Do("tap ic_add_white");
                app.WaitFor("[NewInterventionPage]");
                var photo = Path.Combine(AppContext.BaseDirectory, "Data", "photo.jpg");
                app.Do("photo " + photo, "tap Camera");
                app.WaitFor("jpg)");
                // The regex finds the element number of the row whose text ends in IMG_ digits
                // .jpg, and the test taps that number.
                app.Do("tap " + Regex.Match(app.Screen, "\\[(\\d+)\\] tap: \\([^\n]*IMG_\\d+\\.jpg\\)").Groups[1].Value);
                app.WaitFor("[MediaDetailPage]");
                app.Do("tap Modifier", "sign", "tap Save");
                // The page must still show the photo's 24 × 16 size after the edit.
                Assert.Contains("Image height:\n16\nImage width:\n24", app.Screen);
                // Decodes to RGBA, 4 bytes per pixel. Single fails unless exactly one IMG_ file
                // exists under the data directory.
                var edited = ImageResult.FromMemory(File.ReadAllBytes(Directory.GetFiles(app.DataDir, "IMG_*.jpg", SearchOption.AllDirectories).Single()), ColorComponents.RedGreenBlueAlpha);
                var original = ImageResult.FromMemory(File.ReadAllBytes(photo), ColorComponents.RedGreenBlueAlpha);
                Assert.Equal((24, 16), (edited.Width, edited.Height));
                // The zigzag reaches row 5 of the picture; the rows below it are the photo's.
                Assert.Equal(original.Data.Skip(24 * 8 * 4), edited.Data.Skip(24 * 8 * 4));
                Assert.NotEqual(original.Data.Take(24 * 8 * 4), edited.Data.Take(24 * 8 * 4));
            }
        }
    }
}
