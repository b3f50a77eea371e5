/*
 * Builds the data template for the header of the customer page's interventions section: a white
 * horizontal bar, 40 units high, holding a bold title and an up and a down arrow image. The title
 * text comes from the header's binding context. Both arrows bind their visibility to the Expanded
 * property of messInterventionView, the down arrow through a converter taken from resources, so
 * the arrows follow that object's state as it changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extensions;
using Evrelor.ViewModels;
using Syncfusion.XForms.DataForm;
using Evrelor.Models;
using Syncfusion.XForms.ComboBox;
using Evrelor.Helpers;
using TinyMVVM;

namespace Evrelor.Views.Customers
{
    public partial class CustomerDetailPage : ContentPage
    {

        #region Initialisation

        private DataTemplate CreateMesInterventionsHeaderTemplate()
        {
            // The factory runs each time the template creates content, so every header gets its
            // own controls and bindings.
            return new DataTemplate(() =>
            {
                var header = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var title = new Label
                {
                    Margin = new Thickness(8, 0, 8, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // With no source given, this path resolves against the binding context the header
                // inherits, not against messInterventionView.
                title.SetBinding(Label.TextProperty, "LabelTextMesInterventions");
                header.Children.Add(title);

                // Disabled arrows do not respond to taps themselves; they only show the current
                // state.
                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End
                };
                // The explicit source ties visibility to messInterventionView whatever the
                // header's binding context is.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: messInterventionView));
                collapseButton.Source = GetImageResource("ic_up.png");
                collapseButton.VerticalOptions = LayoutOptions.CenterAndExpand;
                header.Children.Add(collapseButton);

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End
                };
                // The page's resources are searched before the application's, so a page-level
                // converter wins. The key must exist in one of them, and its value must implement
                // IValueConverter, or the cast below fails.
                var reverseBoolConverter = Resources.TryGetValue("ReverseBoolConverter", out var converter)
                    ? converter
                    : Application.Current.Resources["ReverseBoolConverter"];
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: (IValueConverter)reverseBoolConverter, source: messInterventionView));
                expandButton.Source = GetImageResource("ic_down.png");
                expandButton.VerticalOptions = LayoutOptions.CenterAndExpand;
                header.Children.Add(expandButton);

                return header;
            });
        }

        #endregion
    }
}
