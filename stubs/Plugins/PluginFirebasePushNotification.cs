// Stand-in for Plugin.FirebasePushNotification, shared part (not served here): only the members Evrelor
// calls. The Android manager classes live in the Android stand-in; it may set the token and deliver
// notifications through FirebasePushNotificationImplementation.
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

    public interface IFirebasePushNotification
    {
        /// <summary>
        /// The device's registration token; null until registered.
        /// </summary>
        string Token { get; }

        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new FirebasePushNotificationImplementation();
    }

    public sealed class FirebasePushNotificationImplementation : IFirebasePushNotification
    {
        public string Token { get; set; }

        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        /// <summary>
        /// Delivers an incoming notification's data to the subscribers.
        /// </summary>
        public void ReceiveNotification(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }
    }
}
