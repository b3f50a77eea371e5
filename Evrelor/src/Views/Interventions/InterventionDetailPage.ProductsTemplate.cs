/*
 * Builds the data template for an intervention's linked products: a thin horizontal separator,
 * then one row per product from the item template, then the tax and all-tax-included total rows.
 * Paths begin with "Intervention.", so the template's binding context must expose an Intervention
 * property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {
        /// <summary>
        /// Up to two decimals, trailing zeros dropped, with digit grouping taken from the current
        /// culture; for example 1234.567 gives "1,234.57", 12.50 gives "12.5" and 0 gives "0".
        /// </summary>
        private const string AmountFormat = "{0:###,###,###,##0.##}";

        private DataTemplate CreateLinkProductsTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var separator = new Separator
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
                layout.Children.Add(separator);

                var content = new StackLayout
                {
                    Padding = new Thickness(8),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0
                };

                // Each item of LinkInterventionProducts is rendered with the template from
                // CreateQuantityItemTemplate, stacked with no gap between items.
                var products = new ExtendedStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                products.SetBinding(ExtendedStackLayout.ItemsSourceProperty, new Binding("Intervention.LinkInterventionProducts"));
                // The literal is a double to match the type of the Spacing property.
                products.SetValue(StackLayout.SpacingProperty, 0d);
                products.SetValue(ExtendedStackLayout.ItemTemplateProperty, CreateQuantityItemTemplate());
                content.Children.Add(products);

                content.Children.Add(CreateTotalRow("TVA", "Intervention.TotalAmountOfTax"));
                content.Children.Add(CreateTotalRow("Total TTC", "Intervention.TotalTTC"));

                layout.Children.Add(content);
                return layout;
            });
        }

        /// <summary>
        /// Used for both totals, so they share the same caption width, colour binding and currency
        /// suffix.
        /// </summary>
        private StackLayout CreateTotalRow(string caption, string amountPath)
        {
            var row = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End
            };
            // A binding with a Source and no path uses the source value itself as IsVisible, so
            // both total rows appear or hide together.
            row.SetBinding(VisualElement.IsVisibleProperty, new Binding { Source = AppSettings.MobileEnableProduct });

            row.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                Text = caption,
                TextColor = Color.Black,
                WidthRequest = 80
            });

            var value = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                WidthRequest = 80
            };
            value.SetBinding(Label.TextColorProperty, new Binding { Source = AppSettings.MobileProductPriceColor });

            var amount = new Span();
            // Resolves amountPath against the binding context inherited from the template, not
            // against AppSettings.
            amount.SetBinding(Span.TextProperty, new Binding(amountPath, stringFormat: AmountFormat));

            var currency = new Span();
            currency.SetBinding(Span.TextProperty, new Binding { Source = AppSettings.CurrencySymbol });

            var text = new FormattedString();
            // The currency span follows the amount with no space between them.
            text.Spans.Add(amount);
            text.Spans.Add(currency);
            value.FormattedText = text;

            row.Children.Add(value);
            return row;
        }
    }
}
