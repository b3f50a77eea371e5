using System.IO;
using Xunit;

namespace Evrelor.Tests
{
    public class LoginTests
    {
        static void StartOnWorkspacePage(AppHost app, ServerHost server)
        {
            Directory.CreateDirectory(app.DataDir);
            File.WriteAllText(Path.Combine(app.DataDir, "preferences.json"), "{\"AppLanguage\":\"en_US\"}");
            app.Start(server.ApiRoot);
        }

        [Theory]
        [InlineData("nowhere", "This account does not exist.")]
        [InlineData("closed", "This account is disabled.")]
        public void AWorkspaceTheServerRefusesShowsItsAlert(string workspace, string message)
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                StartOnWorkspacePage(app, server);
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
                Assert.Contains("entry \"User name\"", app.Screen);
            }
        }
    }
}
