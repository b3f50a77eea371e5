using Xamarin.Forms;
using Xamarin.Forms.Controls;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        /// <summary>
        /// The planned tasks list: one CreatePlanTaskItemView per item of PlanListTask, inside a
        /// white stack.
        /// </summary>
        private View CreatePlanListTaskView()
        {
            var planTaskRepeater = new RepeaterView
            {
                Margin = new Thickness(16, 10, 16, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 8,
                VerticalOptions = LayoutOptions.Start,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemTemplate = new DataTemplate(CreatePlanTaskItemView)
            };
            // The path is relative to the page's inherited BindingContext, so no source is given.
            planTaskRepeater.SetBinding(RepeaterView.ItemsSourceProperty, "PlanListTask");

            return new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0d,
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    planTaskRepeater
                }
            };
        }
    }
}
