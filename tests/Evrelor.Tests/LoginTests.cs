/*
 * End-to-end tests of the workspace and sign-in steps, each pairing a ServerHost with an AppHost
 * that are disposed when the test's using block ends. The app is driven by text commands passed to
 * Do, and the result is checked by matching app.Screen as plain text. StartOnWorkspacePage
 * prepares the data directory and starts the app. SignIn builds on it and is reused by the other
 * test classes. Tests call WaitFor on a marker before asserting, because the screen changes only
 * after the server answers. Settings is read directly to check the stored sign-in state.
 */
using System.IO;
using Xunit;

namespace Evrelor.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Writes the language preference before app.Start, so the file is already there when the
        /// app starts. The English alert texts asserted below rely on it. CreateDirectory does
        /// nothing if the directory exists, and each call overwrites the file.
        /// </summary>
        internal static void StartOnWorkspacePage(AppHost app, ServerHost server)
        {
            Directory.CreateDirectory(app.DataDir);
            File.WriteAllText(Path.Combine(app.DataDir, "preferences.json"), "{\"AppLanguage\":\"en_US\"}");
            app.Start(server.ApiRoot);
        }

        /// <summary>
        /// Each case is a workspace name the server refuses, paired with the alert text expected
        /// for it. After OK is answered, the app must stay on the workspace page.
        /// </summary>
        [Theory]
        [InlineData("nowhere", "This account does not exist.")]
        [InlineData("closed", "This account is disabled.")]
        public void AWorkspaceTheServerRefusesShowsItsAlert(string workspace, string message)
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                StartOnWorkspacePage(app, server);
                // Going by the screen's numbered elements, "type N" types into the element
                // numbered N, here the workspace field.
                app.Do("type 1 " + workspace, "tap Next");
                app.WaitFor("ALERT");
                Assert.Contains(message, app.Screen);
                app.Do("answer OK");
                Assert.Contains("[WorkspaceURLPage]", app.Screen);
            }
        }

        [Fact]
        public void TheActiveWorkspaceOpensTheSignIn()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                StartOnWorkspacePage(app, server);
                app.Do("type 1 demo", "tap Next");
                app.WaitFor("[LoginPage]");
                // The user-name entry confirms that the sign-in form is the one shown.
                Assert.Contains("entry \"User name\"", app.Screen);
            }
        }
    
        /// <summary>
        /// Signs in from the workspace page, the way a technician does.
        /// </summary>
        internal static void SignIn(AppHost app, ServerHost server, string user, string password)
        {
            StartOnWorkspacePage(app, server);
            app.Do("type 1 demo", "tap Next");
            app.WaitFor("[LoginPage]");
            // Returns without waiting; each caller waits for the page it expects next.
            app.Do("type 1 " + user, "type 2 " + password, "tap Sign in");
        }

        [Fact]
        public void SigningInRunsTheFirstSyncAndListsTheUsersInterventionsOfToday()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignIn(app, server, "tech1", "secret1");
                app.WaitFor("[InterventionsPage]");
                Assert.Contains("N° 501 - Entretien chaudière", app.Screen);
                Assert.Contains("N° 502 - Dépannage four", app.Screen);
                // Another technician's intervention of the same day is not listed.
                Assert.DoesNotContain("506", app.Screen);
                // The signed-in user name must be kept in Settings, not only shown on screen.
                Assert.Equal("tech1", Settings.CurrentUserName);
            }
        }

        /// <summary>
        /// The empty-password case never types into field 2, so the field stays blank and the app
        /// gives its own prompt.
        /// </summary>
        [Theory]
        [InlineData("secret2", "Wrong user name or password.")]
        [InlineData("", "Please enter your user name and password.")]
        public void ARefusedSignInShowsItsAlert(string password, string message)
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                StartOnWorkspacePage(app, server);
                app.Do("type 1 demo", "tap Next");
                app.WaitFor("[LoginPage]");
                app.Do("type 1 tech1");
                if (password.Length > 0)
                {
                    app.Do("type 2 " + password);
                }
                app.Do("tap Sign in");
                app.WaitFor("ALERT");
                Assert.Contains(message, app.Screen);
                // A refused sign-in must leave LoggedIn false.
                Assert.False(Settings.LoggedIn);
            }
        }

        [Fact]
        public void ARestartAfterSignInOpensTheSameUsersInterventions()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                SignIn(app, server, "tech2", "secret2");
                // Waits for the synced intervention so that the first sync is complete before the
                // restart.
                app.WaitFor("N° 506");
                // Starts again on the same data directory without signing in; the stored session
                // must lead straight back to the list.
                app.Start(server.ApiRoot);
                Assert.Contains("[InterventionsPage]", app.Screen);
                Assert.Contains("N° 506 - Visite de sécurité", app.Screen);
                Assert.DoesNotContain("[LoginPage]", app.Screen);
            }
        }
    }
}
