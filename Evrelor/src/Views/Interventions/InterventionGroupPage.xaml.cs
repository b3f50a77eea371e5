/*
 * Builds the header row for a client section of the intervention group page as a DataTemplate. The
 * row holds a bold "Client" label and two image buttons whose visibility follows the "Expanded"
 * property of clientView, so exactly one arrow shows when the converter is found. Value converters
 * are looked up in the page's resources first, then in the application's resources, and icons are
 * built through ImageResourceExtension.
 */
using System;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionGroupPage : ContentPage
    {
        /// <summary>
        /// Every read of this property returns a new DataTemplate, and each use of the template
        /// calls CreateClientHeader to build a fresh header.
        /// </summary>
        private DataTemplate ClientHeaderTemplate => new DataTemplate(CreateClientHeader);

        private View CreateClientHeader()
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
                Text = "Client",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            header.Children.Add(title);

            // The button is disabled, so it only shows the state: the up arrow is visible while
            // Expanded is true.
            var collapseButton = new ImageButton
            {
                Padding = new Thickness(5d),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End
            };
            collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: clientView));
            collapseButton.Source = ImageResource("ic_up.png");
            collapseButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            header.Children.Add(collapseButton);

            var expandButton = new ImageButton
            {
                Padding = new Thickness(5d),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End
            };
            // If FindConverter returns null, the binding has no converter and this button shows
            // whenever the up arrow does.
            expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: clientView));
            expandButton.Source = ImageResource("ic_down.png");
            expandButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            header.Children.Add(expandButton);

            return header;
        }

        /// <summary>
        /// Returns null when the key is in neither dictionary or the stored value is not an
        /// IValueConverter; a key found on the page is never looked up again in application
        /// resources.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object converter = null;
            if (Resources == null || !Resources.TryGetValue(key, out converter))
            {
                Application.Current?.Resources?.TryGetValue(key, out converter);
            }
            return converter as IValueConverter;
        }

        private static ImageSource ImageResource(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            // The extension is used outside XAML, so ProvideValue gets a null service provider and
            // its result is cast to ImageSource.
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
