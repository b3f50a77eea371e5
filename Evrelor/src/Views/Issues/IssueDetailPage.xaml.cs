/*
 * Builds a template for list headers: a blue horizontal bar holding a label bound to LabelClient
 * and two arrow images. Each arrow's visibility follows the Expanded property of clientView. The
 * down arrow reads that value through a converter that FindConverter looks up by key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Evrelor.Views.Interventions;
using Messier16.Forms.Controls;

namespace Evrelor.Views.Issues
{
    public partial class IssueDetailPage : ContentPage
    {
        private DataTemplate CreateClientHeaderTemplate()
        {
            // The factory runs each time the template is inflated, so every header gets its own
            // layout, label and images.
            return new DataTemplate(() =>
            {
                var header = new StackLayout
                {
                    BackgroundColor = Color.FromRgb(58, 102, 197),
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var clientLabel = new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The path resolves against each header's own binding context, not the page.
                clientLabel.SetBinding(Label.TextProperty, "LabelClient");
                header.Children.Add(clientLabel);

                var arrowUp = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                    Source = "ic_arrow_drop_up_white",
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The source is pinned to clientView, so the item's binding context does not
                // affect this arrow.
                arrowUp.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: clientView));
                header.Children.Add(arrowUp);

                var arrowDown = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                    Source = "ic_arrow_drop_down_white",
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // FindConverter runs once per header built; a null result leaves the binding with
                // no converter.
                arrowDown.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: clientView));
                header.Children.Add(arrowDown);

                return header;
            });
        }

        /// <summary>
        /// Page resources are searched before application resources. The first dictionary holding
        /// the key decides the result, so a non-converter stored under that key yields null.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            // Reached when neither dictionary exists or holds the key.
            return null;
        }
    }
}
