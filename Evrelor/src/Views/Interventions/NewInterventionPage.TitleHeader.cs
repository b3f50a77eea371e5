/*
 * Builds, in code, a title header: a grey hairline, a light 38-unit bar holding a translated bold
 * title and an arrow button, then another hairline. Two arrow buttons share the bar, and their
 * visibility is bound to the Expanded property of TitleV, one directly and one through a reversing
 * converter, so the arrow tracks that state. Arrow images are resolved by LoadImage through the
 * image-resource markup extension instead of XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        object LoadTitleTemplate()
        {
            // Zero spacing keeps both 1-unit separators flush against the bar, so the whole header
            // is 40 units tall.
            var root = new StackLayout { Spacing = 0 };

            root.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#CCCCCC"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            var titleBar = new StackLayout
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
                Text = Translate("label_text_title"),
                Margin = new Thickness(10, 0, 10, 0),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            titleBar.Children.Add(title);

            var collapseButton = new ImageButton
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false
            };
            // Visible while TitleV.Expanded is true; with IsEnabled false the button only signals
            // state and ignores taps.
            collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: TitleV));
            collapseButton.Source = LoadImage("ic_up.png");
            collapseButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            titleBar.Children.Add(collapseButton);

            var expandButton = new ImageButton
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false
            };
            object reverseBoolConverter;
            // The page's own resources are checked first, so a page-level converter takes
            // precedence over the application-wide one.
            if (!Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter))
                Application.Current.Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter);
            // Same Expanded source as the collapse button but inverted, so the down arrow appears
            // when the section is collapsed.
            expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: (IValueConverter)reverseBoolConverter, source: TitleV));
            expandButton.Source = LoadImage("ic_down.png");
            expandButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            titleBar.Children.Add(expandButton);

            root.Children.Add(titleBar);

            root.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#CCCCCC"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            return root;
        }

        /// <summary>
        /// Sets the key through the extension's bindable property, then calls ProvideValue with a
        /// null service provider, which the XAML loader would otherwise supply.
        /// </summary>
        static ImageSource LoadImage(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
