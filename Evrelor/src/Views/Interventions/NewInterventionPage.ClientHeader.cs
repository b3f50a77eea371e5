/*
 * Builds, in code, the group header shown above a client section of a new intervention page and
 * returns it as an untyped object. The header stacks a thin grey line, a row with a client icon, a
 * bold client label and up/down arrows, and a second grey line. The label follows the header's
 * binding context, while the arrows follow the Expanded value of ClientV. Images come from
 * GetImageResource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
		private object LoadClientGroupHeaderTemplate() {
			// Spacing 0 keeps the heights exact: a 1-unit line, a 38-unit row and another 1-unit
			// line add up to the 40 requested here.
			var extendGroupHeaderTemplate = new StackLayout {
				Spacing = 0,
				HeightRequest = 40
			};

			extendGroupHeaderTemplate.Children.Add(new BoxView {
				BackgroundColor = new Color(0.800000011920929, 0.800000011920929, 0.800000011920929, 1),
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand
			});

			var headerLayout = new StackLayout {
				Spacing = 0,
				BackgroundColor = Color.WhiteSmoke,
				HeightRequest = 38,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center
			};

			headerLayout.Children.Add(new Image {
				Margin = new Thickness(10, 0, 5, 0),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				Aspect = Aspect.AspectFit,
				Source = GetImageResource("ic_clients.png"),
				WidthRequest = 25,
				HeightRequest = 25
			});

			var labelClient = new Label {
				FontSize = 14,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(0, 0, 10, 0),
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			// With no source given, "LabelClient" is resolved against whatever binding context the
			// header inherits where it is placed.
			labelClient.SetBinding(Label.TextProperty, "LabelClient");
			headerLayout.Children.Add(labelClient);

			// Both arrow buttons are disabled, so they show state rather than handle taps.
			var ibExpand = new ImageButton {
				Padding = new Thickness(5),
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.End,
				IsEnabled = false,
				Source = GetImageResource("ic_up.png"),
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			// The source is ClientV and not the binding context, so both arrows track one object's
			// Expanded value.
			ibExpand.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: ClientV));
			headerLayout.Children.Add(ibExpand);

			var ibCollapse = new ImageButton {
				Padding = new Thickness(5),
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.End,
				IsEnabled = false,
				Source = GetImageResource("ic_down.png"),
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			// The same Expanded value is passed through the converter registered as
			// ReverseBoolConverter before it sets this arrow's visibility.
			ibCollapse.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: ClientV));
			headerLayout.Children.Add(ibCollapse);

			extendGroupHeaderTemplate.Children.Add(headerLayout);

			extendGroupHeaderTemplate.Children.Add(new BoxView {
				BackgroundColor = new Color(0.800000011920929, 0.800000011920929, 0.800000011920929, 1),
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand
			});

			return extendGroupHeaderTemplate;
		}

		private static ImageSource GetImageResource(string key) {
			// ProvideValue is called directly with a null service provider, and its result is cast
			// to ImageSource.
			return (ImageSource)((IMarkupExtension)new ImageResourceExtension { Key = key }).ProvideValue(null);
		}
	}
}
