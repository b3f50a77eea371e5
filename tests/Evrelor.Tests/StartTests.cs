/*
 * Tests the first screens of the app: the guide on a first start, the workspace page on later
 * starts, and when the workspace Next button is enabled. Each test drives its own AppHost with
 * text commands and checks the text in app.Screen.
 */
using System.IO;
using Xunit;

namespace Evrelor.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstRunShowsTheGuideWhoseLanguageAndSlidesLeadToTheWorkspacePage()
        {
            using (var app = new AppHost())
            {
                app.Start();
                Assert.Contains("[GuidePage]", app.Screen);
                // Before a language is picked, the guide shows in French.
                Assert.Contains("Bienvenue sur Evrelor", app.Screen);

                app.Do("pick Language English");
                Assert.Contains("Welcome to Evrelor", app.Screen);
                Assert.Contains("button \"Next\"", app.Screen);

                app.Do("tap Next");
                Assert.Contains("carousel 2/4", app.Screen);
                // Two more taps move from slide 2 to slide 4 of 4.
                app.Do("tap Next", "tap Next");
                Assert.Contains("carousel 4/4", app.Screen);

                app.Do("tap Start");
                Assert.Contains("[WorkspaceURLPage]", app.Screen);
                Assert.Contains("Enter your workspace", app.Screen);
            }
        }

        [Fact]
        public void AStartAfterTheGuideOpensTheWorkspacePage()
        {
            using (var app = new AppHost())
            {
                app.Start();
                app.Do("pick Language Français");
                // Picking a language alone is enough for the next Start to skip the guide, and the
                // French text shows that the choice was kept.
                app.Start();
                Assert.Contains("[WorkspaceURLPage]", app.Screen);
                Assert.Contains("Saisissez votre espace de travail", app.Screen);
            }
        }

        [Fact]
        public void WorkspaceNextIsEnabledOnlyWithAName()
        {
            using (var app = new AppHost())
            {
                Directory.CreateDirectory(app.DataDir);
                // A preferences file written before the first Start skips the guide and opens the
                // workspace page in English.
                File.WriteAllText(Path.Combine(app.DataDir, "preferences.json"), "{\"AppLanguage\":\"en_US\"}");
                app.Start();
                Assert.Contains("button \"Next\" (disabled) bg=LightGray", app.Screen);

                // Typing a name removes the disabled mark and the grey background, and clearing
                // the field brings both back.
                app.Do("type 1 demo");
                Assert.Contains("button \"Next\" bg=#233E77", app.Screen);

                app.Do("clear 1");
                Assert.Contains("button \"Next\" (disabled) bg=LightGray", app.Screen);
            }
        }
    }
}
