// Stand-in for the Android parts of the plugins MainActivity/MainApplication initialise
// (CurrentActivity, Rg.Plugins.Popup, ZXing, FFImageLoading, Xamarin.Forms.Maps, AppShortcuts,
// Messier16, Plugin.Permissions, Syncfusion namespaces): only the members Evrelor calls.
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        Android.Content.Context AppContext { get; }
        void Init(Activity activity, Bundle bundle);
        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    /// <summary>Tracks the application and the activity in the foreground.</summary>
    sealed class CurrentActivityImplementation : ICurrentActivity
    {
        Activity _activity;
        Application _application;

        public Activity Activity
        {
            get => _activity ?? Activity.Current;
            set => _activity = value;
        }

        public Android.Content.Context AppContext => _application ?? Application.Context;

        public void Init(Activity activity, Bundle bundle) => _activity = activity;

        public void Init(Application application) => _application = application;
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Popup pages are drawn by the launcher's screen; nothing native to prepare.</summary>
        public static void Init(Android.Content.Context context, Bundle bundle)
        {
            IsInitialized = true;
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        /// <summary>The scanner view needs no renderer registration here.</summary>
        public static void Init()
        {
        }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public static Application Application { get; private set; }

        public static void Initialize(Application application)
        {
            Application = application;
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        /// <summary>The scanner requests no permissions here, so no result is ever its own.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static bool FastRenderers { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            FastRenderers = enableFastRenderer ?? false;
        }
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            IsInitialized = true;
        }
    }
}

namespace Plugin.AppShortcuts
{
    public interface IAppShortcuts
    {
        void Init();
    }

    public static class CrossAppShortcuts
    {
        public static IAppShortcuts Current { get; } = new AppShortcutsImplementation();
    }

    sealed class AppShortcutsImplementation : IAppShortcuts
    {
        /// <summary>The app adds no shortcuts, so there is nothing to restore.</summary>
        public void Init()
        {
        }
    }
}

namespace Messier16.Forms.Android.Controls
{
    public static class Messier16Controls
    {
        /// <summary>The controls are drawn by the launcher's screen; no renderers to register.</summary>
        public static void InitAll()
        {
        }
    }
}

namespace Plugin.Permissions
{
    /// <summary>Android side of Plugin.Permissions: matches request results to its own requests.</summary>
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>The shared part grants without asking Android, so no request code is ever its own.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }
}

namespace Syncfusion.SfImageEditor.XForms.Droid
{
    // Namespace named by MainActivity's usings; nothing in it is called.
    static class NamespaceAnchor
    {
    }
}

namespace Syncfusion.SfRangeSlider.Android
{
    // Namespace named by MainActivity's usings; nothing in it is called.
    static class NamespaceAnchor
    {
    }
}
