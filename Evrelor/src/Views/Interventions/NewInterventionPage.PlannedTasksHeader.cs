/*
 * Builds the header shown above the page's action plan: a grey hairline, a light 38-unit bar
 * holding a bold translated title and two arrow icons, then a second hairline. The arrows are
 * disabled, so they only show state. Their visibility follows the Expanded property of the page's
 * actionsPlanV field rather than the header's own binding context. The up arrow binds to that
 * value directly, and the down arrow binds to it through a converter looked up by key.
 */
using TinyMVVM;
using Evrelor.Models;
using Xamarin.Forms;
using Acr.UserDialogs;
using Plugin.Settings;
using static Evrelor.App;
using FFImageLoading.Forms;
using Evrelor.Constants;
using Plugin.LocalNotifications;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        private DataTemplate CreateActionsPlanHeaderTemplate()
        {
            // The factory runs each time the template is instantiated, so every header gets its
            // own fresh set of views.
            return new DataTemplate(() =>
            {
                var separatorColor = Color.FromHex("#CCCCCC");

                var header = new StackLayout { Spacing = 0 };

                header.Children.Add(new BoxView
                {
                    BackgroundColor = separatorColor,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                var bar = new StackLayout
                {
                    Spacing = 0,
                    BackgroundColor = Color.WhiteSmoke,
                    HeightRequest = 38,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                // The markup extension is used from code by setting its key and calling
                // ProvideValue with no service provider. The label therefore receives a plain
                // string once, not a live binding.
                var titleText = new TranslateExtension();
                titleText.SetValue(TranslateExtension.KeyProperty, "label_text_action");

                bar.Children.Add(new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = (string)((IMarkupExtension)titleText).ProvideValue(null),
                    Margin = new Thickness(10, 0, 10, 0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                });

                var upImage = new ImageResourceExtension();
                upImage.SetValue(ImageResourceExtension.KeyProperty, "ic_up.png");

                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = (ImageSource)((IMarkupExtension)upImage).ProvideValue(null),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The source is actionsPlanV itself, so every instance of this header tracks the
                // same view.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: actionsPlanV));
                bar.Children.Add(collapseButton);

                object reverseBoolConverter;
                // Page resources are checked first and application resources second. If neither
                // holds the key, the variable stays null.
                if (!Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter))
                    Application.Current.Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter);

                var downImage = new ImageResourceExtension();
                downImage.SetValue(ImageResourceExtension.KeyProperty, "ic_down.png");

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = (ImageSource)((IMarkupExtension)downImage).ProvideValue(null),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // A null converter casts to null here, which leaves the binding without any
                // conversion.
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: (IValueConverter)reverseBoolConverter, source: actionsPlanV));
                bar.Children.Add(expandButton);

                header.Children.Add(bar);

                header.Children.Add(new BoxView
                {
                    BackgroundColor = separatorColor,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                // The header's children come out in order: top line, bar, bottom line.
                return header;
            });
        }
    }
}
