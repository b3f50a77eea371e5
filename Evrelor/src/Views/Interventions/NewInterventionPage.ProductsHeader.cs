/*
 * Builds the header strip above the products section: a grey line, a whitesmoke bar with a bold
 * title and an up or down arrow, then another grey line, stacked with no spacing. The title comes
 * from the binding context, while the arrows follow the Expanded flag of ProductV.
 * FindStaticResource supplies the inverting converter for the down arrow.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        private View CreateProductsHeaderView()
        {
            var container = new StackLayout
            {
                Spacing = 0
            };

            var topSeparator = new BoxView
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            container.Children.Add(topSeparator);

            var header = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.WhiteSmoke,
                HeightRequest = 38,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            var titleLabel = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(10, 0, 10, 0),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // No source is given, so the text resolves against the BindingContext inherited from
            // wherever the returned view is placed.
            titleLabel.SetBinding(Label.TextProperty, new Binding("TextProducts"));
            header.Children.Add(titleLabel);

            // Disabled, so this arrow only signals state and does not react to taps; it shows
            // while ProductV is expanded.
            var collapseButton = new ImageButton
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false
            };
            // The source is whatever object ProductV holds at this call, so it must already be
            // assigned; a later reassignment of ProductV is not followed.
            collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: ProductV));
            collapseButton.Source = LoadImageResource("ic_up.png");
            collapseButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            header.Children.Add(collapseButton);

            var expandButton = new ImageButton
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false
            };
            // Inverting Expanded shows this arrow exactly when the up arrow is hidden, e.g.
            // Expanded false shows ic_down.png. If the key is found nowhere, the converter is null
            // and Expanded passes through unchanged.
            var reverseBoolConverter = FindStaticResource("ReverseBoolConverter") as IValueConverter;
            expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: reverseBoolConverter, source: ProductV));
            expandButton.Source = LoadImageResource("ic_down.png");
            expandButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            header.Children.Add(expandButton);

            container.Children.Add(header);

            var bottomSeparator = new BoxView
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            container.Children.Add(bottomSeparator);

            return container;
        }

        /// <summary>
        /// Checks the page's dictionary before Application.Current's, so a page entry wins over an
        /// app entry with the same key; returns null when neither has it.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
