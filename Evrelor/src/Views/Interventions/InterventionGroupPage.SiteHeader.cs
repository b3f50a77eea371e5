/*
 * Builds a reusable header row for a site section: a white, 40-unit-high horizontal strip holding
 * a bold "Site" label and two disabled arrow images. Their visibility follows the Expanded
 * property of siteView. Two helpers supply the arrow images and the converter resource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionGroupPage : ContentPage
    {
        private DataTemplate CreateSiteHeaderTemplate()
        {
            // The factory lambda runs each time the template is instantiated, so every header gets
            // its own controls, all bound to the same siteView.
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

                var title = new Label
                {
                    Margin = new Thickness(8d, 0d, 8d, 0d),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = "Site",
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                header.Children.Add(title);

                // With IsEnabled false the arrow takes no taps and only shows whether the section
                // is expanded.
                var upButton = new ImageButton
                {
                    Padding = new Thickness(5d),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The up arrow is visible while Expanded is true.
                upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: siteView));
                upButton.Source = LoadImageResource("ic_up.png");
                header.Children.Add(upButton);

                var downButton = new ImageButton
                {
                    Padding = new Thickness(5d),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The down arrow binds to the same Expanded value through the ReverseBoolConverter
                // resource, so its visibility is driven by the converted value.
                downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded",
                    converter: (IValueConverter)FindResource("ReverseBoolConverter"),
                    source: siteView));
                downButton.Source = LoadImageResource("ic_down.png");
                header.Children.Add(downButton);

                return header;
            });
        }

        /// <summary>
        /// Drives the image markup extension from code: the key goes in through its bindable
        /// property, then ProvideValue is called with no service provider.
        /// </summary>
        private static ImageSource LoadImageResource(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }

        private object FindResource(string key)
        {
            // Page-level resources win over application resources for the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Returns null when no application is running.
            return Application.Current?.Resources[key];
        }
    }
}
