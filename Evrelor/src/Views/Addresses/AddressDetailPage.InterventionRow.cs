/*
 * Builds the layout for one intervention row entirely in code and returns it as an object. Each
 * row is a vertical stack holding a three-column grid and a horizontal rule below it. The left
 * column shows the bound item's code, name and full address, and each of these labels is shown or
 * hidden through a converter looked up in the page or application resources. The right column
 * shows a done text and an end date. All text comes from bindings, so the row depends on a binding
 * context supplied by the caller.
 */
namespace Evrelor.Views.Addresses {
    using Xamarin.Forms;
    using Xamarin.Forms.Controls;

    public partial class AddressDetailPage : ContentPage {
        /// <summary>
        /// Every call creates a fresh set of views, so each row gets its own instances rather than
        /// sharing controls.
        /// </summary>
        private object LoadDataTemplate() {
            // Looked up once per call and shared by the three visibility bindings below; it is
            // null when no resource with that key is found.
            IValueConverter hasDataConverter = GetHasDataConverter();

            // Zero spacing keeps the grid and the bottom rule flush against each other.
            var rowLayout = new StackLayout {
                Spacing = 0.0
            };

            var grid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The star column takes whatever remains after the fixed columns: in a row 400 units
            // wide, the info column gets 319, the separator 1 and the status column 80.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var infoLayout = new StackLayout {
                Spacing = 0.0,
                Margin = new Thickness(8.0, 0.0, 0.0, 0.0)
            };
            Grid.SetRow(infoLayout, 0);
            Grid.SetColumn(infoLayout, 0);

            var headerLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };

            var codeLabel = new Label {
                FontSize = 12.0,
                TextColor = Color.FromRgb(13, 13, 13)
            };
            codeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Code", converter: hasDataConverter));
            // The format prefixes the value, so a code of 42 displays as "#42".
            codeLabel.SetBinding(Label.TextProperty, new Binding("Code", stringFormat: "#{0}"));
            headerLayout.Children.Add(codeLabel);

            var nameLabel = new Label {
                FontSize = 12.0,
                TextColor = Color.FromRgb(13, 13, 13)
            };
            nameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Nom", converter: hasDataConverter));
            nameLabel.SetBinding(Label.TextProperty, new Binding("Nom"));
            headerLayout.Children.Add(nameLabel);

            infoLayout.Children.Add(headerLayout);

            var addressLabel = new Label {
                FontSize = 12.0,
                TextColor = Color.FromRgb(13, 13, 13)
            };
            addressLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Address", converter: hasDataConverter));
            // Visibility follows the Address object itself while the text reads its FullAddress,
            // so the label hides only when Address is missing.
            addressLabel.SetBinding(Label.TextProperty, new Binding("Address.FullAddress"));
            infoLayout.Children.Add(addressLabel);

            grid.Children.Add(infoLayout);

            var verticalSeparator = new Separator {
                BackgroundColor = Color.Black
            };
            Grid.SetRow(verticalSeparator, 0);
            Grid.SetColumn(verticalSeparator, 1);
            // The orientation is set through the bindable property after construction rather than
            // in the initializer.
            verticalSeparator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Vertical);
            grid.Children.Add(verticalSeparator);

            var statusLayout = new StackLayout {
                Spacing = 0.0
            };
            Grid.SetRow(statusLayout, 0);
            Grid.SetColumn(statusLayout, 2);

            var doneTextLabel = new Label {
                FontSize = 12.0,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            doneTextLabel.SetBinding(Label.TextProperty, new Binding("IsDoneText"));
            statusLayout.Children.Add(doneTextLabel);

            var doneDateLabel = new Label {
                FontSize = 12.0,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            // Shows the date as a two-digit day, a two-digit month and a four-digit year,
            // separated by slashes.
            doneDateLabel.SetBinding(Label.TextProperty, new Binding("DoneDateEnd", stringFormat: "{0:dd/MM/yyyy}"));
            statusLayout.Children.Add(doneDateLabel);

            grid.Children.Add(statusLayout);
            rowLayout.Children.Add(grid);

            var horizontalSeparator = new Separator {
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            horizontalSeparator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
            rowLayout.Children.Add(horizontalSeparator);

            return rowLayout;
        }

        /// <summary>
        /// Page resources are searched before application resources, so a page-level entry
        /// overrides an application-wide one. The as cast yields null when the entry exists but is
        /// not an IValueConverter, and in that case the method returns at once without checking the
        /// application resources.
        /// </summary>
        private IValueConverter GetHasDataConverter() {
            object converter;
            if (Resources != null && Resources.TryGetValue("HasDataConverter", out converter))
                return converter as IValueConverter;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue("HasDataConverter", out converter))
                return converter as IValueConverter;
            return null;
        }
    }
}
