#pragma warning disable 1591

using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions {
    
    
    /// <summary>
    /// InterventionDetailPage
    /// </summary>
    public partial class InterventionDetailPage : global::Xamarin.Forms.ContentPage {

        private sealed partial class ActionsTemplate {

            internal object[] parentValues;

            /// <summary>
            /// The same colour as #233E77 (35, 62, 119) used for the expense tiles' settings
            /// button.
            /// </summary>
            private static readonly Color ActionColor = Color.FromRgb(35, 62, 119);

            internal object LoadDataTemplate() {
                var root = new StackLayout {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var separator = new Separator {
                    BackgroundColor = Color.FromRgb(204, 204, 204),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
                root.Children.Add(separator);

                var historyRow = CreateActionRow();
                historyRow.Padding = new Thickness(0, 0, 0, 0);
                // A null visibility path leaves the grid unbound, so history is never hidden by
                // this template.
                historyRow.Children.Add(CreateActionButton("ic_calendar_white", CreateTranslatedLabel("button_text_history"), "ViewHistoryCommand", null));
                historyRow.Children.Add(CreateActionButton("ic_calendar_white", CreateTranslatedLabel("text_duplicate"), "CreateDuplicateInterventionCommand", "CanCreateIntervention"));
                root.Children.Add(historyRow);

                var quickLabel = new Label();
                quickLabel.SetBinding(Label.TextProperty, "ButtonTextAddQuickIntervention");
                var quickRow = CreateActionRow();
                quickRow.Children.Add(CreateActionButton("ic_calendar_white", quickLabel, "CreateInterventionFromOldInterventionCommand", "CanCreateIntervention"));
                quickRow.Children.Add(new Grid());
                root.Children.Add(quickRow);

                var invoiceRow = CreateActionRow();
                // Binding paths are plain strings. Renaming a view model property breaks them
                // without a compile error, and the button then does nothing.
                invoiceRow.Children.Add(CreateActionButton("ic_currency_white", CreateTranslatedLabel("text_generate_invoice"), "GenarateCommand", "CanCreateInvoice"));
                invoiceRow.Children.Add(CreateActionButton("ic_star_white", CreateTranslatedLabel("text_vote"), "RatingInterventionCommand", "Rating.IsShowButtonRating"));
                root.Children.Add(invoiceRow);

                var ratingSection = new StackLayout {
                    Margin = new Thickness(5, 5, 0, 5),
                    Spacing = 0
                };
                // The section's visibility follows Rating.IsShowRating, while the vote button's
                // follows Rating.IsShowButtonRating.
                ratingSection.SetBinding(VisualElement.IsVisibleProperty, "Rating.IsShowRating");
                // The note line has no visibility binding, so it shows whenever the section does.
                ratingSection.Children.Add(CreateRatingLine("Note : ", "Rating.RatingDisplay", null));
                ratingSection.Children.Add(CreateRatingLine("Comment : ", "Rating.Comment", "Rating.Comment"));
                // Shows DateCreate, but its visibility follows Rating.EditDate.
                ratingSection.Children.Add(CreateRatingLine("Date : ", "Rating.DateCreate", "Rating.EditDate"));
                root.Children.Add(ratingSection);

                return root;
            }

            private static StackLayout CreateActionRow() {
                return new StackLayout {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
            }

            /// <summary>
            /// Layers in adding order: the coloured frame, then the icon and label, then a
            /// transparent button on top that takes taps across the whole area. The visibility
            /// binding hides all three together.
            /// </summary>
            private static Grid CreateActionButton(string icon, Label label, string commandPath, string visibilityPath) {
                var grid = new Grid { Margin = new Thickness(8, 8, 0, 0) };
                if (visibilityPath != null)
                    grid.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

                grid.Children.Add(new Frame {
                    BackgroundColor = ActionColor,
                    CornerRadius = 5f,
                    HasShadow = false
                });

                var content = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Margin = new Thickness(0, 0, 8, 0)
                };
                content.Children.Add(new Image {
                    Source = icon,
                    HeightRequest = 18,
                    WidthRequest = 25,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent
                });

                // These settings overwrite whatever the caller set on the label.
                label.HorizontalOptions = LayoutOptions.FillAndExpand;
                label.FontSize = 16;
                label.TextColor = Color.White;
                label.VerticalOptions = LayoutOptions.Center;
                content.Children.Add(label);
                grid.Children.Add(content);

                var button = new Button { BackgroundColor = Color.Transparent };
                // No source is given, so the path resolves against the row's inherited
                // BindingContext.
                button.SetBinding(Button.CommandProperty, commandPath);
                grid.Children.Add(button);

                return grid;
            }

            private static Label CreateTranslatedLabel(string key) {
                return new Label { Text = Translate(key) };
            }

            /// <summary>
            /// An instance method because FindResource reads parentValues.
            /// </summary>
            private StackLayout CreateRatingLine(string caption, string valuePath, string visibilityPath) {
                var line = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                if (visibilityPath != null)
                    line.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, converter: (IValueConverter)FindResource("HasDataConverter")));

                line.Children.Add(new Label {
                    FontSize = 16,
                    Text = caption,
                    TextColor = Color.Black
                });

                var value = new Label {
                    FontSize = 16,
                    TextColor = Color.Black
                };
                value.SetBinding(Label.TextProperty, valuePath);
                line.Children.Add(value);

                return line;
            }

            /// <summary>
            /// The text is fixed when the row is built. A language change does not update rows that
            /// already exist.
            /// </summary>
            private static string Translate(string key) {
                var translation = new TranslateExtension();
                translation.SetValue(TranslateExtension.KeyProperty, key);
                return (string)((IMarkupExtension)translation).ProvideValue(null);
            }

            /// <summary>
            /// Checks each parent's own Resources in array order and returns the first match, then
            /// falls back to the application's. Returns null when neither has the key.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return value;
                    }
                }

                object appValue = null;
                if (Application.Current != null && Application.Current.Resources != null)
                    Application.Current.Resources.TryGetValue(key, out appValue);
                return appValue;
            }
        }
    }
}
#pragma warning restore 1591
