// Stand-in for Plugin.FirebasePushNotification, shared part (not served here): only the members Evrelor
// calls. The Android manager classes live in the Android stand-in; it may set the token, deliver
// notifications and report the tapped ones through FirebasePushNotificationImplementation.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    public enum NotificationCategoryType
    {
        Default,
        Custom,
        Dismiss,
    }

    /// <summary>
    /// A tapped notification: its data, and the action (none for a tap on the notification itself).
    /// </summary>
    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "", NotificationCategoryType type = NotificationCategoryType.Default)
        {
            Data = data;
            Identifier = identifier;
            Type = type;
        }

        public IDictionary<string, object> Data { get; }

        public string Identifier { get; }

        public NotificationCategoryType Type { get; }
    }

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        /// <summary>
        /// The device's registration token; null until registered.
        /// </summary>
        string Token { get; }

        event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new FirebasePushNotificationImplementation();
    }

    public sealed class FirebasePushNotificationImplementation : IFirebasePushNotification
    {
        public string Token { get; set; }

        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        /// <summary>
        /// The user tapped a notification with this data (the Android part reads it from the intent).
        /// </summary>
        public void OpenNotification(IDictionary<string, object> data)
        {
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));
        }

        /// <summary>
        /// Delivers an incoming notification's data to the subscribers.
        /// </summary>
        public void ReceiveNotification(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }
    }
}
