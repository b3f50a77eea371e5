/*
 * Builds in code the equipment part of the new-intervention form and returns it as a view. Its
 * elements take their data from bindings to paths on the page's binding context: a repeating list
 * of the intervention's equipment links, and a tappable frame whose label text and command are
 * both bound. One visibility flag shows or hides the list and the frame together.
 */
using Plugin.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        private object CreateEquipmentsTemplateView()
        {
            var equipmentsList = new ExtendedStackLayout
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The path is resolved against the binding context this view inherits, so the context
            // must expose an Intervention with LinkInterventionEquipments.
            equipmentsList.SetBinding(ExtendedStackLayout.ItemsSourceProperty, "Intervention.LinkInterventionEquipments");
            equipmentsList.SetValue(StackLayout.SpacingProperty, 0d);
            // The factory overload of DataTemplate calls CreateEquipmentItemView to build each
            // item's view.
            equipmentsList.SetValue(ExtendedStackLayout.ItemTemplateProperty, new DataTemplate(CreateEquipmentItemView));

            var addEquipmentTap = new TapGestureRecognizer();
            // The command is bound rather than handled here, so tapping runs whatever
            // AddEquipmentCommand the binding context exposes.
            addEquipmentTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddEquipmentCommand");

            var addEquipmentLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromHex("#233E77"),
                VerticalOptions = LayoutOptions.Center
            };
            addEquipmentLabel.SetBinding(Label.TextProperty, "LabelTextAddEquipment");

            var addEquipmentFrame = new Frame
            {
                Margin = new Thickness(0, 8, 0, 0),
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#C6C6C6"),
                CornerRadius = 5,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // The recognizer is attached to the frame, not the label, so a tap anywhere inside the
            // bordered box counts.
            addEquipmentFrame.GestureRecognizers.Add(addEquipmentTap);
            addEquipmentFrame.Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children = { addEquipmentLabel }
            };

            var equipmentsSection = new StackLayout
            {
                Margin = new Thickness(16, 2, 16, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start,
                Children = { equipmentsList, addEquipmentFrame }
            };
            // Only this inner section is bound to IsShowEquipment. When it is false, the white
            // outer container below is still in the layout.
            equipmentsSection.SetBinding(VisualElement.IsVisibleProperty, "IsShowEquipment");

            return new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start,
                Children = { equipmentsSection }
            };
        }
    }
}
