/*
 * Builds the header shown above the category section of the new-intervention page as a
 * DataTemplate. Each header is a bold, translated title between two thin grey dividers, followed
 * by up and down arrow images whose visibility follows the Expanded property of
 * InterventionCategoryV. Both arrows are disabled, so they only display state and do not respond
 * to taps. TranslateText resolves the title through the translation markup extension from code
 * instead of XAML.
 */
using System.Runtime.CompilerServices;
using Evrelor.ViewModels.Interventions;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    { 
        private DataTemplate CreateCategoryHeaderTemplate()
        {
            // The factory runs each time the template is instantiated, so every header gets its
            // own views and bindings, all pointing at the same InterventionCategoryV source.
            return new DataTemplate(() =>
            {
                var container = new StackLayout { Spacing = 0 };

                container.Children.Add(new BoxView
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

                header.Children.Add(new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = TranslateText("label_text_category"),
                    Margin = new Thickness(10, 0, 10, 0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                });

                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = LoadImageResource("ic_up.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The binding names an explicit source instead of using the BindingContext, so the
                // arrow reflects InterventionCategoryV rather than the templated item.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: InterventionCategoryV));
                header.Children.Add(collapseButton);

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = LoadImageResource("ic_down.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Reads the same Expanded value as the up arrow, passed through the converter
                // found under ReverseBoolConverter.
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: InterventionCategoryV));
                header.Children.Add(expandButton);

                container.Children.Add(header);

                container.Children.Add(new BoxView
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                return container;
            });
        }

        private static string TranslateText(string key)
        {
            var extension = new TranslateExtension();
            // The key is set through its bindable property, the same way a XAML attribute would
            // assign it.
            extension.SetValue(TranslateExtension.KeyProperty, key);
            // ProvideValue is given a null service provider because no XAML parser supplies one
            // here, and the result is cast to string.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
