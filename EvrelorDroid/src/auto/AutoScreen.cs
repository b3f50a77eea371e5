/*
 * Root car screen listing the current interventions. loadData fetches them off the UI thread,
 * swaps them into the interventions list on the main looper and calls Invalidate, so the host asks
 * OnGetTemplate again. Each row opens InterventionDetailScreen through OpenDetail. A MybroadCast
 * receiver, registered and unregistered with the screen's lifecycle, runs loadData whenever the
 * reload broadcast arrives.
 */
using System;

using Android.Content;

using AndroidX.Lifecycle;
using AndroidX.Car.App;
using AndroidX.Car.App.Model;

using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.Droid.auto
{
	public class AutoScreen : Screen, AndroidX.Lifecycle.ILifecycleEventObserver
    {
        private MybroadCast broadcastReceiver;
        private CarContext context = null;
        List<Intervention> interventions = new List<Intervention>();
        public AutoScreen(CarContext context) : base(context)
        {
            this.context = context;
            // Loading starts in the constructor, so the first template can be empty until the
            // results arrive and Invalidate runs.
            loadData();

            this.Lifecycle.AddObserver(this);
            broadcastReceiver = new MybroadCast();
            broadcastReceiver.OnReloaded += (sender, e) =>
            {
                loadData();
            };
        }

        public void OnStateChanged(ILifecycleOwner p0, Lifecycle.Event p1)
        {
            // The receiver follows the screen's lifecycle, so reload broadcasts only reach a
            // screen between OnCreate and OnDestroy.
            if (p1 == Lifecycle.Event.OnCreate)
            {
                IntentFilter intentfilter = new IntentFilter();
                intentfilter.AddAction(MybroadCast.action);

                context.RegisterReceiver(broadcastReceiver, intentfilter);
            }
            else if (p1 == Lifecycle.Event.OnDestroy)
            {
                context.UnregisterReceiver(broadcastReceiver);
            }
        }

        
        public void loadData()
		{
			Task.Run(async () =>
			{
				// The car host can start this screen while the app is closed, so the database
				// connection is opened here if it is not open yet.
				if (App.LocalDb == null) App.LocalDb = new Evrelor.Droid.Services.LocalDbService().GetDbConnection();

				var service = new Evrelor.Services.InterventionService();

				var results = await service.GetInterventions(DateTime.Now, AppSettings.MobileShowNotDone, 0);


				return results;

			}).ContinueWith(task =>
			{
				// Android's main thread: the car's screen also runs when the app, and so Xamarin.Forms, has not started.
				new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
				{
					// A failed load keeps the previous rows and skips Invalidate.
					if (task.Status == TaskStatus.RanToCompletion)
					{
						interventions.Clear();
						interventions.AddRange(task.Result == null ? new List<Evrelor.Models.Intervention>() : task.Result);

						Invalidate();
					}
				});

			});
		}



    public override AndroidX.Car.App.Model.ITemplate OnGetTemplate()
        {
            var listBuilder = new ItemList.Builder();


            foreach (var intervention in interventions)
            {
                var row = createRow(intervention);
                listBuilder.AddItem(row);

            }

            

            var builder = new ListTemplate.Builder()
                    .SetSingleList(listBuilder.Build())
                    .SetTitle("Evrelor")
                    .SetHeaderAction(AndroidX.Car.App.Model.Action.AppIcon);

            return builder.Build();
        }

        private AndroidX.Car.App.Model.Row createRow(Intervention intervention)
        {
            // Example: Code 42 and Nom "Boiler" give the title "N° 42  - Boiler". With no Nom the
            // title is "N° 42 " with a trailing space. A missing client, phone or address becomes
            // empty text.
            return new Row.Builder()
                                .SetImage(new CarIcon.Builder(CarIcon.AppIcon).Build(), Row.ImageTypeLarge)
                                .SetTitle($"N° {intervention?.Code ?? 0} {(string.IsNullOrEmpty(intervention?.Nom) ? "" : " - " + intervention?.Nom)}")
                                .AddText($"{intervention?.Client?.Title ?? ""} - {intervention?.Client?.PhoneMobile ?? ""}")
                                .AddText(intervention?.Address?.FullAddressNoCode ?? "")
                                .SetOnClickListener(new OpenDetail(CarContext, ScreenManager, intervention))
                                .SetBrowsable(true)
                                .Build();


        }
    }

    /// <summary>
    /// Click listener holding one row's intervention. A tap pushes that intervention's detail
    /// screen onto the screen stack, and Back pops it again.
    /// </summary>
    class OpenDetail : Java.Lang.Object, AndroidX.Car.App.Model.IOnClickListener
    {
        AndroidX.Car.App.CarContext context;
        AndroidX.Car.App.ScreenManager screenManager;
        Evrelor.Models.Intervention intervention;

        public OpenDetail(CarContext context, ScreenManager screenManager, Evrelor.Models.Intervention intervention)
        {
            this.context = context;
            this.screenManager = screenManager;
            this.intervention = intervention;
        }

        public void OnClick()
        {
            screenManager.Push(new InterventionDetailScreen(context, intervention));
        }
    }

    [BroadcastReceiver(Enabled = true, Exported = true)]
    [Android.App.IntentFilter(new[] { "com.evrelor.v3.RELOAD_AUTO_SCREEN" })]
    class MybroadCast : BroadcastReceiver
    {
        // Has to equal the manifest filter and the action that AndroidDevice.NotifyWidgetChanged
        // sends.
        public static readonly string action = "com.evrelor.v3.RELOAD_AUTO_SCREEN";
        public event EventHandler OnReloaded;
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action.Equals(action))
            {
                OnReloaded?.Invoke(this, null);
            }
        }
    }
}
