/*
 * Builds the header template for vehicle groups on the intervention detail page. Each header shows
 * a bold label bound to the item's TextVehicle and two arrow image buttons. The buttons'
 * visibility follows the Expanded property of the shared vehicleView object: one binding is
 * direct, and the other passes through the converter found under ReverseBoolConverter. Two helpers
 * load the arrow images by key and look up the converter in the page's resources, then the
 * application's.
 */
using Evrelor.Models;

using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {
        private DataTemplate CreateVehicleHeaderTemplate()
        {
            // The factory runs each time the template is applied, so every header gets its own
            // views; bindings without a source resolve against that header's item.
            return new DataTemplate(() =>
            {
                var header = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 40d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var vehicleLabel = new Label
                {
                    Margin = new Thickness(8d, 0d, 8d, 0d),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                vehicleLabel.SetBinding(Label.TextProperty, "TextVehicle");
                header.Children.Add(vehicleLabel);

                // Both buttons are disabled, so they only show state and take no input.
                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5d),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    Source = LoadImageResource("ic_up.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The source is vehicleView, not the item, so every header follows one shared
                // Expanded value; when it is true, the up arrow shows.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: vehicleView));
                header.Children.Add(collapseButton);

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5d),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    Source = LoadImageResource("ic_down.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Inverted visibility: when Expanded is true, the down arrow is hidden.
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindResourceConverter("ReverseBoolConverter"), source: vehicleView));
                header.Children.Add(expandButton);

                return header;
            });
        }

        private static ImageSource LoadImageResource(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            // ProvideValue gets no service provider, so the image is resolved from the key alone.
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }

        private IValueConverter FindResourceConverter(string key)
        {
            object value;
            // Page resources are searched first, so a page-level entry shadows an application one.
            // The result is null if neither holds the key or the value is not an IValueConverter.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
