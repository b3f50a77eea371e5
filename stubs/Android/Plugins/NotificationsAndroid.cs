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

        /// <summary>
        /// A tapped notification's intent carries its message id and data: OnNotificationOpened gets
        /// the data.
        /// </summary>
        public static void ProcessIntent(Activity activity, Intent intent)
        {
            var extras = intent?.Extras;
            if (extras == null || !extras.ContainsKey("google.message_id"))
            {
                return;
            }
            var data = extras.KeySet().ToDictionary(k => k, k => extras.Get(k));
            ((FirebasePushNotificationImplementation)CrossFirebasePushNotification.Current).OpenNotification(data);
        }

        /// <summary>
        /// The intent of a push notification the plugin shows: to NotificationActivityType (else the
        /// launcher activity) with NotificationActivityFlags, the data and a message id as extras.
        /// </summary>
        internal static Intent TapIntent(IDictionary<string, string> data)
        {
            var context = Application.Context;
            var intent = NotificationActivityType != null
                ? new Intent(context, NotificationActivityType)
                : context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            intent.AddFlags(NotificationActivityFlags);
            intent.PutExtra("google.message_id", "0:" + DateTime.UtcNow.Ticks);
            foreach (var item in data)
            {
                intent.PutExtra(item.Key, item.Value);
            }
            return intent;
        }
    }
}

namespace Plugin.LocalNotification
{
    /// <summary>A notification the app shows; ReturningData comes back when it is tapped.</summary>
    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ReturningData { get; set; }
    }

    public class NotificationActionEventArgs : EventArgs
    {
        /// <summary>ActionId of a tap on the notification itself.</summary>
        public const int TapActionId = -1;

        public int ActionId { get; set; }
        public NotificationRequest Request { get; set; }
        public bool IsTapped => ActionId == TapActionId;
    }

    public delegate void NotificationActionTappedEventHandler(NotificationActionEventArgs e);

    public interface INotificationService
    {
        event NotificationActionTappedEventHandler NotificationActionTapped;
    }

    public static class LocalNotificationCenter
    {
        /// <summary>Extra key a local notification puts in the intent it opens.</summary>
        public const string ReturnRequest = "Plugin.LocalNotification.RETURN_REQUEST";
        const string NotificationId = "Plugin.LocalNotification.NOTIFICATION_ID";

        public static INotificationService Current { get; } = new NotificationService();

        /// <summary>
        /// True when the intent comes from a local notification tap; NotificationActionTapped then
        /// gets its request.
        /// </summary>
        public static bool NotifyNotificationTapped(Intent intent)
        {
            if (intent == null || !intent.HasExtra(ReturnRequest))
            {
                return false;
            }
            var request = new NotificationRequest
            {
                NotificationId = intent.GetIntExtra(NotificationId, 0),
                ReturningData = intent.GetStringExtra(ReturnRequest),
            };
            ((NotificationService)Current).Tap(request);
            return true;
        }

        /// <summary>The intent a shown notification opens: the launcher activity with the request.</summary>
        internal static Intent TapIntent(NotificationRequest request)
        {
            var context = Application.Context;
            var intent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            intent.PutExtra(NotificationId, request.NotificationId);
            intent.PutExtra(ReturnRequest, request.ReturningData ?? "");
            return intent;
        }

        sealed class NotificationService : INotificationService
        {
            public event NotificationActionTappedEventHandler NotificationActionTapped;

            public void Tap(NotificationRequest request)
            {
                NotificationActionTapped?.Invoke(new NotificationActionEventArgs { ActionId = NotificationActionEventArgs.TapActionId, Request = request });
            }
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
