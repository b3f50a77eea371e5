/*
 * Builds the data template for the intervention page's list of done tasks. Each templated item
 * becomes a white, full-width stack holding a repeater that draws the item's ListTask collection,
 * with rows from CreateTaskItemTemplate.
 */
using Evrelor.Models;
using Evrelor.Services;
using Evrelor.ViewModels.Interventions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        private DataTemplate CreateTaskListTemplate()
        {
            // The factory lambda runs each time the template is instantiated, so every item gets
            // its own container and repeater.
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.Start
                };

                var taskRepeater = new RepeaterView
                {
                    Margin = new Thickness(16d, 10d, 16d, 0d),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // The path resolves against each templated item's BindingContext, so that item
                // must expose ListTask or the repeater shows no rows.
                taskRepeater.SetBinding(RepeaterView.ItemsSourceProperty, "ListTask");
                taskRepeater.SetValue(RepeaterView.SpacingProperty, 8d);
                taskRepeater.SetValue(ScrollView.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Never);
                // Each task row comes from CreateTaskItemTemplate, with rows placed 8 units apart.
                taskRepeater.SetValue(RepeaterView.ItemTemplateProperty, CreateTaskItemTemplate());

                container.Children.Add(taskRepeater);
                return container;
            });
        }
    }
}
