/*
 * Builds, in code, the address card of the issue detail page: a white vertical stack with
 * full-name, full-address and comment rows and an open-map button, all bound to paths under
 * Issue.Address on the binding context. Each row pairs a caption with its value formatted as ":
 * {0}". A row is shown only when the resource converter HasDataConverter reports data for its
 * value, and the whole card is hidden the same way on Issue.Address itself. Captions come from
 * Translate, and the converter comes from FindResource, which searches parentValues before the
 * application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
    public partial class IssueDetailPage : ContentPage
    {
        private sealed partial class AddressTemplate
        {
            /// <summary>
            /// Returns a new visual tree on every call, so each use of the template gets its own
            /// controls and bindings.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Looked up once and shared by all four visibility bindings below; FindResource
                // returns null when no searched dictionary holds the key.
                var hasDataConverter = (IValueConverter)FindResource("HasDataConverter");

                var fullNameValueLabel = new Label
                {
                    FontSize = 12,
                    TextColor = Color.Black
                };
                // With this string format a full name of "Ann Lee" shows as ": Ann Lee", right
                // after the caption label, because the row's Spacing is 0.
                fullNameValueLabel.SetBinding(Label.TextProperty, new Binding("Issue.Address.FullName", stringFormat: ": {0}"));

                var fullNameLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children =
                    {
                        new Label
                        {
                            FontSize = 12,
                            Text = Translate("label_text_full_name"),
                            TextColor = Color.Black
                        },
                        fullNameValueLabel
                    }
                };
                // Visibility is bound to the same path as the value, so the caption and the value
                // appear or disappear together.
                fullNameLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Issue.Address.FullName", converter: hasDataConverter));

                // The full address is a Span inside a FormattedString rather than a second Label,
                // so the caption and the value render as the text of one label.
                var fullAddressSpan = new Span();
                // For a FullAddress of "1 Main St" this span reads ": 1 Main St", and with the
                // caption span the label shows "Address: 1 Main St".
                fullAddressSpan.SetBinding(Span.TextProperty, new Binding("Issue.Address.FullAddress", stringFormat: ": {0}"));

                var fullAddressLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children =
                    {
                        new Label
                        {
                            FontSize = 12,
                            TextColor = Color.Black,
                            FormattedText = new FormattedString
                            {
                                Spans =
                                {
                                    new Span
                                    {
                                        Text = "Address"
                                    },
                                    fullAddressSpan
                                }
                            }
                        }
                    }
                };
                fullAddressLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Issue.Address.FullAddress", converter: hasDataConverter));

                var commentValueLabel = new Label
                {
                    FontSize = 12,
                    TextColor = Color.Black
                };
                commentValueLabel.SetBinding(Label.TextProperty, new Binding("Issue.Address.Comment", stringFormat: ": {0}"));

                var commentLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children =
                    {
                        new Label
                        {
                            FontSize = 12,
                            Text = Translate("label_text_comment"),
                            TextColor = Color.Black
                        },
                        commentValueLabel
                    }
                };
                commentLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Issue.Address.Comment", converter: hasDataConverter));

                var openMapButton = new Button
                {
                    Margin = new Thickness(5, 5, 0, 5),
                    Padding = new Thickness(10, 0, 10, 0),
                    BackgroundColor = Color.FromRgb(35, 62, 119),
                    CornerRadius = 5,
                    FontAttributes = FontAttributes.None,
                    FontSize = 12,
                    HeightRequest = 35,
                    HorizontalOptions = LayoutOptions.Start,
                    Text = Translate("button_text_open_map"),
                    TextColor = Color.White
                };
                // Tapping the button runs OpenMapCommand, resolved on the same binding context
                // that holds Issue.
                openMapButton.SetBinding(Button.CommandProperty, new Binding("OpenMapCommand"));
                // Unlike the rows, no converter is used here: the IsLocationSet value is bound
                // straight to IsVisible.
                openMapButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Issue.Address.IsLocationSet"));

                var root = new StackLayout
                {
                    Padding = 5,
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Start,
                    Children =
                    {
                        fullNameLayout,
                        fullAddressLayout,
                        commentLayout,
                        new StackLayout
                        {
                            Children =
                            {
                                openMapButton
                            },
                            VerticalOptions = LayoutOptions.Start
                        }
                    }
                };
                // Hides the whole card, the button included, when the converter reports no data
                // for Issue.Address, whatever the inner bindings say.
                root.SetBinding(VisualElement.IsVisibleProperty, new Binding("Issue.Address", converter: hasDataConverter));

                return root;
            }

            /// <summary>
            /// Creates a new TranslateExtension for each call and sets its Key bindable property.
            /// It then asks the extension for its value with a null service provider, so the text
            /// cannot depend on the target element; the cast expects a string.
            /// </summary>
            private static string Translate(string key)
            {
                var extension = new TranslateExtension();
                extension.SetValue(TranslateExtension.KeyProperty, key);
                return (string)((IMarkupExtension)extension).ProvideValue(null);
            }

            private object FindResource(string key)
            {
                // Entries are searched in the order parentValues yields them, and the first
                // VisualElement whose own Resources hold the key wins. Such a resource therefore
                // shadows an application-level one with the same key. Entries that are not
                // VisualElements are skipped.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                // Falls back to the application-wide dictionary when no parent holds the key.
                var application = Application.Current;
                if (application?.Resources != null && application.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                return null;
            }
        }
    }
}
