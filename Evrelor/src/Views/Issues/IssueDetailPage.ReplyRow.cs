/*
 * Builds the row template for the issue's message list: each item becomes a two-row grid with the
 * author's name on top and the message text below it inside a frame. The frame's look depends on
 * the item's IsInternalUser value. A bordered, transparent frame is shown when it is true. A
 * gray-filled frame uses its own copy of the text and gets its visibility from the same value run
 * through a converter found by name.
 */
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.Views.Interventions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
    public partial class IssueDetailPage : ContentPage
    {
        private DataTemplate CreateMessageItemTemplate()
        {
            // The factory lambda runs once per realized item, so every row gets its own grid,
            // labels and frames, and bindings resolve against that item's BindingContext.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(10, 0, 10, 0),
                    RowSpacing = 0
                };
                // Both rows size to content, so long messages grow the row instead of being
                // clipped.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var ownerLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 12,
                    Margin = new Thickness(0, 5, 0, 0),
                    FontAttributes = FontAttributes.Bold
                };
                // The binding path is case-sensitive and must match the item's property name
                // exactly; a mismatch leaves the label empty rather than throwing.
                ownerLabel.SetBinding(Label.TextProperty, new Binding("displayOwner"));
                Grid.SetRow(ownerLabel, 0);
                grid.Children.Add(ownerLabel);

                var internalMessageLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 12
                };
                internalMessageLabel.SetBinding(Label.TextProperty, new Binding("Message"));
                Grid.SetRow(internalMessageLabel, 0);

                var internalFrame = new Frame
                {
                    BorderColor = Color.Gray,
                    CornerRadius = 5f,
                    BackgroundColor = Color.Transparent,
                    HasShadow = false,
                    Padding = new Thickness(8),
                    Content = internalMessageLabel
                };
                // Both frames go in row 1 and overlap; which one shows depends on this binding and
                // the converter binding below.
                internalFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInternalUser"));
                Grid.SetRow(internalFrame, 1);
                grid.Children.Add(internalFrame);

                var externalMessageLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 12
                };
                externalMessageLabel.SetBinding(Label.TextProperty, new Binding("Message"));
                Grid.SetRow(externalMessageLabel, 0);

                var externalFrame = new Frame
                {
                    BorderColor = Color.LightGray,
                    CornerRadius = 5f,
                    BackgroundColor = Color.Gray,
                    HasShadow = false,
                    Padding = new Thickness(8),
                    Content = externalMessageLabel
                };
                // FindConverter resolves the converter by key at template creation.
                externalFrame.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsInternalUser", converter: FindConverter("ReverseBoolConverter")));
                Grid.SetRow(externalFrame, 1);
                grid.Children.Add(externalFrame);

                // The grid is the item's view; nothing else wraps it.
                return grid;
            });
        }
    }
}
