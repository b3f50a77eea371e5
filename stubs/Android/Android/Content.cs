// Stand-in for Android.Content (Context, Intent, ClipData, ContentResolver): only the members Evrelor calls.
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

        public virtual string PackageName => "com.evrelor.v3";

        public virtual ContentResolver ContentResolver => s_resolver;

        public virtual Context ApplicationContext => Android.App.Application.Context ?? this;

        public virtual Permission CheckSelfPermission(string permission)
        {
            lock (s_granted)
            {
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
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ClipData ClipData { get; set; }
        public ActivityFlags Flags { get; set; }
        /// <summary>The activity/receiver class the intent is addressed to, if explicit.</summary>
        public Type Component { get; set; }
        public Bundle Extras { get; private set; }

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
