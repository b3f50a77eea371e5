/*
 * Builds the row template for a list of tasks. Each row shows a check box, the task name and a
 * time picker, bound to the row's task item. Selecting and tapping a row run commands on the
 * page's view model and pass the row's task.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extensions;
using Evrelor.Models;
using Evrelor.Effects;
using Plugin.Messaging;
using Evrelor.Services;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        
        private void ToggleBox_Toggled(object sender, System.EventArgs e)
        {
            
        }

        private DataTemplate CreateTaskItemTemplate()
        {
            // The factory runs once for each row, so every row gets its own controls and bindings.
            return new DataTemplate(() =>
            {
                var grid = new Grid { ColumnSpacing = 5 };
                // The columns are 30 wide for the check box, the rest of the width for the name,
                // and 72 for the time.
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
                toggleBox.SetValue(ToggleBox.UnCheckedImageProperty, ImageSource.FromFile("ic_unchecked_box_black"));
                // With source set to the page, the path reaches the page's view model, not the row
                // item. The "." binding passes the row's own task as the parameter.
                toggleBox.SetBinding(ToggleBox.CommandProperty, new Binding("BindingContext.SelectTaskCommand", source: this));
                toggleBox.SetBinding(ToggleBox.CommandParameterProperty, new Binding("."));
                // The check state follows the item's Selected value.
                toggleBox.SetBinding(ToggleBox.IsToggledProperty, new Binding("Selected"));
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
                var tapGesture = new TapGestureRecognizer();
                // The tap command also comes from the page's view model, with the tapped task as
                // its parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TaskClickedCommand", source: this));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                nameLabel.GestureRecognizers.Add(tapGesture);
                grid.Children.Add(nameLabel);

                var timePicker = new ExtendedTimePicker
                {
                    TextColor = Color.FromHex("#233E77"),
                    HeightRequest = 40,
                    MinimumHeightRequest = 40,
                    FontSize = 16,
                    Format = "HH:mm",
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
                timePicker.SetValue(ExtendedTimePicker.BorderColorProperty, Color.FromHex("#C6C6C6"));
                // Hours can be changed only for items whose CanEditHours is true.
                timePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanEditHours"));
                Grid.SetColumn(timePicker, 2);
                // The item's Minute value goes through the resource converter to become the
                // picker's TimeSpan. If the lookup returns something that is not an
                // IValueConverter, the as cast gives null and the binding uses no converter.
                timePicker.SetBinding(TimePicker.TimeProperty, new Binding("Minute", converter: FindResource("MinutesToTimeSpanConverter") as IValueConverter));
                timePicker.Effects.Add(new RoundedEffect());
                grid.Children.Add(timePicker);

                // The grid is the view that each list row shows.
                return grid;
            });
        }
	}
}
