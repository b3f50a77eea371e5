/*
 * Builds in code the templates for the vehicle list on the new-intervention page. An outer
 * template wraps a repeater bound to the intervention's vehicle links, and its item template
 * renders each entry as a horizontal row holding one title label. The outer bindings resolve
 * against the template's binding context, which must expose IsShowVehicle and
 * Intervention.VehicleLinks, while the item template binds VehicleTitle.
 */
using Acr.UserDialogs;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {

        private DataTemplate CreateVehicleLinksTemplate ()
        {
            // The factory runs each time the template is instantiated, so every use gets its own
            // container and repeater.
            return new DataTemplate (() =>
            {
                var container = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.Start
                };

                var vehicles = new RepeaterView
                {
                    Margin = new Thickness (16d, 10d, 16d, 0d),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // When IsShowVehicle is false, the repeater is hidden but the white container
                // stays in the layout.
                vehicles.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsShowVehicle"));
                vehicles.SetBinding (RepeaterView.ItemsSourceProperty, new Binding ("Intervention.VehicleLinks"));
                vehicles.SetValue (RepeaterView.SpacingProperty, 8d);
                vehicles.SetValue (ScrollView.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Never);
                // Each outer instance builds a new item template rather than sharing one.
                vehicles.SetValue (RepeaterView.ItemTemplateProperty, CreateVehicleItemTemplate ());

                container.Children.Add (vehicles);
                return container;
            });
        }

        private DataTemplate CreateVehicleItemTemplate ()
        {
            return new DataTemplate (() =>
            {
                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var title = new Label
                {
                    FontSize = 16d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                // The format prefixes a single space, so a title "Van 12" displays as " Van 12".
                title.SetBinding (Label.TextProperty, new Binding ("VehicleTitle", stringFormat: " {0}"));

                row.Children.Add (title);
                return row;
            });
        }
    }
}
