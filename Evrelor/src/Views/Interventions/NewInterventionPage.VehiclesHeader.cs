/*
 * Builds the header template for the vehicles section: a thin grey rule, a light bar holding a
 * bold translated title and an up/down arrow pair, then a second grey rule. Both arrows are bound
 * to the Expanded property of VehicleV with opposite logic, so exactly one shows and tells whether
 * the section is open. The arrows are disabled, so they only show state and take no taps.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        DataTemplate CreateVehiclesHeaderTemplate()
        {
            // The factory runs each time the template is instantiated, so every header gets its
            // own views and its own bindings to VehicleV.
            return new DataTemplate(() =>
            {
                // Zero spacing keeps the two grey rules flush against the bar.
                var root = new StackLayout { Spacing = 0 };

                root.Children.Add(new BoxView
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                var header = new StackLayout
                {
                    Spacing = 0,
                    BackgroundColor = Color.WhiteSmoke,
                    HeightRequest = 38,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var title = new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = (string)new TranslateExtension { Key = "text_vehicles" }.ProvideValue(null),
                    Margin = new Thickness(10, 0, 10, 0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                header.Children.Add(title);

                var upButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = (ImageSource)new ImageResourceExtension { Key = "ic_up.png" }.ProvideValue(null),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The explicit source means the template's binding context is ignored; this arrow
                // shows while Expanded is true.
                upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: VehicleV));
                header.Children.Add(upButton);

                // The page's resources are searched first, then the application's; if neither
                // holds the key, the value ends up null.
                object reverseBoolConverter;
                if (!Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter))
                    Application.Current.Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter);

                var downButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = (ImageSource)new ImageResourceExtension { Key = "ic_down.png" }.ProvideValue(null),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Inverted through the converter: Expanded false gives true, so the down arrow
                // shows while the up arrow hides.
                downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: (IValueConverter)reverseBoolConverter, source: VehicleV));
                header.Children.Add(downButton);

                root.Children.Add(header);

                root.Children.Add(new BoxView
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                return root;
            });
        }
    }
}
