/*
 * Bound by the widget host to get the list's row factory. Each request builds a new ListProvider
 * on the application context.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using Android.Content.PM;
using Android.Appwidget;
using Java.Lang;

namespace Evrelor.Droid
{
    [Service(Permission = "android.permission.BIND_REMOTEVIEWS", Exported = false)]

    public class WidgetService : RemoteViewsService
    {
        public override IRemoteViewsFactory OnGetViewFactory(Intent intent)
        {
            ListProvider provideView = new ListProvider(this.ApplicationContext);
            return provideView;
        }
    }
}
