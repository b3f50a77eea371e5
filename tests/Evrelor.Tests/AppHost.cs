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

        /// <summary>
        /// Starts the app; with <paramref name="home"/>, only its process, on the phone's home screen.
        /// </summary>
        public void Start(string apiRoot = null, bool home = false)
        {
            // A restart of the app is a new process on the device: nothing Settings or App kept survives.
            foreach (var name in new[] { "currentUser", "menuItems", "terminology", "roles" })
            {
                typeof(Evrelor.Settings).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
            }
            App.LocalDb = null;
            Phone.Start(DataDir, apiRoot, home);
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
