/*
 * Builds, in code, the list cell that shows one intervention: a five-row grid with a colored bar
 * on the left, stacked labels in the middle and a status control on the right. Each label's text
 * binds to a property of the row's item, while its visibility binds to an AppSettings value used
 * directly as the binding source. The status control takes its command and edit flag from the
 * page's BindingContext, through bindings whose source is the page itself, so they follow whatever
 * view model the page holds. Converters are looked up by key, in the page's resources first and
 * then in the application's.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionsPage : ContentPage
    {
        public InterventionsPage()
        {
            // Loads the XAML-declared part of the page, including any page-level Resources that
            // GetConverter checks first.
            InitializeComponent();
        }

        /// <summary>
        /// Returns a new grid-based cell on each call, with every value that varies per row
        /// supplied by bindings rather than set here.
        /// </summary>
        private ViewCell CreateInterventionCell()
        {
            // Column 0 is a 6-unit color strip, column 1 takes the remaining width for text, and
            // column 2 is 40 units for the status icon; row 2 has a fixed height of 20 while the
            // other rows size to their content.
            var grid = new Grid
            {
                Padding = new Thickness(10, 5, 10, 5),
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(6) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(40) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var categoryBar = new BoxView();
            // Spanning all five rows makes the category color run the full height of the cell.
            Grid.SetRowSpan(categoryBar, 5);
            Grid.SetColumn(categoryBar, 0);
            categoryBar.SetBinding(VisualElement.BackgroundColorProperty, "CategoryColor");
            grid.Children.Add(categoryBar);

            var priorityLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontSize = 14
            };
            Grid.SetRow(priorityLabel, 0);
            Grid.SetColumn(priorityLabel, 1);
            // Path "." with an explicit source binds to the settings value itself, not to the row
            // item, so this label's visibility is the same for every row; the title, client and
            // address labels use the same pattern.
            priorityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", source: AppSettings.MobileShowPriority));
            // Text and color both come from Priority, each through its own converter fetched when
            // the cell is built.
            priorityLabel.SetBinding(Label.TextProperty, new Binding("Priority", converter: GetConverter("PriorityToTextConverter")));
            priorityLabel.SetBinding(Label.TextColorProperty, new Binding("Priority", converter: GetConverter("PriorityToColorConverter")));
            grid.Children.Add(priorityLabel);

            var titleLabel = new Label
            {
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

            var clientLabel = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(clientLabel, 2);
            Grid.SetColumn(clientLabel, 1);
            clientLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", source: AppSettings.MobileShowClient));
            // Dotted path, so the text is read from the item's Client object.
            clientLabel.SetBinding(Label.TextProperty, "Client.Title");
            grid.Children.Add(clientLabel);

            var addressLabel = new Label
            {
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

            var dateLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 10),
                MinimumHeightRequest = 0,
                FontSize = 14,
                TextColor = Color.FromHex("#737373")
            };
            Grid.SetRow(dateLabel, 4);
            Grid.SetColumn(dateLabel, 1);
            // Unlike the other labels, the date has no visibility binding, and it is bound with no
            // converter or string format.
            dateLabel.SetBinding(Label.TextProperty, "DateTime");
            grid.Children.Add(dateLabel);

            var statusView = new InterventionStatusView
            {
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(statusView, 0);
            Grid.SetRowSpan(statusView, 5);
            Grid.SetColumn(statusView, 2);
            // Some images are set through bindable properties and the lock variants through plain
            // properties; each state has a normal and a lock image, in both a regular and a
            // no-action set.
            statusView.SetValue(InterventionStatusView.CheckedImageProperty, ImageSource.FromFile("ic_checkbox_checked"));
            statusView.CheckedLockImage = ImageSource.FromFile("ic_checkbox_checked_lock");
            // The cell's own BindingContext is the row item, so reaching the page's view model
            // needs the page as the source and a path through BindingContext.
            statusView.SetBinding(InterventionStatusView.CommandProperty, new Binding("BindingContext.ChangeDoneCommand", source: this));
            // Passes the row item itself as the command parameter.
            statusView.SetBinding(InterventionStatusView.CommandParameterProperty, ".");
            statusView.SetBinding(InterventionStatusView.HasIndeterminateProperty, new Binding(".", source: AppSettings.MobileShowToggleProgress));
            statusView.SetBinding(InterventionStatusView.DisableEditStatusInterventionsProperty, new Binding("BindingContext.IsDisableEdit", source: this));
            statusView.SetValue(InterventionStatusView.IndeterminateImageProperty, ImageSource.FromFile("ic_in_progress"));
            statusView.IndeterminateLockImage = ImageSource.FromFile("ic_in_progress_lock");
            statusView.SetBinding(InterventionStatusView.IsCheckedProperty, "IsDone");
            statusView.SetValue(InterventionStatusView.UnCheckedImageProperty, ImageSource.FromFile("ic_checkbox_unchecked"));
            statusView.UnCheckedLockImage = ImageSource.FromFile("ic_checkbox_unchecked_lock");
            statusView.SetBinding(InterventionStatusView.LockStatusProperty, "IntLock");
            statusView.SetBinding(InterventionStatusView.HideStatusProperty, "HideStatus");
            statusView.SetValue(InterventionStatusView.NoActionCheckedImageProperty, ImageSource.FromFile("no_action_ic_checkbox_checked"));
            statusView.NoActionCheckedLockImage = ImageSource.FromFile("no_action_ic_checkbox_checked_lock");
            statusView.SetValue(InterventionStatusView.NoActionIndeterminateImageProperty, ImageSource.FromFile("no_action_ic_in_progress"));
            statusView.NoActionIndeterminateLockImage = ImageSource.FromFile("no_action_ic_in_progress_lock");
            statusView.SetValue(InterventionStatusView.NoActionUnCheckedImageProperty, ImageSource.FromFile("no_action_ic_checkbox_unchecked"));
            statusView.NoActionUnCheckedLockImage = ImageSource.FromFile("no_action_ic_checkbox_unchecked_lock");
            grid.Children.Add(statusView);

            return new ViewCell { View = grid };
        }

        private IValueConverter GetConverter(string key)
        {
            // A page with no Resources, or without this key, falls back to the application
            // dictionary; the cast fails if the stored value isn't a converter.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (IValueConverter)value;
            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
