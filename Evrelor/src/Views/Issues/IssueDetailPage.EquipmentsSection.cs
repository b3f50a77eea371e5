/*
 * Builds the two templates of the issue page's collapsible equipments section: a blue header strip
 * and a body listing the issue's linked equipment. Both templates wrap factory lambdas, so each
 * use of a template creates fresh controls. The header's title binds through its inherited binding
 * context, while its arrow icons bind to the Expanded property of the page's equipmentsView. The
 * body builds its rows with LoadLinkIssueEquipmentTemplate, one for each item in
 * Issue.LinkIssueEquipments.
 */
using Evrelor.Models;
using Evrelor.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Controls;
using Evrelor.Views.Interventions;
using FFImageLoading.Forms;
using Evrelor.Helpers;
using Evrelor.Views.Equipments;

namespace Evrelor.Views.Issues
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueDetailPage : ContentPage
    {
        private DataTemplate CreateEquipmentsHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var header = new StackLayout
                {
                    BackgroundColor = Color.FromRgb(58, 102, 197),
                    HeightRequest = 25d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var title = new Label
                {
                    FontSize = 12d,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // No source is given, so TextEquipment is read from whatever binding context the
                // header inherits.
                title.SetBinding(Label.TextProperty, new Binding("TextEquipment"));
                header.Children.Add(title);

                var arrowUp = new Image
                {
                    HorizontalOptions = LayoutOptions.End
                };
                // The explicit source makes the up arrow follow equipmentsView.Expanded whatever
                // the header's binding context is, so it shows while Expanded is true.
                arrowUp.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: equipmentsView));
                arrowUp.Source = ImageSource.FromFile("ic_arrow_drop_up_white");
                arrowUp.VerticalOptions = LayoutOptions.CenterAndExpand;
                header.Children.Add(arrowUp);

                var arrowDown = new Image
                {
                    HorizontalOptions = LayoutOptions.End
                };
                // The same Expanded value passes through the converter looked up as
                // ReverseBoolConverter, and the result sets the down arrow's visibility.
                arrowDown.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: equipmentsView));
                arrowDown.Source = ImageSource.FromFile("ic_arrow_drop_down_white");
                arrowDown.VerticalOptions = LayoutOptions.CenterAndExpand;
                header.Children.Add(arrowDown);

                return header;
            });
        }

        /// <summary>
        /// Stacks a grey horizontal separator above a list padded by 8 units, with zero spacing
        /// between them.
        /// </summary>
        private DataTemplate CreateEquipmentsContentTemplate()
        {
            return new DataTemplate(() =>
            {
                var content = new StackLayout
                {
                    Spacing = 0d,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var separator = new Separator
                {
                    BackgroundColor = Color.FromRgb(204, 204, 204),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
                content.Children.Add(separator);

                var equipmentsContainer = new StackLayout
                {
                    Padding = new Thickness(8d),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0d
                };

                var equipmentsList = new ExtendedStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The path is resolved against the inherited binding context, so that context must
                // expose Issue with a LinkIssueEquipments property for any rows to appear.
                equipmentsList.SetBinding(ExtendedStackLayout.ItemsSourceProperty, new Binding("Issue.LinkIssueEquipments"));
                // Wrapping the method as a factory gives every linked equipment its own freshly
                // built row.
                equipmentsList.SetValue(ExtendedStackLayout.ItemTemplateProperty, new DataTemplate(LoadLinkIssueEquipmentTemplate));
                equipmentsContainer.Children.Add(equipmentsList);

                content.Children.Add(equipmentsContainer);

                return content;
            });
        }
    }
}
