/*
 * Android side of IDevice. It reads the device's Android ID, tells whether the process is at
 * foreground importance, and broadcasts reload actions to the widget list and the car screen.
 */
using System.Text;
using Evrelor.IServices;
using Android.App;
using Android.Provider;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(Evrelor.Droid.Services.AndroidDevice))]
namespace Evrelor.Droid.Services
{
    class AndroidDevice : IDevice
    {
        public string GetIdentifier()
        {
            var serverid = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            return serverid;
        }

        public bool appIsInBackground()
        {
            bool isInBackground;

            ActivityManager.RunningAppProcessInfo myProcess = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(myProcess);

            // Any importance other than Foreground counts as background, including visible or
            // service.
            isInBackground = myProcess.Importance != Importance.Foreground;

            return isInBackground;
        }

        /// <summary>
        /// Only ListProvider and AutoScreen instances that are currently alive and subscribed to
        /// OnReloaded react to these two broadcasts. With none alive, nothing reloads.
        /// </summary>
        public void NotifyWidgetChanged()
        {
            var context = Android.App.Application.Context;
            Intent intent = new Intent();
            intent.SetAction(UpdateWidgetBroadCast.action);
            Application.Context.SendBroadcast(intent);

            intent = new Intent();
            intent.SetAction(auto.MybroadCast.action);
            Application.Context.SendBroadcast(intent);
        }
    }
}
