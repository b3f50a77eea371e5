/*
 * Builds the client and address picker block of the new-intervention page in code. Each field is a
 * read-only Editor sharing a grid cell with a down-arrow image, with a tap gesture on the grid and
 * a white bordered frame around it. Touching the field runs a bound command instead of opening a
 * keyboard. Every binding is a path string resolved against the BindingContext the returned view
 * receives, so that context must supply the text, placeholder, enable, visibility and command
 * properties named here.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        /// <summary>
        /// Also used as the editors' placeholder color, so hint text matches the frame border.
        /// </summary>
        private static readonly Color PickerBorderColor = Color.FromRgb(198, 198, 198);
        private static readonly Color PickerTextColor = Color.FromRgb(35, 62, 119);

        /// <summary>
        /// Client editing is toggled on the inner grid, address editing on its outer container.
        /// Both fields are hidden together when IsShowClientAddress is false.
        /// </summary>
        private static object CreateClientAddressTemplate()
        {
            var clientEditor = CreatePickerEditor();
            clientEditor.SetBinding(Editor.TextProperty, "Intervention.Client.Title");
            clientEditor.SetBinding(Editor.PlaceholderProperty, "LabelClient");

            var clientGrid = CreatePickerGrid(clientEditor, "OnClientFocusedCommand");
            clientGrid.SetBinding(VisualElement.IsEnabledProperty, "CanEditClient");

            var clientContainer = new Grid
            {
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            clientContainer.Children.Add(CreatePickerFrame(clientGrid));

            var addressEditor = CreatePickerEditor();
            addressEditor.SetBinding(Editor.TextProperty, "Intervention.Address.FullAddress");
            // Unlike the client placeholder, this one is resolved once by calling the translation
            // extension directly with a null service provider, and the result is assigned as a
            // fixed string rather than bound.
            var placeholder = new TranslateExtension();
            placeholder.SetValue(TranslateExtension.KeyProperty, "entry_hint_adresse");
            addressEditor.Placeholder = (string)((IMarkupExtension)placeholder).ProvideValue(null);

            var addressGrid = CreatePickerGrid(addressEditor, "OnAddresseFocusedCommand");

            var addressContainer = new Grid
            {
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            addressContainer.SetBinding(VisualElement.IsEnabledProperty, "CanEditAddress");
            addressContainer.Children.Add(CreatePickerFrame(addressGrid));

            var fieldsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                VerticalOptions = LayoutOptions.Start
            };
            fieldsLayout.SetBinding(VisualElement.IsVisibleProperty, "IsShowClientAddress");
            fieldsLayout.Children.Add(clientContainer);
            fieldsLayout.Children.Add(addressContainer);

            var rootLayout = new StackLayout
            {
                Margin = new Thickness(16, 10, 16, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            rootLayout.Children.Add(fieldsLayout);
            return rootLayout;
        }

        /// <summary>
        /// Zero padding lets the grid fill the frame. The 40 minimum height matches the editor's
        /// own minimum.
        /// </summary>
        private static Frame CreatePickerFrame(View content)
        {
            return new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                BorderColor = PickerBorderColor,
                CornerRadius = 5f,
                HasShadow = false,
                VerticalOptions = LayoutOptions.Start,
                MinimumHeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = content
            };
        }

        /// <summary>
        /// Editor and arrow are added without row or column, so both sit in cell 0,0 and overlap.
        /// The arrow is end-aligned, and the editor's right margin keeps text clear of it. Because
        /// the editor is InputTransparent, touches on it reach this grid's tap recognizer.
        /// </summary>
        private static Grid CreatePickerGrid(Editor editor, string tapCommandPath)
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, tapCommandPath);
            grid.GestureRecognizers.Add(tap);

            grid.Children.Add(editor);
            grid.Children.Add(CreateArrowButton());
            return grid;
        }

        /// <summary>
        /// IsReadOnly and InputTransparent together keep the keyboard from opening. AutoSize on
        /// text changes lets a long address wrap and grow the field.
        /// </summary>
        private static Editor CreatePickerEditor()
        {
            return new Editor
            {
                MinimumHeightRequest = 40,
                AutoSize = EditorAutoSizeOption.TextChanges,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                TextColor = PickerTextColor,
                PlaceholderColor = PickerBorderColor,
                IsReadOnly = true,
                IsSpellCheckEnabled = false,
                InputTransparent = true,
                IsTextPredictionEnabled = false,
                Margin = PickerEditorMargin()
            };
        }

        /// <summary>
        /// The right margin of 28 leaves room for the arrow: 14 wide plus its 8 right margin is 22,
        /// leaving a 6 gap. Unlisted platforms get a zero margin.
        /// </summary>
        private static Thickness PickerEditorMargin()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return new Thickness(10, 2, 28, 2);
                case Device.Android:
                case "WinPhone":
                case "Windows":
                    return new Thickness(10, -1, 28, -1);
                default:
                    return default(Thickness);
            }
        }

        /// <summary>
        /// Disabled, so it only marks the field as a picker and handles no input itself.
        /// </summary>
        private static ImageButton CreateArrowButton()
        {
            return new ImageButton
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
        }
    }
}
