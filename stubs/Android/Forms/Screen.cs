// Stand-in for the Android display of a Xamarin.Forms app (renderers, dialogs, touch): a text screen
// that shows the current page and runs the user's commands on the main thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.OS;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The phone's screen as text. <see cref="Render"/> prints the shown page (interactive views get an
    /// index [n]); <see cref="Execute"/> runs a command (see <see cref="Help"/>) and settles.
    /// </summary>
    public static partial class Screen
    {
        static readonly object s_subscriber = new object();
        static readonly object s_gate = new object();
        static readonly List<ScreenDialog> s_dialogs = new List<ScreenDialog>();
        static readonly List<string> s_notices = new List<string>();
        static readonly List<Exception> s_crashes = new List<Exception>();
        static readonly List<string> s_newCrashes = new List<string>();
        static ConditionalWeakTable<ItemsView, Dictionary<object, View>> s_realized = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static List<Page> s_shown = new List<Page>();
        static List<Target> s_targets = new List<Target>();
        static List<Element> s_refreshables = new List<Element>();
        static FormsAppCompatActivity s_activity;
        static Application s_app;
        static bool s_closed;

        /// <summary>The help text of the commands.</summary>
        public const string Help =
            "tap <n|text>            tap a button, toolbar item, tab, list row, tappable view or link\n" +
            "type <n|placeholder> <text>   set an entry/editor/search text (type! also presses Enter)\n" +
            "clear <n|placeholder>   empty an entry/editor/search box\n" +
            "pick <n|title> <item>   choose a picker item (dates yyyy-MM-dd, times HH:mm)\n" +
            "toggle <n|text>         flip a switch or checkbox, choose a radio button\n" +
            "set <n> <number>        set a slider, stepper or rating bar\n" +
            "answer <button|text>    answer the alert / action sheet / prompt (prompt: the text to enter)\n" +
            "refresh [n|text]        pull to refresh (the list containing [n], else the first one)\n" +
            "drag <n|text> <row>     drag a row of a sortable list to row number <row> (1 = top)\n" +
            "swipe [n|text] left|right   swipe a calendar to its next (left) or previous (right) dates\n" +
            "pickfile [path]         the file the app's next file pick gets (none: the pick is cancelled)\n" +
            "gallery <path> [path…]  the pictures the user chooses at the app's next gallery pick\n" +
            "photo <path>            the picture the camera takes at the app's next capture\n" +
            "sign <n>                sign on the signature pad [n]\n" +
            "scan <text>             the open scanner reads a code with that text\n" +
            "sign [n] [x,y x,y ...]  draw a stroke on the signature pad or image editor through the points (else a zigzag)\n" +
            "back                    the back button;  up: the toolbar's back arrow (or a root page's icon)\n" +
            "wait <text> [seconds]   wait until the screen shows text\n" +
            DeviceHelp + "\n" +
            "help, quit";

        /// <summary>How long Settle waits for running async work and a loading indicator.</summary>
        public static int BusyTimeoutMs { get; set; } = 20000;

        /// <summary>Settle returns after this long even if the app keeps the main queue busy.</summary>
        public static int SettleTimeoutMs { get; set; } = 60000;

        /// <summary>Every exception that reached the main loop unhandled (the app would crash).</summary>
        public static IReadOnlyList<Exception> Crashes
        {
            get
            {
                lock (s_gate)
                {
                    return s_crashes.ToArray();
                }
            }
        }

        /// <summary>The open dialogs, the top one last.</summary>
        public static IReadOnlyList<ScreenDialog> Dialogs
        {
            get
            {
                lock (s_gate)
                {
                    return s_dialogs.ToArray();
                }
            }
        }

        /// <summary>True once the app has been closed (back on the root page, or quit).</summary>
        public static bool IsClosed => s_closed;

        /// <summary>Forgets the previous app (Xamarin.Forms statics, dialogs, caches) before a new boot.</summary>
        public static void Reset()
        {
            XFInternals.Reset();
            PopupNavigation.Reset();
            lock (s_gate)
            {
                s_dialogs.Clear();
                s_notices.Clear();
                s_crashes.Clear();
                s_newCrashes.Clear();
            }
            s_realized = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
            s_appeared = new ConditionalWeakTable<object, object>();
            s_shown = new List<Page>();
            s_targets = new List<Target>();
            s_refreshables = new List<Element>();
            s_activity = null;
            s_app = null;
            s_closed = false;
            global::Android.Content.Context.ResetPermissions();
            global::Android.Provider.MediaStore.Reset();
            ResetDevice();
        }

        /// <summary>Called by Forms.Init: listens for the alerts, action sheets and prompts pages send.</summary>
        internal static void Subscribe()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(s_subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(s_subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(s_subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(s_subscriber, Page.AlertSignalName, (page, args) => ShowDialog(ScreenDialog.FromAlert(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_subscriber, Page.ActionSheetSignalName, (page, args) => ShowDialog(ScreenDialog.FromActionSheet(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(s_subscriber, Page.PromptSignalName, (page, args) => ShowDialog(ScreenDialog.FromPrompt(args)));
            Looper.UnhandledException = Crash;
            Looper.AfterItem = SyncPages;
        }

        /// <summary>Called by LoadApplication: the app's main page goes on screen.</summary>
        internal static void Show(FormsAppCompatActivity activity, Application app)
        {
            if (s_activity != activity)
            {
                activity.Finished += (s, e) => s_closed = true;
            }
            if (s_app != app)
            {
                // A scroll asked for before the view is drawn (in OnAppearing) ends at once too.
                app.DescendantAdded += (s, e) =>
                {
                    if (e.Element is Xamarin.Forms.ScrollView scroll)
                    {
                        AttachScroll(scroll);
                    }
                };
            }
            s_activity = activity;
            s_app = app;
            s_closed = false;
            Looper.MainLooper?.Post(SyncPages);
        }

        public static void ShowDialog(ScreenDialog dialog)
        {
            lock (s_gate)
            {
                s_dialogs.Add(dialog);
            }
        }

        /// <summary>Adds a line (toast, opened link) shown until the next command.</summary>
        public static void AddNotice(string text)
        {
            lock (s_gate)
            {
                s_notices.Add(text);
            }
        }

        internal static void CloseApp()
        {
            if (s_activity != null && !s_activity.IsFinishing)
            {
                s_activity.Finish();
            }
            s_closed = true;
        }

        static void Crash(Exception ex)
        {
            Console.Error.WriteLine("Unhandled exception on the main thread: " + ex);
            lock (s_gate)
            {
                s_crashes.Add(ex);
                s_newCrashes.Add(ex.GetType().Name + ": " + ex.Message);
            }
        }

        // ---------------------------------------------------------------- pages

        /// <summary>The pages on screen from the root to the innermost (modal top wins).</summary>
        static List<Page> Chain()
        {
            var chain = new List<Page>();
            var root = s_app?.MainPage;
            if (root == null || s_closed)
            {
                return chain;
            }
            var modals = root.Navigation.ModalStack;
            var page = modals.Count > 0 ? modals[modals.Count - 1] : root;
            while (page != null)
            {
                chain.Add(page);
                page = page is IPageContainer<Page> container ? container.CurrentPage
                    : page is FlyoutPage flyout ? (flyout.IsPresented ? flyout.Flyout : flyout.Detail)
                    : null;
            }
            return chain;
        }

        /// <summary>Rg.Plugins.Popup pages on top of everything, bottom first.</summary>
        static List<Page> PopupPages() => PopupNavigation.Instance.PopupStack.Cast<Page>().ToList();

        /// <summary>
        /// Sends Disappearing to pages that left the screen and Appearing to those now on it. Popup pages
        /// float above the page, which stays appeared under them.
        /// </summary>
        static void SyncPages()
        {
            if (s_app == null)
            {
                return;
            }
            var chain = Chain().Concat(PopupPages()).ToList();
            var gone = s_shown.Where(p => !chain.Contains(p)).Reverse().ToList();
            s_shown = chain;
            foreach (var page in gone)
            {
                ((IPageController)page).SendDisappearing();
            }
            foreach (var page in chain)
            {
                XFInternals.SetPlatformEnabled(page);
                ((IPageController)page).SendAppearing();
            }
        }

        // ---------------------------------------------------------------- main loop

        static Looper MainLooper()
        {
            var looper = Looper.MainLooper ?? throw new InvalidOperationException("The app is not started.");
            if (!looper.IsCurrentThread)
            {
                throw new InvalidOperationException("The screen is used from the main thread only.");
            }
            return looper;
        }

        /// <summary>
        /// Pumps the main queue until it has been quiet for <paramref name="quietMs"/> and no async
        /// work started by the last command is running and no loading indicator shows (those at most
        /// <see cref="BusyTimeoutMs"/>).
        /// </summary>
        public static void Settle(int quietMs = 200)
        {
            var looper = MainLooper();
            var clock = Stopwatch.StartNew();
            looper.Touch();
            while (true)
            {
                if (looper.RunOne(Math.Min(quietMs, 50)))
                {
                    continue;
                }
                SyncPages();
                // Async work waiting on a dialog or a scanner waits for the user, so it does not keep
                // the screen busy.
                if (clock.ElapsedMilliseconds > SettleTimeoutMs)
                {
                    return;
                }
                var busy = (SynchronizationContextOperations() > 0 || Loading() != null) && Dialogs.Count == 0 && !Scanning() && clock.ElapsedMilliseconds < BusyTimeoutMs;
                if (looper.Pending == 0 && looper.IdleMs >= quietMs && !busy)
                {
                    // Draw the screen once more: rows drawn for the first time may make the app load more.
                    Render();
                    if (looper.Pending == 0)
                    {
                        return;
                    }
                }
            }
        }

        static bool Scanning() => Chain().OfType<ZXing.Net.Mobile.Forms.ZXingScannerPage>().Any(p => p.IsScanning);

        static int SynchronizationContextOperations() => (System.Threading.SynchronizationContext.Current as MainThreadContext)?.Operations ?? 0;

        /// <summary>Pumps the main queue until the screen shows <paramref name="text"/>.</summary>
        public static bool WaitFor(string text, int timeoutMs = 10000)
        {
            var looper = MainLooper();
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < timeoutMs)
            {
                if (Render().Contains(text))
                {
                    return true;
                }
                var until = clock.ElapsedMilliseconds + 50;
                while (clock.ElapsedMilliseconds < until && looper.RunOne(10))
                {
                }
            }
            return Render().Contains(text);
        }
    }

    /// <summary>A command the screen cannot carry out (nothing matches, disabled, a dialog is open...).</summary>
    public class ScreenException : Exception
    {
        public ScreenException(string message)
            : base(message)
        {
        }
    }
}
