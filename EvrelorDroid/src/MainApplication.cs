/*
 * Sets up process-wide services when the app starts: the current-activity tracker, Firebase push
 * notifications with a default channel and two action categories, and tap handlers for push and
 * local notifications. Both tap handlers pass whatever intervention id they find to
 * OpenIntervention.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.CurrentActivity;

namespace Evrelor.Droid
{
    [Application]
    public class MainApplication : Android.App.Application
    {
        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transer)
          : base(handle, transer)
        {
        }
        public override void OnCreate()
        {
            base.OnCreate();
            // Starts activity lifecycle tracking so plugins can reach the current activity. It has
            // to run before anything asks for that activity.
            CrossCurrentActivity.Current.Init(this);

            // Notification channels exist from Android 8.0 (API 26) on, so the default channel id
            // and name are set only there.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                Plugin.FirebasePushNotification.FirebasePushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                Plugin.FirebasePushNotification.FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }

            // Two categories are registered. "message" has foreground Reply and Forward actions.
            // "request" has Accept and Reject actions with the "check" and "cancel" icons.
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.Initialize(this, new Plugin.FirebasePushNotification.NotificationUserCategory[]
            {
                new Plugin.FirebasePushNotification.NotificationUserCategory("message",new List<Plugin.FirebasePushNotification.NotificationUserAction> {
                    new Plugin.FirebasePushNotification.NotificationUserAction("Reply","Reply" ,Plugin.FirebasePushNotification.NotificationActionType.Foreground),
                    new Plugin.FirebasePushNotification.NotificationUserAction("Forward","Forward",Plugin.FirebasePushNotification.NotificationActionType.Foreground)
                }),
                new Plugin.FirebasePushNotification.NotificationUserCategory("request",new List<Plugin.FirebasePushNotification.NotificationUserAction> {
                    new Plugin.FirebasePushNotification.NotificationUserAction("Accept", "Accept", Plugin.FirebasePushNotification.NotificationActionType.Default, "check"),
                    new Plugin.FirebasePushNotification.NotificationUserAction("Reject", "Reject", Plugin.FirebasePushNotification.NotificationActionType.Default, "cancel")
                })
            }, false, true, true);
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.IconResource = Resource.Mipmap.ic_launcher;
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.OnNotificationReceived += delegate (object s, Plugin.FirebasePushNotification.FirebasePushNotificationDataEventArgs p) { };
            // Reads "interventionId" from the push data. Missing data or a missing key passes
            // null, which OpenIntervention ignores.
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
                OpenIntervention(p.Data != null && p.Data.TryGetValue("interventionId", out var id) ? id?.ToString() : null);
            // A tapped local notification passes its ReturningData as the id. A null request gives
            // null.
            Plugin.LocalNotification.LocalNotificationCenter.Current.NotificationActionTapped += e => OpenIntervention(e.Request?.ReturningData);
        }

        /// <summary>
        /// A tapped notification that names an intervention (a push's "interventionId", a local
        /// notification's returning data) opens it as a widget row does: the id is stored and App
        /// opens it over the map when it starts or comes back.
        /// </summary>
        static void OpenIntervention(string interventionId)
        {
            // Null, empty or blank ids are dropped, so a tap without an id leaves any previously
            // stored id in place.
            if (!string.IsNullOrWhiteSpace(interventionId))
            {
                Xamarin.Essentials.Preferences.Set("interventionId", interventionId);
            }
        }
    }
}
