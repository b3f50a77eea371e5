// Stand-in for Android's app components and the system that runs them (BroadcastReceiver, IntentFilter,
// PendingIntent, Service, the manifest attributes, PackageManager, ActivityManager): the app's
// receivers, services and activities are found as Android finds them, from the manifest Xamarin builds
// out of the classes' attributes and Properties/AndroidManifest.xml; activities and broadcasts run on
// the main thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    /// <summary>Receives the broadcasts its manifest entry or its registration's filter takes.</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>The actions a registered receiver takes.</summary>
    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public void AddAction(string action) => _actions.Add(action);

        internal bool Matches(Intent intent) => intent.Action != null && _actions.Contains(intent.Action);
    }

    /// <summary>A component (class) of an app's package.</summary>
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Java.Lang.Class cls)
        {
            PackageName = context.PackageName;
            Type = cls.Type;
        }

        public string PackageName { get; }

        public string ClassName => Type.FullName;

        internal Type Type { get; }
    }

    public enum IntentUriType
    {
        None = 0,
        Scheme = 1,
        AndroidAppScheme = 2,
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The device's broadcasts. An explicit intent goes to a new instance of the manifest receiver it
    /// names; an implicit one goes to the registered receivers whose filter takes it (since Android 8,
    /// implicit broadcasts no longer reach manifest receivers).
    /// </summary>
    internal static class Broadcasts
    {
        static readonly List<Tuple<Context, BroadcastReceiver, IntentFilter>> s_registered = new List<Tuple<Context, BroadcastReceiver, IntentFilter>>();

        internal static void Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (s_registered)
            {
                s_registered.Add(Tuple.Create(context, receiver, filter));
            }
        }

        internal static void Unregister(BroadcastReceiver receiver)
        {
            lock (s_registered)
            {
                if (s_registered.RemoveAll(r => r.Item2 == receiver) == 0)
                {
                    throw new ArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        internal static void Reset()
        {
            lock (s_registered)
            {
                s_registered.Clear();
            }
        }

        internal static void Send(Intent intent)
        {
            intent = intent.Copy();
            Looper.Run(() => Deliver(intent));
        }

        static void Deliver(Intent intent)
        {
            if (intent.Component != null)
            {
                if (PackageManager.Attribute<BroadcastReceiverAttribute>(intent.Component) == null)
                {
                    return;
                }
                var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.Component, true);
                receiver.OnReceive(Application.Context, intent);
                return;
            }
            List<Tuple<Context, BroadcastReceiver, IntentFilter>> targets;
            lock (s_registered)
            {
                targets = s_registered.Where(r => r.Item3.Matches(intent)).ToList();
            }
            foreach (var target in targets)
            {
                target.Item2.OnReceive(target.Item1, intent);
            }
        }
    }
}

namespace Android.Content.PM
{
    /// <summary>The app's package as its manifest describes it.</summary>
    public class PackageManager : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static Assembly s_manifestOf;
        static XDocument s_manifest;

        internal static PackageManager Instance { get; } = new PackageManager();

        /// <summary>The app's assembly: the one of its Application class.</summary>
        internal static Assembly AppAssembly => Application.Context?.GetType().Assembly;

        /// <summary>Where the app's files (manifest, resources) were installed.</summary>
        internal static string AppDirectory => Path.GetDirectoryName(AppAssembly.Location);

        /// <summary>The main launcher activity of the app's package; null for another package.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            var context = Application.Context;
            var main = Types().FirstOrDefault(t => Attribute<ActivityAttribute>(t)?.MainLauncher == true);
            if (context == null || packageName != context.PackageName || main == null)
            {
                return null;
            }
            return new Intent(context, main) { Action = Intent.ActionMain }.AddCategory(Intent.CategoryLauncher);
        }

        internal static IEnumerable<Type> Types() => AppAssembly?.GetTypes() ?? Type.EmptyTypes;

        internal static T Attribute<T>(Type type) where T : Attribute => type.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();

        /// <summary>The manifest receivers whose intent filter takes the action.</summary>
        internal static IEnumerable<Type> ReceiversFor(string action)
        {
            return Types().Where(t => Attribute<BroadcastReceiverAttribute>(t) != null
                && t.GetCustomAttributes(typeof(IntentFilterAttribute), false).OfType<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
        }

        /// <summary>The resource a component's meta-data names ("@xml/…"), or null.</summary>
        internal static string MetaData(Type type, string name)
        {
            return type.GetCustomAttributes(typeof(MetaDataAttribute), false).OfType<MetaDataAttribute>().FirstOrDefault(m => m.Name == name)?.Resource;
        }

        /// <summary>The service whose manifest entry has an intent filter with the action.</summary>
        internal static Type ServiceFor(string action)
        {
            var name = Manifest().Descendants("service")
                .FirstOrDefault(s => s.Elements("intent-filter").Elements("action").Any(a => (string)a.Attribute(AndroidNs + "name") == action))
                ?.Attribute(AndroidNs + "name")?.Value;
            return name == null ? null : Types().FirstOrDefault(t => typeof(Service).IsAssignableFrom(t) && (Attribute<ServiceAttribute>(t)?.Name ?? t.FullName) == name);
        }

        /// <summary>The resource of the meta-data of the provider with that authority, or null.</summary>
        internal static string ProviderMetaData(string authority, string name)
        {
            return Manifest().Descendants("provider")
                .FirstOrDefault(p => ((string)p.Attribute(AndroidNs + "authorities") ?? "").Split(';').Contains(authority))
                ?.Elements("meta-data").FirstOrDefault(m => (string)m.Attribute(AndroidNs + "name") == name)
                ?.Attribute(AndroidNs + "resource")?.Value;
        }

        static XDocument Manifest()
        {
            var app = AppAssembly;
            if (s_manifestOf != app)
            {
                s_manifest = XDocument.Load(Path.Combine(AppDirectory, "AndroidManifest.xml"));
                s_manifestOf = app;
            }
            return s_manifest;
        }
    }

    [Flags]
    public enum ApplicationInfoFlags
    {
        Debuggable = 0x2,
    }

    /// <summary>The app's information; a debug build is debuggable, as Xamarin.Android makes it.</summary>
    public class ApplicationInfo : Java.Lang.Object
    {
        internal static ApplicationInfo Instance => new ApplicationInfo
        {
            Flags = PackageManager.AppAssembly?.GetCustomAttribute<DebuggableAttribute>()?.IsJITOptimizerDisabled == true ? ApplicationInfoFlags.Debuggable : 0,
        };

        public ApplicationInfoFlags Flags { get; private set; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string Resource { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A component without a screen (the system creates it and calls OnCreate first).</summary>
    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Mutable = 0x02000000,
        Immutable = 0x04000000,
        UpdateCurrent = 0x08000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
        OneShot = 0x40000000,
    }

    /// <summary>An intent another app (the home screen) sends on the app's behalf.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Intent _intent;
        readonly PendingIntentFlags _flags;

        PendingIntent(Intent intent, PendingIntentFlags flags)
        {
            _intent = intent.Copy();
            _flags = flags;
        }

        /// <summary>From Android 12 (API 31) a pending intent must say whether it is mutable.</summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            if ((flags & (PendingIntentFlags.Mutable | PendingIntentFlags.Immutable)) == 0)
            {
                throw new ArgumentException("Targeting S+ (version 31 and above) requires that one of FLAG_IMMUTABLE or FLAG_MUTABLE be specified when creating a PendingIntent.");
            }
            return new PendingIntent(intent, flags);
        }

        /// <summary>Sends the broadcast; only a mutable pending intent takes the fill-in's action, data and extras.</summary>
        internal void Send(Intent fillIn)
        {
            var intent = _intent.Copy();
            if (fillIn != null && (_flags & PendingIntentFlags.Mutable) != 0)
            {
                intent.FillIn(fillIn);
            }
            Application.Context.SendBroadcast(intent);
        }
    }

    public enum Importance
    {
        Foreground = 100,
        Visible = 200,
        Perceptible = 230,
        Service = 300,
        Cached = 400,
        Gone = 1000,
    }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>The app's process: in the foreground while one of its activities is resumed.</summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            var activity = Activity.Current;
            outState.Importance = activity == null || activity.IsFinishing ? Importance.Cached
                : activity.State == Activity.LifecycleState.Resumed ? Importance.Foreground
                : activity.State == Activity.LifecycleState.Paused ? Importance.Visible
                : Importance.Cached;
        }

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
        }
    }

    /// <summary>
    /// The device's activities: starting or bringing the app's activity to the front, the home button,
    /// and an activity started for a result (the gallery) until it answers.
    /// </summary>
    internal static class ActivityTaskManager
    {
        /// <summary>An activity of another app (the gallery) waiting for the user, over the caller.</summary>
        internal sealed class PendingResult
        {
            public Activity Caller;
            public int RequestCode;
            public Intent Target;
            public string Title;
        }

        /// <summary>The home screen is in front: the home button was pressed, or the phone started without the app.</summary>
        internal static bool HomeInFront { get; private set; }

        internal static PendingResult Chooser { get; private set; }

        /// <summary>A new phone: no activity of the old one's runs.</summary>
        internal static void Reset()
        {
            HomeInFront = false;
            Chooser = null;
            Activity.Current = null;
        }

        /// <summary>The home button: the app's activity is paused and stopped.</summary>
        internal static void ShowHome()
        {
            HomeInFront = true;
            var activity = Activity.Current;
            if (activity != null && !activity.IsFinishing)
            {
                if (activity.State == Activity.LifecycleState.Resumed)
                {
                    activity.PerformPause();
                }
                if (activity.State == Activity.LifecycleState.Paused)
                {
                    activity.PerformStop();
                }
            }
        }

        internal static void Start(Intent intent)
        {
            intent = intent.Copy();
            Looper.Run(() => Launch(intent));
        }

        /// <summary>
        /// The running activity of that class gets the intent (OnNewIntent) and comes to the front;
        /// else a new one is created.
        /// </summary>
        static void Launch(Intent intent)
        {
            var type = intent.Component ?? throw new ActivityNotFoundException("No Activity found to handle " + intent);
            if (PackageManager.Attribute<ActivityAttribute>(type) == null)
            {
                throw new ActivityNotFoundException("Unable to find explicit activity class " + type.FullName + "; have you declared this activity in your AndroidManifest.xml?");
            }
            HomeInFront = false;
            var running = Activity.Current;
            if (running != null && !running.IsFinishing && running.GetType() == type)
            {
                if (running.State == Activity.LifecycleState.Resumed)
                {
                    running.PerformPause();
                }
                running.PerformNewIntent(intent);
                if (running.State == Activity.LifecycleState.Stopped)
                {
                    running.PerformStart();
                }
                running.PerformResume();
                return;
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
        }

        /// <summary>
        /// A chooser or a pick of pictures opens the device's gallery over the caller, which is paused
        /// and stopped until the user answers; any other activity is not on this device.
        /// </summary>
        internal static void StartForResult(Activity caller, Intent intent, int requestCode)
        {
            var target = intent.Action == Intent.ActionChooser ? intent.Extras?.Get(Intent.ExtraIntent) as Intent : intent;
            var picks = target != null && (target.Action == Intent.ActionGetContent || target.Action == Intent.ActionPick);
            if (!picks || !(target.Type ?? "").StartsWith("image/", StringComparison.Ordinal))
            {
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            }
            Chooser = new PendingResult
            {
                Caller = caller,
                RequestCode = requestCode,
                Target = target,
                Title = intent.Extras?.GetString(Intent.ExtraTitle),
            };
            Looper.Run(() =>
            {
                if (caller.State == Activity.LifecycleState.Resumed)
                {
                    caller.PerformPause();
                }
                if (caller.State == Activity.LifecycleState.Paused)
                {
                    caller.PerformStop();
                }
            });
        }

        /// <summary>The gallery answers: the caller gets the result, then comes back to the front.</summary>
        internal static void FinishChooser(Result result, Intent data)
        {
            var pending = Chooser;
            Chooser = null;
            Looper.Run(() =>
            {
                pending.Caller.PerformActivityResult(pending.RequestCode, result, data);
                if (pending.Caller.State == Activity.LifecycleState.Stopped)
                {
                    pending.Caller.PerformStart();
                }
                pending.Caller.PerformResume();
            });
        }
    }
}
