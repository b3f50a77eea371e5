/*
 * Builds the row template for a checked-item list: a two-column grid holding a read-only check
 * image bound to IsChecked and a label bound to Name. Each call returns a new DataTemplate.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {
        private static DataTemplate CreateCheckedItemTemplate()
        {
            // The lambda runs for each row created, so rows never share control instances.
            return new DataTemplate(() =>
            {
                // IsEnabled false makes the box display-only: it shows IsChecked, and taps do not
                // change it.
                var toggleBox = new ToggleBox()
                {
                    CheckedImage = "ic_checked_box_black",
                    UnCheckedImage = "ic_unchecked_box_black",
                    WidthRequest = 25,
                    HeightRequest = 25,
                    HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, false),
                    VerticalOptions = LayoutOptions.Center,
                    IsEnabled = false,
                };
                // The path is resolved against each row's item, so bound items need IsChecked and
                // Name properties.
                toggleBox.SetBinding(ToggleBox.IsToggledProperty, "IsChecked");
                Grid.SetColumn(toggleBox, 0);

                var label = new Label()
                {
                    FontSize = 16,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, true)
                };
                Grid.SetColumn(label, 1);
                label.SetBinding(Label.TextProperty, "Name");

                // Column 0 is fixed at 25 to match the toggle's 25x25 size, and the star column
                // gives the label the remaining width.
                return new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection()
                                {
                                    new ColumnDefinition(){Width = new GridLength(25)},
                                    new ColumnDefinition(){Width = new GridLength(1, GridUnitType.Star)},
                                },
                    RowDefinitions = new RowDefinitionCollection()
                                {
                                    new RowDefinition(){Height = new GridLength(1, GridUnitType.Auto)},
                                },
                    Children = {
                            toggleBox,
                            label
                        },
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

            });
        }
    }
}
