/*
 * Builds, in code, the header shown above the comment section of the new-intervention page: a grey
 * rule, a light bar holding a translated bold title and an arrow icon, then another grey rule.
 * Both arrow buttons take their visibility from the Expanded property of commentPlanV, one
 * directly and one through a boolean-inverting converter, so the up arrow shows while expanded and
 * the down arrow while collapsed. The buttons are disabled and only indicate state.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        /// <summary>
        /// Returns a template rather than a view, so the layout is built fresh each time the
        /// template is instantiated.
        /// </summary>
        private DataTemplate CreateCommentHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                // One colour is shared by the top and bottom rules so they stay identical.
                var separatorColor = Color.FromHex("#CCCCCC");

                var container = new StackLayout
                {
                    Spacing = 0
                };

                // Top one-unit rule. With the 38-unit bar and the bottom rule, the header is 40
                // units tall.
                container.Children.Add(new BoxView
                {
                    BackgroundColor = separatorColor,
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

                // The translation markup extension is driven from code: its Key is set first and
                // ProvideValue is then called with no service provider, so the title is resolved
                // once when the template is instantiated.
                var commentTitle = new Xamarin.Forms.Extensions.TranslateExtension();
                commentTitle.SetValue(Xamarin.Forms.Extensions.TranslateExtension.KeyProperty, "label_text_comment");

                header.Children.Add(new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = ((IMarkupExtension)commentTitle).ProvideValue(null) as string,
                    Margin = new Thickness(10, 0, 10, 0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                });

                // The image markup extension is resolved in the same way, by setting its Key and
                // calling ProvideValue.
                var upImage = new Xamarin.Forms.Extensions.ImageResourceExtension();
                upImage.SetValue(Xamarin.Forms.Extensions.ImageResourceExtension.KeyProperty, "ic_up.png");

                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = ((IMarkupExtension)upImage).ProvideValue(null) as ImageSource,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Shown while Expanded is true.
                collapseButton.SetBinding(IsVisibleProperty, new Binding("Expanded", source: commentPlanV));
                header.Children.Add(collapseButton);

                // The converter is looked up in the page's own resources first, then in the
                // application's resources. If the result is not an IValueConverter, the cast gives
                // null and the binding below passes Expanded through unchanged.
                var reverseBoolConverter = (Resources != null && Resources.TryGetValue("ReverseBoolConverter", out var pageConverter)
                    ? pageConverter
                    : Application.Current.Resources["ReverseBoolConverter"]) as IValueConverter;

                var downImage = new Xamarin.Forms.Extensions.ImageResourceExtension();
                downImage.SetValue(Xamarin.Forms.Extensions.ImageResourceExtension.KeyProperty, "ic_down.png");

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = ((IMarkupExtension)downImage).ProvideValue(null) as ImageSource,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The inverted binding hides this arrow while Expanded is true, so only one of the
                // two arrows shows at a time.
                expandButton.SetBinding(IsVisibleProperty, new Binding("Expanded", converter: reverseBoolConverter, source: commentPlanV));
                header.Children.Add(expandButton);

                container.Children.Add(header);

                // The bottom rule mirrors the top one, framing the bar.
                container.Children.Add(new BoxView
                {
                    BackgroundColor = separatorColor,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                return container;
            });
        }
    }
}
