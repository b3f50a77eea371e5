/*
 * Supplies the rows of the home-screen widget's list. Construction or a reload broadcast runs
 * populateListItem, which reads the current interventions off the UI thread and rebuilds the
 * static listItemList. It then asks AppWidgetManager to refresh the list of every AppWidget
 * instance, and the host calls Count and GetViewAt, which read that list. Because the list is
 * static, all factory instances share it. OnCreate and OnDestroy register and unregister the
 * reload receiver.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Android.Content;
using Android.OS;
using Android.Text;
using Android.Widget;
using Android.Graphics;

using Xamarin.Essentials;
using Xamarin.Forms;

using Evrelor.Models;

using Color = Android.Graphics.Color;


namespace Evrelor.Droid
{
    /// <summary>
    /// Flat view data for one widget row, copied from an Intervention so that GetViewAt needs no
    /// database access.
    /// </summary>
    public class ListItem
    {
        public string legaltitle;
        public string title;
        public string fulladdress;
        public string datetime;
        public string status;
        public string Id;
        public int priority;
        public int isDone;
        public int intLock;

        public bool disableEditStatus;

        public ListItem() { }
    }

    public class ListProvider : Java.Lang.Object, RemoteViewsService.IRemoteViewsFactory
    {
        Context context;
        private UpdateWidgetBroadCast broadcastReceiver;
        static List<ListItem> listItemList = new List<ListItem>();
        static string WidgetClick = "WidgetClick";

        public ListProvider(Context contextNew)
        {
            context = contextNew;
            broadcastReceiver = new UpdateWidgetBroadCast();

            // The handler is attached before OnCreate registers the receiver, so every reload
            // broadcast the receiver gets rebuilds the rows.
            broadcastReceiver.OnReloaded += (sender, e) =>
            {
                populateListItem();
            };

            populateListItem();
        }

        /// <summary>
        /// Priorities 1 to 5 each get their own colour. Any other value falls back to LightGray,
        /// the same colour as 2.
        /// </summary>
        public Color priorityToColor(int value)
        {
            switch (value)
            {
                case 1:
                    return Color.ParseColor("#5cb85c");
                case 2:
                    return Color.LightGray;
                case 3:
                    return Color.ParseColor("#337ab7");
                case 4:
                    return Color.ParseColor("#f0ad4e");
                case 5:
                    return Color.ParseColor("#d9534f");
                default:
                    return Color.LightGray;
            }
        }
        /// <summary>
        /// French labels for priorities 1 to 5. Any other value gives an empty string, so an
        /// unknown priority shows a blank label.
        /// </summary>
        public string priorityToText(int value)
        {
            switch (value)
            {
                case 1:
                    return "Faible";
                case 2:
                    return "Normal";
                case 3:
                    return "Haut";
                case 4:
                    return "Urgent";
                case 5:
                    return "Immédiat";
                default:
                    return "";
            }
        }

        private void populateListItem()
		{
			try
			{
				Task.Run(async () =>
				{
					// The widget can run while the app is closed, so the database connection is
					// opened here if App has not opened it yet.
					if (App.LocalDb == null) App.LocalDb = new Evrelor.Droid.Services.LocalDbService().GetDbConnection();

					var service = new Evrelor.Services.InterventionService();

					var results = await service.GetInterventions(DateTime.Now, AppSettings.MobileShowNotDone, 0);


					return results;

				}).ContinueWith(task =>
				{
					// Android's main thread: the widget also runs when the app, and so Xamarin.Forms, has not started.
					new Handler(Looper.MainLooper).Post(() =>
					{
						// A faulted or cancelled load skips this block, so the widget keeps its
						// previous rows. The outer try only sees errors raised while starting the
						// task.
						if (task.Status == TaskStatus.RanToCompletion)
						{
							var interventions = task.Result ?? new List<Evrelor.Models.Intervention>();

							listItemList.Clear();

							foreach (Evrelor.Models.Intervention intervetion in interventions)
							{
								var item = new ListItem();
								item.Id = intervetion.Id.ToString();
								item.priority = intervetion.Priority;
								// Example: Code 42 and Nom "Boiler" give "N° 42 Boiler". A missing
								// client or address leaves those fields null and their text views
								// empty.
								item.legaltitle = "N° " + intervetion.Code.ToString() + " " + intervetion.Nom;
								if (intervetion.Client != null) item.title = intervetion.Client.Title;
								if (intervetion.Address != null) item.fulladdress = intervetion.Address.FullAddress;
								item.datetime = intervetion.DateTime;
								item.isDone = intervetion.IsDone;
								item.intLock = intervetion.IntLock;

								listItemList.Add(item);
							}

							Android.Appwidget.AppWidgetManager manger = Android.Appwidget.AppWidgetManager.GetInstance(context);
							int[] appIds = manger.GetAppWidgetIds(new ComponentName(context, Java.Lang.Class.FromType(typeof(AppWidget))));



							// The host then calls OnDataSetChanged and re-reads Count and
							// GetViewAt for each listed widget.
							manger.NotifyAppWidgetViewDataChanged(appIds, Resource.Id.widget_list);
						}
					});

				});


			}
			catch (System.Exception ex)
			{

			}

			
		}

        public int Count => listItemList.Count;

        public long GetItemId(int position)
        {

            return position;
        }

        public RemoteViews GetViewAt(int position)
        {
            //Get the row list and set the data in the list view

            RemoteViews _RV = new RemoteViews(context.PackageName, Resource.Layout.listitem);

            try
            {
				// A position beyond a list that a reload has shrunk throws here, and the catch
				// returns the row layout unfilled.
				ListItem item = listItemList[position];

				_RV.SetTextViewText(Resource.Id.IDpriority, priorityToText(item.priority));
                _RV.SetTextColor(Resource.Id.IDpriority, priorityToColor(item.priority));

                _RV.SetTextViewText(Resource.Id.IDtitle, item.legaltitle);
				_RV.SetTextViewText(Resource.Id.IDname, item.title);
				_RV.SetTextViewText(Resource.Id.IDaddress, item.fulladdress);
				_RV.SetTextViewText(Resource.Id.IDdate, item.datetime);


				_RV.SetImageViewResource(Resource.Id.IDone, GetImageResource(item.isDone, item.intLock));

				// Android merges this fill-in intent into the template that AppWidget sets on the
				// list. The tap broadcast therefore reaches AppWidget.OnReceive with this row's
				// "id" extra.
				_RV.SetOnClickFillInIntent(Resource.Id.Widget_Item, GetPendingSelfIntent(item.Id, WidgetClick));

			}
            catch (System.Exception ex)
            {
                //error while binding the data
            }

            return _RV;

        }

        /// <summary>
        /// Chooses among three statuses (done, will-be-done, anything else), each with a locked
        /// variant when LockStatus is 1. Example: Done with intLock 0 gives checkbox_marked_circle,
        /// and intLock 1 gives checkbox_marked_circle_lock.
        /// </summary>
        private int GetImageResource(int IsChecked, int LockStatus)
        {
            switch (IsChecked)
            {
                case (int)TodoItemStatus.Done:
                    return LockStatus == 1 ? Resource.Mipmap.checkbox_marked_circle_lock : Resource.Mipmap.checkbox_marked_circle;

                case (int)TodoItemStatus.WillBeDone:
                    return LockStatus == 1 ? Resource.Mipmap.cog_lock : Resource.Mipmap.cog;

                default:
                    return LockStatus == 1 ? Resource.Mipmap.checkbox_blank_circle_lock : Resource.Mipmap.checkbox_blank_circle;
            }
        }

        private Intent GetPendingSelfIntent(string id, string action)
        {

            Bundle extras = new Bundle();
            extras.PutString("id", id);

            Intent bIntent = new Intent();
            bIntent.SetAction(action);
            bIntent.PutExtras(extras);

            return bIntent;
        }

        public RemoteViews LoadingView => null;

        public int ViewTypeCount => 1;

        public bool HasStableIds => true;

        public void OnCreate()
        {
            IntentFilter intentfilter = new IntentFilter();
            intentfilter.AddAction(UpdateWidgetBroadCast.action);

            // The receiver is registered at runtime on the factory's context, so reload broadcasts
            // reach this factory only between OnCreate and OnDestroy.
            context.RegisterReceiver(broadcastReceiver, intentfilter);
        }

        /// <summary>
        /// Nothing to load here, because populateListItem rebuilds the rows before it notifies the
        /// host.
        /// </summary>
        public void OnDataSetChanged()
        {
        }

        public void OnDestroy()
        {
            context.UnregisterReceiver(broadcastReceiver);
        }
    }
}
