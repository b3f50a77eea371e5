/*
 * Builds a data template for the intervention detail page that stacks a grey horizontal separator
 * above a padded list of vehicle links. The list binds to Intervention.VehicleLinks on the
 * inherited binding context, and each row shows that item's VehicleTitle as a bold label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Evrelor.Views.Interventions
{
	public partial class InterventionDetailPage : ContentPage
	{
		private DataTemplate CreateVehicleLinksTemplate()
		{
			// The factory runs whenever the template is instantiated, so each host gets its own
			// views.
			return new DataTemplate(() =>
			{
				var container = new StackLayout
				{
					Spacing = 0,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				var separator = new Separator
				{
					BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Start
				};
				separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
				container.Children.Add(separator);

				var listview = new ExtendedStackLayout
				{
					StyleId = "listview",
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				listview.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(8));
				// The path resolves against the instantiated view's binding context, which must
				// expose Intervention.VehicleLinks.
				listview.SetBinding(ExtendedStackLayout.ItemsSourceProperty, new Binding("Intervention.VehicleLinks"));
				// Zero spacing keeps the rows tight inside the 8-unit padding.
				listview.SetValue(StackLayout.SpacingProperty, 0d);
				listview.SetValue(ExtendedStackLayout.ItemTemplateProperty, new DataTemplate(() =>
				{
					var label = new Label
					{
						FontAttributes = FontAttributes.Bold,
						FontSize = 16,
						TextColor = Color.Black
					};
					// For example, a VehicleTitle of "Truck 12" displays as "- Truck 12".
					label.SetBinding(Label.TextProperty, new Binding("VehicleTitle", stringFormat: "- {0}"));
					return label;
				}));
				container.Children.Add(listview);

				return container;
			});
		}
	}
}
