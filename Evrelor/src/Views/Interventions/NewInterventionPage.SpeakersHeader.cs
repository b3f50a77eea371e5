/*
 * Builds the header row for the speakers section of the new-intervention page in code rather than
 * XAML. The row is a thin grey rule, a light bar with an icon, a translated bold title and up/down
 * arrow buttons, and a second grey rule. Both arrows are bound to the Expanded property of
 * SpeakersV, so exactly one of them shows the section's expanded state. Small helpers run the
 * image, translation and converter lookups that XAML would normally perform.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        // Intervenants
        private object LoadSpeakersHeaderTemplate()
        {
            // Height 40 is the sum of its children: 1 for the top rule, 38 for the bar and 1 for
            // the bottom rule.
            var container = new StackLayout
            {
                Spacing = 0,
                HeightRequest = 40
            };

            container.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#cccccc"),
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

            header.Children.Add(new Image
            {
                Margin = new Thickness(10, 0, 5, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Aspect = Aspect.AspectFit,
                Source = LoadImageResource("ic_employe.png"),
                WidthRequest = 28
            });

            header.Children.Add(new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = Translate("label_text_speakers"),
                Margin = new Thickness(0, 0, 10, 0),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });

            // Created disabled, so the button does not take taps itself and only signals whether
            // the section is expanded.
            var upButton = new ImageButton
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false,
                Source = LoadImageResource("ic_up.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Visible when Expanded is true, while the down arrow below is visible when it is
            // false.
            upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: SpeakersV));
            header.Children.Add(upButton);

            var downButton = new ImageButton
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false,
                Source = LoadImageResource("ic_down.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The converter is looked up by key at build time, so it must already be registered in
            // the page or application resources.
            downButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: SpeakersV));
            header.Children.Add(downButton);

            container.Children.Add(header);

            container.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#cccccc"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            return container;
        }

        private static ImageSource LoadImageResource(string key)
        {
            // Drives the markup extension from code: its Key is set through its bindable property,
            // then ProvideValue is called with a null service provider because there is no XAML
            // parser context here.
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }

        private static string Translate(string key)
        {
            var extension = new TranslateExtension();
            extension.SetValue(TranslateExtension.KeyProperty, key);
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }

        private IValueConverter FindConverter(string key)
        {
            object value;
            // Page resources are checked before application resources, so a page-level converter
            // with the same key takes precedence.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            // Reached when neither resource dictionary holds the key. Null is also returned above
            // when the stored value is not an IValueConverter, because of the "as" cast.
            return null;
        }
    }
}
