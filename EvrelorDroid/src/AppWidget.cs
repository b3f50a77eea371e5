/*
 * Drives the home-screen widget. On each update it points every widget instance at WidgetService,
 * whose ListProvider builds the list rows, and gives the list one broadcast template aimed back at
 * this receiver. A tapped row comes back here as a WidgetClick broadcast carrying that row's id.
 * The id is stored under the "interventionId" preference, and then the app's launch activity is
 * started.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;

using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Evrelor.Droid;

using Android.Content.PM;
using Android.Appwidget;
using Java.Lang;

namespace Evrelor.Droid
{
    [BroadcastReceiver(Label = "AppWidget", Exported = true)]
    [IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/appwidgetprovider")]
    public class AppWidget : AppWidgetProvider
    {

        // Action name shared with ListProvider. The pending-intent template carries it, and
        // OnReceive matches on it to tell row taps apart from the system's update broadcasts.
        static string WidgetClick = "WidgetClick";

        public override void OnReceive(Context context, Intent intent)
        {
            base.OnReceive(context, intent);

            if (WidgetClick.Equals(intent.Action))
            {
                Intent LaunchIntent = context.PackageManager.GetLaunchIntentForPackage("com.evrelor.v3");

                if (intent != null)
                {
                    Bundle extrasBundle = intent.Extras;

                    string Id = extrasBundle.GetString("id");

                    // Same preference key that MainApplication's notification tap handlers write.
                    Preferences.Set("interventionId", Id);

                    // NewTask is required because a BroadcastReceiver's context is not an
                    // Activity.
                    LaunchIntent.AddFlags(ActivityFlags.NewTask);
                    context.StartActivity(LaunchIntent);
                }
            }
        }

        private PendingIntent GetPendingSelfIntent(Context context, string action)
        {
            Intent intent = new Intent(context, typeof(AppWidget));
            intent.SetAction(action);


            // Request code 0 plus UpdateCurrent makes every call return the same PendingIntent,
            // updated in place. Mutable lets the list merge each row's fill-in intent into it.
            return PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.Mutable | PendingIntentFlags.UpdateCurrent);
        }
        

        public override void OnUpdate(global::Android.Content.Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            base.OnUpdate(context, appWidgetManager, appWidgetIds);
            var N = appWidgetIds.Length;
            for (int i = 0; i < N; ++i)
            {
                RemoteViews rv = updateWidgetListView(context, appWidgetIds[i]);
                appWidgetManager.UpdateAppWidget(appWidgetIds[i], rv);
            }
        }

        private RemoteViews updateWidgetListView(Context context, int appWidgetId)
        {
            RemoteViews _RV = new RemoteViews(context.PackageName, Resource.Layout.widget_view);
			string packageName = context.PackageName;
            Intent adapterIntent = new Intent(context, typeof(WidgetService));
            adapterIntent.SetPackage(packageName);
            adapterIntent.PutExtra("appWidgetId", appWidgetId);
            // Writing the intent, extras included, into its data URI makes it differ per widget
            // id. Android compares adapter intents by data and not by extras, so two widgets would
            // otherwise share one factory.
            adapterIntent.SetData(global::Android.Net.Uri.Parse(adapterIntent.ToUri(IntentUriType.AndroidAppScheme)));

            _RV.SetEmptyView(Resource.Id.widget_list, Resource.Id.empty_view);
			_RV.SetRemoteAdapter(Resource.Id.widget_list, adapterIntent);
			_RV.SetPendingIntentTemplate(Resource.Id.widget_list, GetPendingSelfIntent(context, WidgetClick));

			return _RV;
		}


	}

}
