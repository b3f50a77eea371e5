/*
 * Builds the layout of one planned-task row in code: a check box, the task name and a time picker
 * in a three-column grid. Item values bind to the row's own binding context. The two commands bind
 * through the page to the page's binding context and receive the row item as their parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Controls;
using Evrelor.Effects;

namespace Evrelor.Views.Interventions
{
	public partial class NewInterventionPage : ExtendContentPage
	{

        private object LoadPlanTaskTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 5
            };
            // The fixed 30 width matches the toggle's 30x30 size request, and the star column
            // takes whatever width the 72-wide picker column leaves.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(72) });

            var toggleBox = new ToggleBox
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30
            };
            Grid.SetColumn(toggleBox, 0);
            toggleBox.SetValue(ToggleBox.CheckedImageProperty, ImageSource.FromFile("ic_checked_box_black"));
            // Because the source is the page, this path resolves against the page's binding
            // context, not the row item; the "." binding below passes the whole row item.
            toggleBox.SetBinding(ToggleBox.CommandProperty, new Binding("BindingContext.SelectPlanTaskCommand", source: this));
            toggleBox.SetBinding(ToggleBox.CommandParameterProperty, new Binding("."));
            toggleBox.SetBinding(ToggleBox.IsToggledProperty, new Binding("Selected"));
            toggleBox.SetValue(ToggleBox.UnCheckedImageProperty, ImageSource.FromFile("ic_unchecked_box_black"));
            grid.Children.Add(toggleBox);

            var nameLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Nom"));
            var taskTap = new TapGestureRecognizer();
            // Tapping the name sends the same row item to a second page-level command, separate
            // from the toggle's selection command.
            taskTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TaskClickedCommand", source: this));
            taskTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            nameLabel.GestureRecognizers.Add(taskTap);
            grid.Children.Add(nameLabel);

            var timePicker = new ExtendedTimePicker
            {
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                FontSize = 16,
                Format = "HH:mm",
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.FromHex("#233E77"),
                VerticalOptions = LayoutOptions.Center
            };
            timePicker.SetValue(ExtendedTimePicker.BorderColorProperty, Color.FromHex("#C6C6C6"));
            timePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanEditPlannedHours"));
            Grid.SetColumn(timePicker, 2);
            // The time comes from the item's Minute value, passed through a converter looked up by
            // name; with the HH:mm format, a time of 1 hour 30 minutes shows as 01:30.
            timePicker.SetBinding(TimePicker.TimeProperty, new Binding("Minute", converter: FindConverter("MinutesToTimeSpanConverter")));
            timePicker.Effects.Add(new RoundedEffect());
            grid.Children.Add(timePicker);

            // The bindings resolve only once the returned grid is given a binding context.
            return grid;
        }
	}
}
