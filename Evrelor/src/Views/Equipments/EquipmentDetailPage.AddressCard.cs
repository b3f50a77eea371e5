/*
 * Builds the address card's view in code: a light grey separator, three caption-and-value rows for
 * full name, address and comment, and an open-map button, all stacked vertically. Each row's
 * visibility is bound through the HasDataConverter resource to the same path its value shows, so a
 * row can hide when that value has no data. The button runs OpenMapCommand and is shown only when
 * Equipment.Address.IsLocationSet is true. FindResource supplies the converter and button colour,
 * searching parentValues first and then the application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Equipments
{
    public partial class EquipmentDetailPage : ContentPage
    {
        private sealed partial class AddressDataTemplate
        {
            internal object LoadDataTemplate()
            {
                var layout = new StackLayout()
                {
                    Spacing = 3,
                    Children =
                    {
                        new Separator()
                        {
                            // Opaque light grey (80% in each channel).
                            BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Orientation = Separator.SeparatorOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.Start
                        }
                    }
                };

                // The 8 top margin here and the 8 bottom margin on the actions layout pad the
                // card, since the outer stack sets no padding of its own.
                var fullNameLayout = new StackLayout()
                {
                    Margin = new Thickness(8, 8, 0, 0),
                    Spacing = 0,
                };
                // The visibility binding and the value label share the Equipment.Address.FullName
                // path, so the caption and value hide together.
                fullNameLayout.SetBinding(IsVisibleProperty, new Binding("Equipment.Address.FullName", converter: (IValueConverter)FindResource("HasDataConverter")));
                fullNameLayout.Orientation = StackOrientation.Horizontal;
                // The caption's text is resolved once while the template is built and is set as a
                // plain string, not bound.
                fullNameLayout.Children.Add(new Label()
                {
                    FontSize = 12,
                    Text = new TranslateExtension() { Key = "label_text_full_name" }.ProvideValue(null) as string,
                    TextColor = Color.Black
                });
                // The ": {0}" format puts a colon between the caption and the value, so "Anna"
                // shows as ": Anna".
                fullNameLayout.Children.Add(CreateValueLabel(new Binding("Equipment.Address.FullName", stringFormat: ": {0}")));

                layout.Children.Add(fullNameLayout);

                var addressLayout = new StackLayout()
                {
                    Margin = new Thickness(8, 0, 0, 0),
                    Spacing = 0,
                };
                addressLayout.SetBinding(IsVisibleProperty, new Binding("Equipment.Address.FullAddress", converter: (IValueConverter)FindResource("HasDataConverter")));
                addressLayout.Orientation = StackOrientation.Horizontal;
                // Unlike the other two rows, this caption is bound to LabelAddress on the binding
                // context instead of a translation key.
                addressLayout.Children.Add(CreateValueLabel(new Binding("LabelAddress")));
                addressLayout.Children.Add(CreateValueLabel(new Binding("Equipment.Address.FullAddress", stringFormat: ": {0}")));

                layout.Children.Add(addressLayout);

                var commentLayout = new StackLayout()
                {
                    Margin = new Thickness(8, 0, 0, 0),
                    Spacing = 0,
                };
                commentLayout.SetBinding(IsVisibleProperty, new Binding("Equipment.Address.Comment", converter: (IValueConverter)FindResource("HasDataConverter")));
                commentLayout.Orientation = StackOrientation.Horizontal;
                commentLayout.Children.Add(new Label()
                {
                    FontSize = 12,
                    Text = new TranslateExtension() { Key = "label_text_comment" }.ProvideValue(null) as string,
                    TextColor = Color.Black
                });
                commentLayout.Children.Add(CreateValueLabel(new Binding("Equipment.Address.Comment", stringFormat: ": {0}")));

                layout.Children.Add(commentLayout);

                StackLayout actionsLayout = new StackLayout()
                {
                    Margin = new Thickness(8, 0, 0, 8),
                    VerticalOptions = LayoutOptions.Start
                };

                var openMapButton = new Button
                {
                    Margin = new Thickness(0, 5, 0, 5),
                    Padding = new Thickness(10, 0, 10, 0),
                    BackgroundColor = (Color)FindResource("MenuColor"),
                    CornerRadius = 5,
                    FontAttributes = FontAttributes.None,
                    FontSize = 16,
                    HeightRequest = 35,
                    HorizontalOptions = LayoutOptions.Start,
                    Text = new TranslateExtension() { Key = "button_text_open_map" }.ProvideValue(null) as string,
                    TextColor = Color.White
                };
                openMapButton.SetBinding(Button.CommandProperty, new Binding("OpenMapCommand"));
                openMapButton.SetBinding(IsVisibleProperty, new Binding("Equipment.Address.IsLocationSet"));

                actionsLayout.Children.Add(openMapButton);

                layout.Children.Add(actionsLayout);

                return layout;
            }

            /// <summary>
            /// Shared by every value and bound caption, so they all use the same 12-point black
            /// text.
            /// </summary>
            private static Label CreateValueLabel(BindingBase textBinding)
            {
                var label = new Label() { FontSize = 12, TextColor = Color.Black };
                label.SetBinding(Label.TextProperty, textBinding);
                return label;
            }

            /// <summary>
            /// Returns the first match, checking parentValues in enumeration order and then
            /// Application.Current resources, or null if no source has the key.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Only VisualElement entries with a resource dictionary are searched;
                        // other entries in parentValues are skipped.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                {
                    return applicationValue;
                }

                return null;
            }
        }
    }
}
