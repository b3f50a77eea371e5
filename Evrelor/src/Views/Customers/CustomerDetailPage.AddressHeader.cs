/*
 * Builds the header row for the customer's address section: a bold caption bound to LabelAddress,
 * plus up and down arrow images whose visibility tracks the Expanded property of addressView. Two
 * helpers support the template: one loads the arrow images by resource key, and one finds the
 * converter the down arrow uses.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Customers
{
    public partial class CustomerDetailPage : ContentPage {

        /// <summary>
        /// Each read of this property returns a new DataTemplate, and its factory builds a fresh
        /// header for every item it creates.
        /// </summary>
        private DataTemplate AddressHeaderTemplate => new DataTemplate(() =>
        {
            var header = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 40d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            var caption = new Label
            {
                Margin = new Thickness(8d, 0d, 8d, 0d),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16d,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // No source is given, so the binding resolves against the header's BindingContext at
            // runtime.
            caption.SetBinding(Label.TextProperty, new Binding("LabelAddress"));
            header.Children.Add(caption);

            // The arrows are disabled, so they show state and do not respond to taps.
            var upButton = new ImageButton
            {
                Padding = new Thickness(5d),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End
            };
            upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: addressView));
            upButton.Source = GetImageResource("ic_up.png");
            upButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            header.Children.Add(upButton);

            var downButton = new ImageButton
            {
                Padding = new Thickness(5d),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End
            };
            // This uses the same source and path as the up arrow, but the value passes through the
            // converter stored under ReverseBoolConverter.
            downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: addressView));
            downButton.Source = GetImageResource("ic_down.png");
            downButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            header.Children.Add(downButton);

            return header;
        });

        private static ImageSource GetImageResource(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            // The Key set above drives the lookup, so ProvideValue is called with no service
            // provider.
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }

        private IValueConverter FindConverter(string key)
        {
            // Page resources are checked first, so a page-level entry overrides an
            // application-level one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (IValueConverter)value;
            // The indexer throws if the key is in neither dictionary.
            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
