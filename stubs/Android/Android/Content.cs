// Stand-in for Android.Content (Context, Intent, ClipData, ContentResolver): only the members Evrelor calls.
// Starting activities and broadcasts go through the device (ActivityTaskManager, Broadcasts).
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    /// <summary>Access to the app's environment; the launcher's device has one package.</summary>
    public class Context : Java.Lang.Object
    {
        static readonly HashSet<string> s_granted = new HashSet<string>();
        static readonly ContentResolver s_resolver = new ContentResolver();

        /// <summary>
        /// The package name is fixed for every context, unlike Android, where it is the name of the
        /// app's package.
        /// </summary>
        public virtual string PackageName => "com.evrelor.v3";

        public virtual ContentResolver ContentResolver => s_resolver;

        public virtual Context ApplicationContext => Android.App.Application.Context ?? this;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;

        public virtual ApplicationInfo ApplicationInfo => ApplicationInfo.Instance;

        /// <summary>Starts (or brings to the front) the activity the intent names, on the main thread.</summary>
        public virtual void StartActivity(Intent intent) => Android.App.ActivityTaskManager.Start(intent);

        /// <summary>Delivers the intent to the receivers that take it, on the main thread.</summary>
        public virtual void SendBroadcast(Intent intent) => Broadcasts.Send(intent);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Broadcasts.Register(this, receiver, filter);
            // Always null here, unlike Android, which returns the first sticky broadcast the
            // filter matches.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Broadcasts.Unregister(receiver);

        public virtual Permission CheckSelfPermission(string permission)
        {
            lock (s_granted)
            {
                // Only permissions passed to Grant count as granted, unlike Android, where
                // permissions given at install time are granted too.
                return s_granted.Contains(permission) ? Permission.Granted : Permission.Denied;
            }
        }

        /// <summary>The launcher's user allows every permission the app asks for.</summary>
        internal static Permission Grant(string permission)
        {
            lock (s_granted)
            {
                s_granted.Add(permission);
            }
            return Permission.Granted;
        }

        internal static void ResetPermissions()
        {
            lock (s_granted)
            {
                s_granted.Clear();
            }
        }
    }

    public class ContextWrapper : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    /// <summary>A message naming an action, data and extras.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context context, Type type)
        {
            Component = type;
            // The package is set here, unlike Android's Intent(Context, Class), which sets only
            // the component and leaves the package null.
            Package = context?.PackageName;
        }

        /// <summary>The chooser the user picks the app for <paramref name="target"/> in.</summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            (chooser.Extras = new Bundle()).Put(ExtraIntent, target);
            chooser.Extras.PutString(ExtraTitle, title);
            return chooser;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ClipData ClipData { get; set; }
        public ActivityFlags Flags { get; set; }
        /// <summary>The activity/receiver class the intent is addressed to, if explicit.</summary>
        public Type Component { get; set; }
        public Bundle Extras { get; private set; }
        public string Package { get; set; }
        public IList<string> Categories { get; } = new List<string>();

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent PutExtra(string name, int[] value)
        {
            (Extras = Extras ?? new Bundle()).PutIntArray(name, value);
            return this;
        }

        /// <summary>The intent as a URI; AndroidAppScheme gives android-app://package#Intent;…;end.</summary>
        public string ToUri(IntentUriType flags)
        {
            var text = new System.Text.StringBuilder(flags == IntentUriType.AndroidAppScheme && Package != null ? "android-app://" + Package : "");
            text.Append("#Intent;");
            if (Action != null)
            {
                text.Append("action=").Append(Action).Append(';');
            }
            foreach (var category in Categories)
            {
                text.Append("category=").Append(category).Append(';');
            }
            if (Type != null)
            {
                text.Append("type=").Append(Type).Append(';');
            }
            if (Component != null)
            {
                text.Append("component=").Append(Package).Append('/').Append(Component.FullName).Append(';');
            }
            foreach (var key in Extras?.KeySet() ?? new string[0])
            {
                var value = Extras.Get(key);
                var prefix = value is int ? "i." : value is bool ? "B." : value is string ? "S." : null;
                if (prefix != null)
                {
                    text.Append(prefix).Append(System.Uri.EscapeDataString(key)).Append('=').Append(System.Uri.EscapeDataString(value.ToString())).Append(';');
                }
            }
            return text.Append("end").ToString();
        }

        /// <summary>Action, data, type, package, component and categories: what Intent.filterEquals compares.</summary>
        internal string FilterKey => string.Join("|", Action, Data, Type, Package, Component?.FullName, string.Join(",", Categories));

        internal Intent Copy()
        {
            var copy = new Intent(Action) { Data = Data, Type = Type, ClipData = ClipData, Flags = Flags, Component = Component, Package = Package };
            foreach (var category in Categories)
            {
                copy.Categories.Add(category);
            }
            if (Extras != null)
            {
                copy.PutExtras(Extras);
            }
            return copy;
        }

        /// <summary>Intent.fillIn: fills what this intent lacks from <paramref name="other"/>; extras are merged.</summary>
        internal void FillIn(Intent other)
        {
            // Unlike Android's fillIn, categories and package are never taken from the other
            // intent, and data and type are filled one by one rather than as a pair.
            Action = Action ?? other.Action;
            Data = Data ?? other.Data;
            Type = Type ?? other.Type;
            ClipData = ClipData ?? other.ClipData;
            if (other.Extras != null)
            {
                PutExtras(other.Extras);
            }
        }

        public override string ToString() => "Intent { " + ToUri(IntentUriType.None) + " }";

        public bool HasExtra(string name) => Extras != null && Extras.ContainsKey(name);
        public string GetStringExtra(string name) => Extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras?.GetInt(name, defaultValue) ?? defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras?.GetBoolean(name, defaultValue) ?? defaultValue;

        public Intent PutExtra(string name, string value)
        {
            (Extras = Extras ?? new Bundle()).PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            (Extras = Extras ?? new Bundle()).PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            (Extras = Extras ?? new Bundle()).PutBoolean(name, value);
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            (Extras = Extras ?? new Bundle()).PutAll(extras);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    /// <summary>The items of a multi-selection result.</summary>
    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> _items = new List<Item>();

        /// <summary>
        /// The MIME types are ignored here, unlike Android, which keeps them in the clip's
        /// description.
        /// </summary>
        public ClipData(string label, string[] mimeTypes, Item item)
        {
            Label = label;
            _items.Add(item);
        }

        public string Label { get; }
        public int ItemCount => _items.Count;
        public Item GetItemAt(int index) => _items[index];
        public void AddItem(Item item) => _items.Add(item);

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    /// <summary>Queries the device's content providers (files and the media store).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // The sort order is ignored here, unlike Android, which passes it to the provider.
            return Android.Provider.MediaStore.Query(uri, projection, selection, selectionArgs);
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }
}
