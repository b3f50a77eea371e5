/*
 * Builds the header template for the type-of-activity section: a bold title bound to TextFiliale,
 * with an up arrow and a down arrow whose visibility follows Expanded on TypeOfActivityV, framed
 * above and below by thin grey lines. LoadImageResource supplies the arrow images by using the
 * image resource markup extension from code.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
    /// <summary>
    /// Erfassen eines neuen Mangels
    /// </summary>
    public partial class NewIssuePage : Xamarin.Forms.Controls.ExtendContentPage
    {
        /// <summary>
        /// The factory lambda runs once for each header the template creates, so every header gets
        /// its own fresh view tree.
        /// </summary>
        private DataTemplate CreateTypeOfActivityHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    Spacing = 0d
                };

                // This opaque grey line (0.8 for each channel, 1 unit high) is matched by the one
                // added after the header, so the row is framed top and bottom.
                container.Children.Add(new BoxView
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1d),
                    HeightRequest = 1d,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                var header = new StackLayout
                {
                    Spacing = 0d,
                    BackgroundColor = Color.WhiteSmoke,
                    HeightRequest = 38d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var titleLabel = new Label
                {
                    FontSize = 14d,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(10d, 0d, 10d, 0d),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The binding has no source, so TextFiliale resolves against the BindingContext
                // that the templated header inherits.
                titleLabel.SetBinding(Label.TextProperty, new Binding("TextFiliale"));
                header.Children.Add(titleLabel);

                // The arrows are created disabled, so they act only as indicators and raise no
                // Clicked.
                var upButton = new ImageButton
                {
                    Padding = new Thickness(5d),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Because TypeOfActivityV is the explicit source, both arrows follow that one
                // object's Expanded value rather than each header's binding context.
                upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: TypeOfActivityV));
                upButton.Source = LoadImageResource("ic_up.png");
                header.Children.Add(upButton);

                var downButton = new ImageButton
                {
                    Padding = new Thickness(5d),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Same path, but the value passes through the converter that FindConverter returns
                // for ReverseBoolConverter. The up arrow shows when Expanded is true.
                downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: TypeOfActivityV));
                downButton.Source = LoadImageResource("ic_down.png");
                header.Children.Add(downButton);

                container.Children.Add(header);

                container.Children.Add(new BoxView
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1d),
                    HeightRequest = 1d,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                return container;
            });
        }

        /// <summary>
        /// Sets KeyProperty as XAML would, then calls ProvideValue without a service provider. The
        /// cast throws if the result is not an ImageSource.
        /// </summary>
        private static ImageSource LoadImageResource(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
