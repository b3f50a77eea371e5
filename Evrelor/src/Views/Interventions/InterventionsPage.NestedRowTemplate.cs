/*
 * Builds in code the cell for one intervention row: a ViewCell whose grid holds a category color
 * bar, a column of labels bound to the row's item, and an InterventionStatusView on the right.
 * Each label's visibility and the status view's indeterminate option are bound to AppSettings
 * values. The status view's command and edit-lock flag come instead from the binding context of
 * the element named "this", found by FindNamedElement. Converters are looked up by key through
 * FindStaticResource. Both helpers read parentValues, so what they find depends on what it holds
 * when LoadDataTemplate runs.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Evrelor.Views.Interventions {
    public partial class InterventionsPage : ContentPage {
        private sealed partial class RowTemplate {
            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                // Gives the cell its own name scope, separate from any scope found through
                // parentValues.
                NameScope.SetNameScope(cell, new NameScope());

                var grid = new Grid {
                    Padding = new Thickness(10, 5, 10, 5),
                    RowSpacing = 0
                };
                // Column 0 is a 6-unit strip for the bar, column 1 takes the remaining width for
                // the text, and column 2 is fixed at 40 units for the 30 by 30 status view.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                // Row 0 holds priority, row 1 the title, row 2 the client, row 3 the address and
                // row 4 the date.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The client row is fixed at 20 units, unlike the Auto rows, so its height does
                // not depend on its label.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var categoryBar = new BoxView();
                // Spanning all five rows makes the bar run the full height of the row.
                Grid.SetRowSpan(categoryBar, 5);
                Grid.SetColumn(categoryBar, 0);
                categoryBar.SetBinding(VisualElement.BackgroundColorProperty, "CategoryColor");
                grid.Children.Add(categoryBar);

                var priorityLabel = new Label {
                    Margin = new Thickness(0, 10, 0, 0),
                    FontSize = 14
                };
                Grid.SetRow(priorityLabel, 0);
                Grid.SetColumn(priorityLabel, 1);
                // Path "." with an explicit source binds to the AppSettings value itself, not to
                // the row's item.
                priorityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", source: AppSettings.MobileShowPriority));
                // If the key is not found, the helper returns null, the cast gives a null
                // converter, and the binding runs without one.
                priorityLabel.SetBinding(Label.TextProperty, new Binding("Priority", converter: FindStaticResource("PriorityToTextConverter") as IValueConverter));
                priorityLabel.SetBinding(Label.TextColorProperty, new Binding("Priority", converter: FindStaticResource("PriorityToColorConverter") as IValueConverter));
                grid.Children.Add(priorityLabel);

                var titleLabel = new Label {
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromHex("#233E77"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(titleLabel, 1);
                Grid.SetColumn(titleLabel, 1);
                titleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", source: AppSettings.MobileShowTitle));
                titleLabel.SetBinding(Label.TextProperty, "LegalTitle");
                grid.Children.Add(titleLabel);

                var clientLabel = new Label {
                    FontSize = 14,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(clientLabel, 2);
                Grid.SetColumn(clientLabel, 1);
                clientLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", source: AppSettings.MobileShowClient));
                clientLabel.SetBinding(Label.TextProperty, "Client.Title");
                grid.Children.Add(clientLabel);

                var addressLabel = new Label {
                    FontSize = 14,
                    MinimumHeightRequest = 20,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(addressLabel, 3);
                Grid.SetColumn(addressLabel, 1);
                addressLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", source: AppSettings.MobileShowAddress));
                addressLabel.SetBinding(Label.TextProperty, "Address.FullAddressNoCode");
                grid.Children.Add(addressLabel);

                var dateLabel = new Label {
                    Margin = new Thickness(0, 0, 0, 10),
                    MinimumHeightRequest = 0,
                    FontSize = 14,
                    TextColor = Color.FromHex("#737373")
                };
                Grid.SetRow(dateLabel, 4);
                Grid.SetColumn(dateLabel, 1);
                // No converter or StringFormat is set here, unlike the priority bindings.
                dateLabel.SetBinding(Label.TextProperty, "DateTime");
                grid.Children.Add(dateLabel);

                // The result is null when no name scope in parentValues has an entry named "this".
                var page = FindNamedElement("this");

                var statusView = new InterventionStatusView();
                Grid.SetRow(statusView, 0);
                Grid.SetRowSpan(statusView, 5);
                Grid.SetColumn(statusView, 2);
                statusView.SetValue(InterventionStatusView.CheckedImageProperty, ImageSource.FromFile("ic_checkbox_checked"));
                statusView.CheckedLockImage = ImageSource.FromFile("ic_checkbox_checked_lock");
                // Binding through the found element's BindingContext lets every row reach the one
                // ChangeDoneCommand, while the row's own context stays the item.
                statusView.SetBinding(InterventionStatusView.CommandProperty, new Binding("BindingContext.ChangeDoneCommand", source: page));
                // Path "." passes the row's item itself as the command parameter.
                statusView.SetBinding(InterventionStatusView.CommandParameterProperty, ".");
                // Visibility of the indeterminate state follows the AppSettings value.
                statusView.SetBinding(InterventionStatusView.HasIndeterminateProperty, new Binding(".", source: AppSettings.MobileShowToggleProgress));
                statusView.SetBinding(InterventionStatusView.DisableEditStatusInterventionsProperty, new Binding("BindingContext.IsDisableEdit", source: page));
                statusView.HeightRequest = 30;
                statusView.HorizontalOptions = LayoutOptions.Center;
                statusView.SetValue(InterventionStatusView.IndeterminateImageProperty, ImageSource.FromFile("ic_in_progress"));
                statusView.IndeterminateLockImage = ImageSource.FromFile("ic_in_progress_lock");
                // IsChecked follows the item's IsDone. LockStatus and HideStatus follow the item's
                // IntLock and HideStatus below.
                statusView.SetBinding(InterventionStatusView.IsCheckedProperty, "IsDone");
                statusView.SetValue(InterventionStatusView.UnCheckedImageProperty, ImageSource.FromFile("ic_checkbox_unchecked"));
                statusView.UnCheckedLockImage = ImageSource.FromFile("ic_checkbox_unchecked_lock");
                statusView.VerticalOptions = LayoutOptions.Center;
                statusView.WidthRequest = 30;
                statusView.SetBinding(InterventionStatusView.LockStatusProperty, "IntLock");
                statusView.SetBinding(InterventionStatusView.HideStatusProperty, "HideStatus");
                // The NoAction set repeats the checked, indeterminate and unchecked images, each
                // with a lock variant, like the set above.
                statusView.SetValue(InterventionStatusView.NoActionCheckedImageProperty, ImageSource.FromFile("no_action_ic_checkbox_checked"));
                statusView.NoActionCheckedLockImage = ImageSource.FromFile("no_action_ic_checkbox_checked_lock");
                statusView.SetValue(InterventionStatusView.NoActionIndeterminateImageProperty, ImageSource.FromFile("no_action_ic_in_progress"));
                statusView.NoActionIndeterminateLockImage = ImageSource.FromFile("no_action_ic_in_progress_lock");
                statusView.SetValue(InterventionStatusView.NoActionUnCheckedImageProperty, ImageSource.FromFile("no_action_ic_checkbox_unchecked"));
                statusView.NoActionUnCheckedLockImage = ImageSource.FromFile("no_action_ic_checkbox_unchecked_lock");
                grid.Children.Add(statusView);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Walks parentValues in order and skips entries that are not BindableObject or have no
            /// name scope. It returns the first non-null match, or null when none matches.
            /// </summary>
            private object FindNamedElement(string name) {
                foreach (var bindable in parentValues.OfType<BindableObject>()) {
                    var value = NameScope.GetNameScope(bindable)?.FindByName(name);
                    if (value != null)
                        return value;
                }
                return null;
            }

            /// <summary>
            /// Local resources win: each VisualElement in parentValues is checked in order, and
            /// only then the application resources. It returns null when the key is in neither.
            /// </summary>
            private object FindStaticResource(string key) {
                foreach (var element in parentValues.OfType<VisualElement>()) {
                    if (element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                // Application.Current can be null, so the null-conditional keeps this step from
                // throwing.
                var appResources = Application.Current?.Resources;
                if (appResources != null && appResources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
