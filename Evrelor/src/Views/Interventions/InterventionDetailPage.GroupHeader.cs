/*
 * Builds the header row for the category section: a bold translated label followed by an up icon
 * and a down icon. The icons' visibility is bound to the Expanded property of categoryView, so the
 * header follows that view's state without extra event code. TranslateKey turns a resource key
 * into display text by evaluating the translation markup extension in code.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    { 
        private View CreateCategoryHeaderView()
        {
            var header = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            var categoryLabel = new Label
            {
                Margin = new Thickness(8, 0, 8, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = TranslateKey("label_text_category"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            header.Children.Add(categoryLabel);

            // Both icon buttons are disabled, so they show state and do not respond to taps
            // themselves.
            var collapseButton = new ImageButton
            {
                Padding = new Thickness(5),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End
            };
            // The source object is captured when the binding is created, so categoryView must
            // already be assigned when this method runs.
            collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: categoryView));
            collapseButton.Source = LoadImageResource("ic_up.png");
            collapseButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            header.Children.Add(collapseButton);

            var expandButton = new ImageButton
            {
                Padding = new Thickness(5),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End
            };
            // Same source as the up icon, but the value passes through the converter found under
            // this name, so the two icons are not driven identically.
            expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: categoryView));
            expandButton.Source = LoadImageResource("ic_down.png");
            expandButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            header.Children.Add(expandButton);

            return header;
        }

        private static string TranslateKey(string key)
        {
            var translate = new TranslateExtension();
            translate.SetValue(TranslateExtension.KeyProperty, key);
            // ProvideValue receives no service provider here; the cast assumes the extension
            // yields a string.
            return (string)((IMarkupExtension)translate).ProvideValue(null);
        }


    }
}
