// Stand-in for the Android device that runs Evrelor: boots the app as Android does
// (MainApplication, then MainActivity's lifecycle) on the calling thread, which becomes the main thread.
using System;
using System.IO;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Evrelor.Droid;
using Xamarin.Forms.Platform.Android;

namespace Evrelor.Launcher
{
    public static class Phone
    {
        static SynchronizationContext s_previousContext;

        /// <summary>The activity of the last boot.</summary>
        public static MainActivity Activity { get; private set; }

        /// <summary>
        /// Starts the app with <paramref name="dataDir"/> as its data folder (XDG_DATA_HOME, created) and
        /// <paramref name="apiRoot"/> as EVRELOR_API_ROOT (either left as it is when null), forgetting any
        /// previous boot, and settles. Drive it with <see cref="Screen"/> from the same thread. With
        /// <paramref name="home"/>, the phone shows its home screen: the app's process runs (as for its
        /// widget or the car) but not its activity, and the result is null.
        /// </summary>
        public static MainActivity Start(string dataDir, string apiRoot, bool home = false)
        {
            if (dataDir != null)
            {
                dataDir = Path.GetFullPath(dataDir);
                Directory.CreateDirectory(dataDir);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataDir);
            }
            if (apiRoot != null)
            {
                Environment.SetEnvironmentVariable("EVRELOR_API_ROOT", apiRoot);
            }
            Screen.Reset();
            var current = SynchronizationContext.Current;
            if (current?.GetType().Assembly != typeof(Looper).Assembly)
            {
                // The test runner's context, given back by Stop (the main queue's own is not kept).
                s_previousContext = current;
            }
            Looper.PrepareMainLooper();
            var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            if (home)
            {
                Activity = null;
                Screen.ShowHome();
                Screen.Settle();
                return null;
            }
            var activity = new MainActivity();
            Activity = activity;
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            Screen.Settle();
            return activity;
        }

        /// <summary>
        /// Switches the phone off: the main queue stops and the calling thread gets back the
        /// SynchronizationContext it had before <see cref="Start"/>.
        /// </summary>
        public static void Stop()
        {
            Looper.MainLooper?.Quit();
            SynchronizationContext.SetSynchronizationContext(s_previousContext);
            s_previousContext = null;
        }
    }
}
