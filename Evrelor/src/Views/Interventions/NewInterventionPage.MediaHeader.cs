/*
 * Builds a reusable header template for the media section: a grey divider line, a 38-unit bar, and
 * a second divider. The bar holds a bold title bound to "TextMedia" and two arrow image buttons.
 * The title follows each item's binding context. The visibility of both arrows follows the
 * Expanded property of MediaV.
 */
using Evrelor.Models;
using Evrelor.Services;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        private DataTemplate CreateMediaHeaderTemplate()
        {
            // The factory runs each time the template is instantiated, so every header gets fresh
            // views and bindings, and MediaV is read at that moment.
            return new DataTemplate(() =>
            {
                var container = new StackLayout { Spacing = 0 };

                // A 1-unit divider in light grey (0.8 on each RGB channel, fully opaque) sits
                // above the bar.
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
                // No source is given, so "TextMedia" resolves against the header's BindingContext
                // rather than MediaV.
                title.SetBinding(Label.TextProperty, "TextMedia");
                header.Children.Add(title);

                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false
                };
                // The up arrow shows while MediaV.Expanded is true.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: MediaV));
                collapseButton.Source = GetImageResource("ic_up.png");
                collapseButton.VerticalOptions = LayoutOptions.CenterAndExpand;
                header.Children.Add(collapseButton);

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false
                };
                // The down arrow reads the same Expanded value, but through the
                // ReverseBoolConverter resource.
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: (IValueConverter)FindResource("ReverseBoolConverter"), source: MediaV));
                expandButton.Source = GetImageResource("ic_down.png");
                expandButton.VerticalOptions = LayoutOptions.CenterAndExpand;
                header.Children.Add(expandButton);

                container.Children.Add(header);

                // A matching bottom divider closes the header below the bar.
                container.Children.Add(new BoxView
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                return container;
            });
        }
    }
}
