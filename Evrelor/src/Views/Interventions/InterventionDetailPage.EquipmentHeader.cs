/*
 * Builds the header row shown above the equipment list. The row holds a bold title bound to
 * TextEquipment and two arrow images, up and down. Both images read the Expanded property of
 * equipmentsView: the up arrow is shown while Expanded is true, and the down arrow uses the
 * ReverseBoolConverter. FindResource finds that converter in the page's resources first, then in
 * the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {
        private DataTemplate CreateEquipmentsHeaderTemplate()
        {
            // The factory lambda runs once for each header the list creates, so every header gets
            // its own new views.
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

                var titleLabel = new Label
                {
                    Margin = new Thickness(8d, 0d, 8d, 0d),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The path is resolved against the header's own BindingContext, not against the
                // page.
                titleLabel.SetBinding(Label.TextProperty, "TextEquipment");
                header.Children.Add(titleLabel);

                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5d),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The explicit source makes the binding read equipmentsView, whatever the header's
                // binding context is.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: equipmentsView));
                collapseButton.Source = LoadImageResource("ic_up.png");
                header.Children.Add(collapseButton);

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5d),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // When the key is not found this is null, and the binding then passes Expanded
                // through unconverted.
                var reverseBoolConverter = FindResource("ReverseBoolConverter") as IValueConverter;
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: reverseBoolConverter, source: equipmentsView));
                expandButton.Source = LoadImageResource("ic_down.png");
                header.Children.Add(expandButton);

                return header;
            });
        }


        private object FindResource(string key)
        {
            object value;
            // Checking the page first lets a page-level entry take precedence over one with the
            // same key in the application.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
