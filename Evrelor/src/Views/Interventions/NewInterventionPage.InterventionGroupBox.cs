/*
 * Builds, for the new-intervention page, a reusable template for a bordered, display-only field
 * that shows the intervention's category title with a down arrow and runs a bound command when
 * tapped. Each binding (visibility, enabled state, text, placeholder, command) is resolved by name
 * against the binding context of wherever the template is applied, so those names must match
 * properties there.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        private DataTemplate CreateInterventionGroupTemplate()
        {
            // The factory runs each time the template is instantiated, so every use gets its own
            // container, editor and gesture recognizer.
            return new DataTemplate(() =>
            {
                var container = new Grid
                {
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // When the bound flag is false, the whole row, frame included, is hidden.
                container.SetBinding(VisualElement.IsVisibleProperty, "IsShowInterventionGroup");

                var frame = new Frame
                {
                    Margin = new Thickness(16, 10, 16, 0),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#C6C6C6"),
                    CornerRadius = 5f,
                    HasShadow = false,
                    VerticalOptions = LayoutOptions.Start,
                    MinimumHeightRequest = 40,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var groupGrid = new Grid();
                // The bound flag sets whether the whole grid, tap area included, is enabled.
                groupGrid.SetBinding(VisualElement.IsEnabledProperty, "AllowChangGroupOrFiliale");
                groupGrid.ColumnSpacing = 0;
                groupGrid.VerticalOptions = LayoutOptions.Start;
                groupGrid.HorizontalOptions = LayoutOptions.FillAndExpand;

                var tapGesture = new TapGestureRecognizer();
                // The tap is attached to the grid rather than the editor, because the editor below
                // is input-transparent and touches pass through to the grid.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "OnGroupFocusedCommand");
                groupGrid.GestureRecognizers.Add(tapGesture);

                // The right margin of 28 leaves room for the arrow, which shares the same grid
                // cell at its end.
                var groupEditor = new Editor
                {
                    Margin = new Thickness(10, 2, 28, 2),
                    MinimumHeightRequest = 40,
                    AutoSize = EditorAutoSizeOption.TextChanges,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                };
                groupEditor.SetBinding(Editor.TextProperty, "Intervention.Category.Title");
                groupEditor.SetBinding(Editor.PlaceholderProperty, "LabelTextInterventionGroup");
                groupEditor.TextColor = Color.FromHex("#233E77");
                groupEditor.PlaceholderColor = Color.FromHex("#C6C6C6");
                // Read-only plus input-transparent keeps the editor display-only, so the tap falls
                // through to the grid's command.
                groupEditor.IsReadOnly = true;
                groupEditor.IsSpellCheckEnabled = false;
                groupEditor.InputTransparent = true;
                groupEditor.IsTextPredictionEnabled = false;
                groupGrid.Children.Add(groupEditor);

                // The arrow is disabled and purely visual, so taps on it are handled by the grid,
                // not the button.
                var arrowButton = new ImageButton
                {
                    Margin = new Thickness(0, 0, 8, 0),
                    Source = ImageSource.FromFile("ico_arrow_down.png"),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 14,
                    HeightRequest = 8,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                groupGrid.Children.Add(arrowButton);

                frame.Content = groupGrid;
                container.Children.Add(frame);
                return container;
            });
        }
    }
}
