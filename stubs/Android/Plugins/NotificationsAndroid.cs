// Stand-in for the Android parts of Plugin.FirebasePushNotification, Plugin.LocalNotification,
// NativeMedia and Xamarin.Essentials (Platform): only the members Evrelor calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Plugin.FirebasePushNotification
{
    public enum NotificationActionType
    {
        Default,
        AuthenticationRequired,
        Foreground,
        Destructive,
    }

    public class NotificationUserAction
    {
        public NotificationUserAction(string id, string title, NotificationActionType type = NotificationActionType.Default, string icon = "")
        {
            Id = id;
            Title = title;
            Type = type;
            Icon = icon;
        }

        public string Id { get; }
        public string Title { get; }
        public NotificationActionType Type { get; }
        public string Icon { get; }
    }

    public class NotificationUserCategory
    {
        public NotificationUserCategory(string category, List<NotificationUserAction> actions)
        {
            Category = category;
            Actions = actions;
        }

        public string Category { get; }
        public List<NotificationUserAction> Actions { get; }
    }

    /// <summary>Android set-up of push notifications: channel, categories, registration token.</summary>
    public static class FirebasePushNotificationManager
    {
        static readonly List<NotificationUserCategory> s_categories = new List<NotificationUserCategory>();

        public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";
        public static string DefaultNotificationChannelName { get; set; } = "General";
        public static Type NotificationActivityType { get; set; }
        public static ActivityFlags NotificationActivityFlags { get; set; }
        public static int IconResource { get; set; }
        public static IReadOnlyList<NotificationUserCategory> Categories => s_categories;
        /// <summary>Data of the last notification tap that opened the activity.</summary>
        public static IDictionary<string, object> LastOpened { get; private set; }

        /// <summary>
        /// Registers the categories and, with auto-registration, gives the device its token (stable for
        /// one data folder, as Firebase keeps it for an installation; new when reset).
        /// </summary>
        public static void Initialize(Android.Content.Context context, NotificationUserCategory[] categories, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            s_categories.Clear();
            s_categories.AddRange(categories ?? new NotificationUserCategory[0]);
            var implementation = (FirebasePushNotificationImplementation)CrossFirebasePushNotification.Current;
            if (autoRegistration)
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var seed = folder + (resetToken ? DateTime.UtcNow.Ticks.ToString() : "");
                using (var sha = SHA256.Create())
                {
                    implementation.Token = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)).Select(b => b.ToString("x2")));
                }
            }
        }

        /// <summary>Reads the notification data a tapped notification put in the launch intent.</summary>
        public static void ProcessIntent(Activity activity, Intent intent)
        {
            var extras = intent?.Extras;
            if (extras == null || !extras.ContainsKey("google.message_id"))
            {
                return;
            }
            LastOpened = extras.KeySet().ToDictionary(k => k, k => extras.Get(k));
        }
    }
}

namespace Plugin.LocalNotification
{
    public static class LocalNotificationCenter
    {
        /// <summary>Extra key a local notification puts in the intent it opens.</summary>
        public const string ReturnRequest = "Plugin.LocalNotification.RETURN_REQUEST";

        /// <summary>True when the intent comes from a local notification tap.</summary>
        public static bool NotifyNotificationTapped(Intent intent)
        {
            return intent != null && intent.HasExtra(ReturnRequest);
        }
    }
}

namespace NativeMedia
{
    public static class Platform
    {
        /// <summary>Request code of NativeMedia's own gallery activity.</summary>
        public const int PickRequestCode = 0x4E4D;

        public static void Init(Activity activity, Bundle bundle)
        {
        }

        /// <summary>The gallery here answers in-process, so only its own request code would match.</summary>
        public static bool CheckCanProcessResult(int requestCode, Result resultCode, Intent data) => requestCode == PickRequestCode;

        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}

namespace Xamarin.Essentials
{
    /// <summary>Android entry points of Xamarin.Essentials.</summary>
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        /// <summary>Essentials here grants without asking Android, so no request is ever pending.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }
}
