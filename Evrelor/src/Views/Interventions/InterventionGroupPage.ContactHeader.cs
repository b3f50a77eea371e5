/*
 * Builds the header row for the page's contact section as a DataTemplate: a white horizontal bar
 * with a bold "Contact" label and two arrow images whose visibility follows the Expanded property
 * of the contactView field. LoadImage turns an image key into an ImageSource for those arrows.
 */
using Evrelor.Models;
using Evrelor.ViewModels;
using Evrelor.ViewModels.Interventions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.SimpleAudioPlayer;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionGroupPage : ContentPage
    {
        private DataTemplate CreateContactHeaderTemplate()
        {
            // The factory runs each time the template is instantiated, so every header gets its
            // own controls, but all of them bind to the same contactView.
            return new DataTemplate(() =>
            {
                var header = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                header.Children.Add(new Label
                {
                    Margin = new Thickness(8, 0, 8, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = "Contact",
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                });

                // Disabled, so the button does not respond to taps and acts only as an indicator
                // of the current state.
                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    Source = LoadImage("ic_up.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Shown while contactView.Expanded is true; the explicit source makes the binding
                // ignore the header's BindingContext.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: contactView));
                header.Children.Add(collapseButton);

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    Source = LoadImage("ic_down.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Same Expanded source, but its value goes through the converter that
                // FindConverter returns before setting visibility.
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: contactView));
                header.Children.Add(expandButton);

                return header;
            });
        }

        /// <summary>
        /// Sets the key on an ImageResourceExtension and calls ProvideValue directly, with no XAML
        /// service provider (null). The cast throws if the result is not an ImageSource.
        /// </summary>
        private static ImageSource LoadImage(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
