/*
 * Builds the header row of a collapsible section as a DataTemplate: a bold translated title on the
 * left and two arrow images on the right. Both arrows bind their visibility to the Expanded
 * property of cerfa1301View. The up arrow uses that value directly. The down arrow passes it
 * through the converter stored under ReverseBoolConverter. Translations, icons and the converter
 * are all looked up in code each time the template creates content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {
        private DataTemplate CreateCerfa1301HeaderTemplate()
        {
            // This factory runs every time the template creates content, so each header gets its
            // own controls and bindings.
            return new DataTemplate(() =>
            {
                var title = new TranslateExtension();
                title.SetValue(TranslateExtension.KeyProperty, "text_cerfa1301");
                var upIcon = new ImageResourceExtension();
                upIcon.SetValue(ImageResourceExtension.KeyProperty, "ic_up.png");
                var downIcon = new ImageResourceExtension();
                downIcon.SetValue(ImageResourceExtension.KeyProperty, "ic_down.png");

                // The page's own resources are searched first and the application's second; if
                // neither has the key, the application indexer throws.
                const string converterKey = "ReverseBoolConverter";
                var reverseBoolConverter = (IValueConverter)(Resources.TryGetValue(converterKey, out var pageConverter)
                    ? pageConverter
                    : Application.Current.Resources[converterKey]);

                var header = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                // The markup extensions are evaluated directly with a null service provider, so
                // the title text and icon sources are resolved once, as plain values, while the
                // header is built.
                header.Children.Add(new Label
                {
                    Margin = new Thickness(8, 0, 8, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = (string)((IMarkupExtension)title).ProvideValue(null),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                });

                // Disabled, so the arrow only reflects state and handles no taps itself.
                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    Source = (ImageSource)((IMarkupExtension)upIcon).ProvideValue(null),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The explicit source makes the binding independent of the header's
                // BindingContext.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: cerfa1301View));
                header.Children.Add(collapseButton);

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    Source = (ImageSource)((IMarkupExtension)downIcon).ProvideValue(null),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Same path and source as the up arrow, but the value goes through the converter
                // first.
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: reverseBoolConverter, source: cerfa1301View));
                header.Children.Add(expandButton);

                return header;
            });
        }
    }

}
