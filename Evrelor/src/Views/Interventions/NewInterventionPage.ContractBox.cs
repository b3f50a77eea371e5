/*
 * Builds a reusable template for a contract picker field: a read-only editor shows the bound
 * contract title (or a hint), with a down-arrow icon on top, inside a bordered frame. Tapping the
 * field runs a command from the binding context. Whether the field is enabled and whether it is
 * shown also come from binding-context properties, so the template itself holds no state or
 * selection logic.
 */
namespace Evrelor.Views.Interventions
{
    using FFImageLoading.Forms;
    using Evrelor;
    using Messier16.Forms.Controls;
    using Plugin.Messaging;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Acr.UserDialogs;
    using Xamarin.Forms.Extensions;
    using Plugin.Media;
    using Syncfusion.ListView.XForms;
    using SignaturePad.Forms;
    using Plugin.Media.Abstractions;

    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        private DataTemplate CreateContractTemplate()
        {
            // The factory lambda runs once per view the template creates, so each view gets its
            // own controls and bindings.
            return new DataTemplate(() =>
            {
                // The editor is read-only and input-transparent, so touches pass through to the
                // grid's tap recognizer instead of focusing it. The 28-unit right margin leaves
                // room for the arrow.
                var contractEditor = new Editor
                {
                    Margin = new Thickness(10, 2, 28, 2),
                    MinimumHeightRequest = 40,
                    AutoSize = EditorAutoSizeOption.TextChanges,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16,
                    TextColor = Color.FromHex("#233E77"),
                    PlaceholderColor = Color.FromHex("#C6C6C6"),
                    IsReadOnly = true,
                    IsSpellCheckEnabled = false,
                    InputTransparent = true,
                    IsTextPredictionEnabled = false
                };
                contractEditor.SetBinding(Editor.TextProperty, "Intervention.Contract.Title");
                contractEditor.SetBinding(Editor.PlaceholderProperty, "EntryHintContract");

                // The arrow is disabled and only marks the field as a drop-down; taps are handled
                // by the grid.
                var arrowButton = new ImageButton
                {
                    Margin = new Thickness(0, 0, 8, 0),
                    Source = "ico_arrow_down.png",
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 14,
                    HeightRequest = 8,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };

                var contractTap = new TapGestureRecognizer();
                // Choosing a contract is left entirely to the command on the binding context.
                contractTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnContractFocusedCommand");

                var contractGrid = new Grid
                {
                    ColumnSpacing = 0,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // When this property is false the grid is disabled, so the tap recognizer no
                // longer runs the command.
                contractGrid.SetBinding(VisualElement.IsEnabledProperty, "AllowChangGroupOrFiliale");
                contractGrid.GestureRecognizers.Add(contractTap);
                // No rows or columns are defined, so both children share one cell, and the arrow's
                // End alignment puts it in the editor's right margin.
                contractGrid.Children.Add(contractEditor);
                contractGrid.Children.Add(arrowButton);

                var contractFrame = new Frame
                {
                    Margin = new Thickness(16, 10, 16, 0),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#C6C6C6"),
                    CornerRadius = 5,
                    HasShadow = false,
                    VerticalOptions = LayoutOptions.Start,
                    MinimumHeightRequest = 40,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = contractGrid
                };

                var root = new Grid
                {
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The whole field, frame included, is hidden when this property is false.
                root.SetBinding(VisualElement.IsVisibleProperty, "IsShowContract");
                root.Children.Add(contractFrame);

                return root;
            });
        }
    }
}
