/*
 * Builds, as a reusable DataTemplate, the header row for sections hosted in an ExpandableView. The
 * header has a bold title taken from the bound item's TitleSection, framed by one-unit gray lines,
 * plus an up and a down arrow image. The arrows keep no state of their own: each finds its nearest
 * ExpandableView ancestor and sets its visibility from that ancestor's Expanded value, so the
 * header follows expansion without any handler here. Arrow images come through GetImageResource,
 * which runs the image resource markup extension from code.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {

        private DataTemplate CreateSectionHeaderTemplate()
        {
            // The factory runs once per header instance, so every header gets its own controls and
            // bindings, and FindResource is called at that moment rather than when the template is
            // created.
            return new DataTemplate(() =>
            {
                // Zero spacing keeps both separators flush against the row, giving a frame 1 + 38
                // + 1 = 40 units tall.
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

                var title = new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(10, 0, 10, 0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The path is resolved against each item's binding context, so items must expose
                // TitleSection for the label to show text.
                title.SetBinding(Label.TextProperty, "TitleSection");
                header.Children.Add(title);

                // Disabled, so the arrow only displays state and does not react to taps itself.
                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = GetImageResource("ic_up.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Visible while the ancestor's Expanded is true.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ExpandableView))));
                header.Children.Add(collapseButton);

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = GetImageResource("ic_down.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Uses the same ancestor binding as the up arrow, but its value passes through the
                // ReverseBoolConverter resource before setting visibility.
                expandButton.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Expanded", converter: (IValueConverter)FindResource("ReverseBoolConverter"), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ExpandableView))));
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

        /// <summary>
        /// Sets the extension's Key, then calls ProvideValue directly with a null service provider
        /// and casts the result to ImageSource.
        /// </summary>
        private static ImageSource GetImageResource(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }

    }
}
