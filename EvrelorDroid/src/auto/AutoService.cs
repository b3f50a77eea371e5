/*
 * Entry point for the car app host. AutoService validates the connecting host and creates a
 * MySession per session, whose first screen is AutoScreen. InterventionDetailScreen shows one
 * intervention as a pane with planning, done, customer and address rows plus Navigate and Dial
 * actions. OnActionClicked runs those actions by starting car-app intents.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;

using AndroidX.Car.App;
using AndroidX.Car.App.Model;
using AndroidX.Car.App.Validation;
using AndroidX.Lifecycle;

namespace Evrelor.Droid.auto
{
    [Service(Exported = true, Name = "Evrelor.Droid.auto.AutoService")]
    public class AutoService : CarAppService
    {
        public override HostValidator CreateHostValidator()
        {
            // Debuggable builds accept any host, such as a desktop head unit. Other builds accept
            // only the hosts listed in the hosts_allowlist_sample array resource.
            if (Application.Context.ApplicationInfo != null && (Application.Context.ApplicationInfo.Flags & ApplicationInfoFlags.Debuggable) != 0)
            {
                return HostValidator.AllowAllHostsValidator;
            }

            return new HostValidator.Builder(Application.Context).AddAllowedHosts(Resource.Array.hosts_allowlist_sample).Build();
        }

        public override Session OnCreateSession()
        {
            // A new session for each connection. The session's CarContext becomes the screen's
            // context.
            return new MySession();
        }


    }



    public class MySession : Session
    {

        public override Screen OnCreateScreen(Intent intent)
        {
            // The intent that started the session is not read, so every session opens on the
            // intervention list.
            return new AutoScreen(CarContext);
        }
    }

    public class InterventionDetailScreen : Screen
    {
        private Evrelor.Models.Intervention intervention;

        public InterventionDetailScreen(CarContext context, Evrelor.Models.Intervention intervention) : base(context)
        {
            this.intervention = intervention;
        }
			

		public override ITemplate OnGetTemplate()
        {
            var dpPanel = new Pane.Builder();

            // Navigate and Dial both pass this screen's CarContext and intervention to
            // OnActionClicked, which builds the matching intent when tapped.
            dpPanel.AddAction(
                new AndroidX.Car.App.Model.Action.Builder()
                    .SetTitle("Navigate")
                    .SetBackgroundColor(CarColor.Blue)
                    .SetOnClickListener(new OnActionClicked(CarContext, ActionType.OpenMap, intervention))
                    .Build());

            dpPanel.AddAction(
                new AndroidX.Car.App.Model.Action.Builder()
                    .SetTitle("Dial")
                    .SetOnClickListener(new OnActionClicked(CarContext, ActionType.OpenCall, intervention))
                    .SetBackgroundColor(CarColor.Blue)
                    .Build());

            // Every field falls back to an empty string, so even a null intervention renders the
            // labels with blank values.
            dpPanel.AddRow(
                new Row.Builder()
                                .SetTitle("Planing")
                                .AddText($"Time: {intervention?.PlanningDates ?? ""} {intervention?.PlanningTime ?? ""}")
                                .AddText($"Comment: {intervention?.PlanningComment ?? ""}")
                                .Build());

            dpPanel.AddRow(
                new Row.Builder()
                    .SetTitle("Done")
                                .AddText($"Time: {intervention?.DoneDates ?? ""} {intervention?.DoneTime ?? ""}")
                                .AddText($"Comment: {intervention?.DoneComment ?? ""}")
                                .Build());

            dpPanel.AddRow(
                new Row.Builder()
                                .SetTitle("Customer")
                                .AddText($"Title: {intervention?.Client?.Title ?? ""}")
                                .AddText($"Mobile phone: {intervention?.Client?.PhoneMobile ?? ""}")
                                .Build());

            dpPanel.AddRow(
                new Row.Builder()
                                .SetTitle("Address")
                                .AddText($"Adresse complète: {intervention?.Address?.FullAddressNoCode ?? ""}")
                                .AddText($"Comment: {intervention?.Address?.Comment ?? ""}")
                                .Build());

            // With Code 42 and Nom "Boiler" the title is "N° 42  - Boiler". The builder holds a
            // single header action, so Back, set last, is the one shown.
            return new PaneTemplate.Builder(dpPanel.Build())
                .SetTitle($"N° {intervention?.Code} {(string.IsNullOrEmpty(intervention?.Nom) ? "" : " - " + intervention?.Nom)}")
                .SetHeaderAction(AndroidX.Car.App.Model.Action.AppIcon)
                .SetHeaderAction(AndroidX.Car.App.Model.Action.Back)
            .Build();
        }

	}

    /// <summary>
    /// Holds which action to run and for which intervention. The pane creates one for each button.
    /// </summary>
    class OnActionClicked : Java.Lang.Object, AndroidX.Car.App.Model.IOnClickListener
    {
        AndroidX.Car.App.CarContext context;
        ActionType actionType;
        Evrelor.Models.Intervention intervention;

        public OnActionClicked(CarContext context, ActionType actionType, Evrelor.Models.Intervention intervention)
        {
            this.context = context;
            this.actionType = actionType;
            this.intervention = intervention;
        }

        public void OnClick()
        {

            switch (this.actionType)
            {
                case ActionType.OpenMap:
                    {
                        // Example: a FullAddressNoCode of "1 Main St" gives "geo:0,0?q=1 Main St",
                        // a search for that place. With no address the query becomes "0,0".
                        var uri = Android.Net.Uri.Parse($"geo:0,0?q={(intervention?.Address?.FullAddressNoCode ?? "0,0")}");
                        // The car navigate action hands the geo URI to a navigation app through
                        // the host. StartCarApp throws HostException if the host cannot do this,
                        // and a long toast then shows the message.
                        var intent = new Intent("androidx.car.app.action.NAVIGATE", uri);

                        try
                        {
                            this.context.StartCarApp(intent);
                        }
                        catch (HostException e)
                        {
                            CarToast.MakeText(context, "Failure starting navigation : " + e.Message, CarToast.LengthLong).Show();
                        }
                    }

                    break;
                case ActionType.OpenCall:
                    {
                        // ActionDial only puts the number in the dialer, "0" when no mobile number
                        // is known. It does not place the call.
                        var uri = Android.Net.Uri.Parse($"tel:{intervention?.Client?.PhoneMobile ?? "0"}");
                        var intent = new Intent(Intent.ActionDial, uri);

                        try
                        {
                            this.context.StartCarApp(intent);
                        }
                        catch (HostException e)
                        {
                            CarToast.MakeText(context, "Failure starting dialer : " + e.Message, CarToast.LengthLong).Show();
                        }
                    }

                    break;
            }
        }
    }

}
