/*
 * Builds the item template for a customer list: each row is a grid of four equal text cells bound
 * to "Societe", "Adresse", "CodePostal" and "Ville", with thin vertical rules between them and a
 * horizontal rule beneath. CreateSeparator supplies every rule, always painted black.
 */
using Evrelor.Models;
using Evrelor.ViewModels.Customers;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Customers
{
    public partial class CustomerDetailPage : ContentPage
    {
        private static DataTemplate CreateCustomerRowTemplate()
        {
            // The factory lambda runs once per templated item, so each row gets its own fresh
            // layout and bindings resolve against that item's BindingContext.
            return new DataTemplate(() =>
            {
                // Spacing 0 keeps the bottom rule flush against the grid.
                var row = new StackLayout { Spacing = 0 };

                var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
                // Star columns 0, 2, 4 and 6 share whatever width is left after the three 1-unit
                // separator columns; for a 403-unit row each text column gets (403 - 3) / 4 = 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // Auto height lets the row grow to the tallest label.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var companyLabel = new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                companyLabel.SetBinding(Label.TextProperty, "Societe");
                grid.Children.Add(companyLabel, 0, 0);

                // Separators go in the odd columns 1, 3 and 5, so adding or removing a field means
                // shifting every later column index.
                grid.Children.Add(CreateSeparator(Separator.SeparatorOrientation.Vertical), 1, 0);

                var addressLabel = new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                addressLabel.SetBinding(Label.TextProperty, "Adresse");
                grid.Children.Add(addressLabel, 2, 0);

                grid.Children.Add(CreateSeparator(Separator.SeparatorOrientation.Vertical), 3, 0);

                var postalCodeLabel = new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                postalCodeLabel.SetBinding(Label.TextProperty, "CodePostal");
                grid.Children.Add(postalCodeLabel, 4, 0);

                grid.Children.Add(CreateSeparator(Separator.SeparatorOrientation.Vertical), 5, 0);

                // Unlike the other three labels, this one leaves HorizontalOptions at its default
                // instead of Center.
                var cityLabel = new Label
                {
                    FontSize = 12,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                cityLabel.SetBinding(Label.TextProperty, "Ville");
                grid.Children.Add(cityLabel, 6, 0);

                row.Children.Add(grid);

                var bottomSeparator = CreateSeparator(Separator.SeparatorOrientation.Horizontal);
                // FillAndExpand stretches the horizontal rule across the whole row under the grid.
                bottomSeparator.HorizontalOptions = LayoutOptions.FillAndExpand;
                row.Children.Add(bottomSeparator);

                return row;
            });
        }

        private static Separator CreateSeparator(Separator.SeparatorOrientation orientation)
        {
            var separator = new Separator { BackgroundColor = Color.Black };
            // Orientation is set through its bindable property after construction, so the value
            // passed in decides whether the rule is drawn vertically or horizontally.
            separator.SetValue(Separator.OrientationProperty, orientation);
            return separator;
        }
    }
}
