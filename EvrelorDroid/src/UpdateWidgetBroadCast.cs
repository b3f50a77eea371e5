/*
 * Receiver for the widget reload action. On a matching broadcast it raises OnReloaded, which each
 * live ListProvider handles by reloading its rows.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;


namespace Evrelor.Droid
{
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { "com.evrelor.v3.RELOAD_WIDGET" })]
    class UpdateWidgetBroadCast : BroadcastReceiver
    {
        public static readonly string action = "com.evrelor.v3.RELOAD_WIDGET";
        public event EventHandler OnReloaded;
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action.Equals(action))
            {
                // Event args are null. Handlers only use the fact that the event fired.
                OnReloaded?.Invoke(this, null);
            }
        }
    }
}
