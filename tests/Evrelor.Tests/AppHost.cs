using System;
using System.IO;
using System.Reflection;
using Evrelor.Launcher;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Evrelor.Tests
{
    /// <summary>
    /// Boots the app as the launcher does, on a data folder of its own, and drives its screen.
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "evrelor-test-" + Guid.NewGuid().ToString("N"));

        public void Start(string apiRoot = null)
        {
            // A restart of the app is a new process on the device: nothing Settings cached survives.
            foreach (var name in new[] { "currentUser", "menuItems", "terminology", "roles" })
            {
                typeof(Evrelor.Settings).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
            }
            Phone.Start(DataDir, apiRoot);
            typeof(MenuUtils).GetField("menuPage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            MenuUtils.lastPageId = 0;
        }

        public string Screen => Xamarin.Forms.Platform.Android.Screen.Render();

        public void Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                Xamarin.Forms.Platform.Android.Screen.Execute(command);
            }
        }

        public void WaitFor(string text, int timeoutMs = 20000)
        {
            Assert.True(Xamarin.Forms.Platform.Android.Screen.WaitFor(text, timeoutMs), "'" + text + "' never showed on:\n" + Screen);
        }

        public void Dispose()
        {
            Phone.Stop();
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
