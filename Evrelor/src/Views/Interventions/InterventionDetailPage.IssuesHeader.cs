/*
 * Builds, in code instead of XAML, the header row for the page's issue list: a bold translated
 * title followed by up and down arrow images. Each time the template is inflated it calls
 * CreateIssueHeaderView. Both arrows bind to the Expanded property of issueView, so only one of
 * them shows at a time. Text and images come from markup extensions that are evaluated directly in
 * code.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {

        /// <summary>
        /// Because the property is expression-bodied, each read returns a new DataTemplate, and
        /// every header it inflates gets its own new views.
        /// </summary>
        DataTemplate IssueHeaderTemplate => new DataTemplate(CreateIssueHeaderView);

        View CreateIssueHeaderView()
        {
            var header = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            // The extension is set up and evaluated by hand, as XAML would do, but no service
            // provider is passed.
            var title = new TranslateExtension();
            title.SetValue(TranslateExtension.KeyProperty, "issue_list_title");
            header.Children.Add(new Label
            {
                Margin = new Thickness(8, 0, 8, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = (string)((IMarkupExtension)title).ProvideValue(null),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });

            var upButton = new ImageButton
            {
                Padding = new Thickness(5),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Source = LoadImage("ic_up.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Visible while Expanded is true, so an expanded issue list shows the up arrow.
            upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: issueView));
            header.Children.Add(upButton);

            var downButton = new ImageButton
            {
                Padding = new Thickness(5),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Source = LoadImage("ic_down.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The reversing converter makes this the opposite of the up arrow, so it shows only
            // while Expanded is false.
            downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: issueView));
            header.Children.Add(downButton);

            return header;
        }

        static ImageSource LoadImage(string key)
        {
            // Evaluated by hand like the title: the key is set, then ProvideValue's result is cast
            // to ImageSource.
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }



    }
}
