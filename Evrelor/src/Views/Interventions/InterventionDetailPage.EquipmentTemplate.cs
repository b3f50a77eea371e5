/*
 * Builds the linked-equipment section of the intervention detail page: a light grey horizontal
 * rule sits above a padded list. The list's rows come from the intervention's
 * LinkInterventionEquipments, and CreateEquipmentTemplate draws each one.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {
        /// <summary>
        /// Returns the finished view typed as object. The list fills only once the container
        /// inherits a binding context that exposes Intervention.
        /// </summary>
        private object LoadLinkedEquipmentsTemplate()
        {
            // Zero spacing keeps the separator flush against the padded content below it.
            var container = new StackLayout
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
            container.Children.Add(separator);

            var content = new StackLayout
            {
                Padding = new Thickness(8d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0d
            };

            var equipments = new ExtendedStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The path is resolved against the inherited BindingContext, so a renamed property
            // leaves the list empty rather than throwing.
            equipments.SetBinding(ExtendedStackLayout.ItemsSourceProperty, new Binding("Intervention.LinkInterventionEquipments"));
            // Each equipment entry gets its own view from CreateEquipmentTemplate.
            equipments.SetValue(ExtendedStackLayout.ItemTemplateProperty, CreateEquipmentTemplate());
            content.Children.Add(equipments);

            container.Children.Add(content);
            return container;
        }
    }
}
