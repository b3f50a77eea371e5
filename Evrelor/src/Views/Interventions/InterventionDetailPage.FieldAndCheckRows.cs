/*
 * Builds the row templates for the intervention detail page's lists, as two static factories that
 * each return a DataTemplate. The field row is a white stack holding a one-row grid, with a title
 * on the left and a displayed value on the right, and a light gray separator line under it. The
 * check row pairs a read-only toggle box with a name label. Each template's lambda runs once per
 * row, so every row gets its own controls, and each binding resolves against that row's item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;

namespace Evrelor.Views.Interventions
{
	public partial class InterventionDetailPage : ContentPage
	{
	    internal static DataTemplate CreateFieldTemplate()
	    {
	    return new DataTemplate(() =>
	    {
	    var container = new StackLayout
	    {
	    BackgroundColor = Color.White,
	    HorizontalOptions = LayoutOptions.FillAndExpand,
	    VerticalOptions = LayoutOptions.Start,
	    Spacing = 0
	    };
	    var grid = new Grid
	    {
	    Padding = new Thickness(8),
	    HorizontalOptions = LayoutOptions.FillAndExpand,
	    RowSpacing = 0,
	    ColumnSpacing = 0,
	    VerticalOptions = LayoutOptions.Start
	    };
	    // Star widths share the space left after the fixed 20-unit gutter and the 8-unit padding
	    // on each side. For example, a 320-wide row leaves 284 units, split 55:45 into about 156
	    // for the title and 128 for the value.
	    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Star) });
	    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
	    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Star) });
	    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	    var titleLabel = new Label
	    {
	    FontSize = 16,
	    TextColor = Color.Black,
	    VerticalTextAlignment = TextAlignment.Center
	    };
	    Grid.SetColumn(titleLabel, 0);
	    // These are path bindings, so the row's item must expose Title and DisplayValue
	    // properties.
	    titleLabel.SetBinding(Label.TextProperty, "Title");
	    grid.Children.Add(titleLabel);
	    var valueLabel = new Label
	    {
	    FontSize = 16,
	    TextColor = Color.Black,
	    VerticalTextAlignment = TextAlignment.Center
	    };
	    Grid.SetColumn(valueLabel, 2);
	    valueLabel.SetBinding(Label.TextProperty, "DisplayValue");
	    grid.Children.Add(valueLabel);
	    container.Children.Add(grid);
	    var separator = new Separator();
	    // RGBA components run from 0 to 1, so this is an opaque light gray.
	    separator.BackgroundColor = new Color(0.8, 0.8, 0.8, 1);
	    separator.HorizontalOptions = LayoutOptions.FillAndExpand;
	    separator.Orientation = Separator.SeparatorOrientation.Horizontal;
	    separator.VerticalOptions = LayoutOptions.Start;
	    container.Children.Add(separator);
	    return container;
	    });
	    }

	    internal static DataTemplate CreateCheckItemTemplate()
	    {
	    return new DataTemplate(() =>
	    {
	    var grid = new Grid
	    {
	    HorizontalOptions = LayoutOptions.FillAndExpand,
	    VerticalOptions = LayoutOptions.FillAndExpand
	    };
	    // The fixed 25-unit column matches the box's 25×25 size request, and the name takes the
	    // remaining width.
	    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });
	    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
	    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	    var checkBox = new ToggleBox();
	    Grid.SetColumn(checkBox, 0);
	    checkBox.CheckedImage = "ic_checked_box_black";
	    checkBox.HeightRequest = 25;
	    checkBox.HorizontalOptions = LayoutOptions.Start;
	    // Disabled so that taps cannot change it. The box only shows the item's IsChecked value.
	    checkBox.IsEnabled = false;
	    checkBox.SetBinding(ToggleBox.IsToggledProperty, "IsChecked");
	    checkBox.UnCheckedImage = "ic_unchecked_box_black";
	    checkBox.VerticalOptions = LayoutOptions.Center;
	    checkBox.WidthRequest = 25;
	    grid.Children.Add(checkBox);
	    var nameLabel = new Label
	    {
	    FontSize = 16,
	    HorizontalOptions = LayoutOptions.StartAndExpand,
	    TextColor = Color.Black,
	    VerticalOptions = LayoutOptions.Center
	    };
	    Grid.SetColumn(nameLabel, 1);
	    nameLabel.SetBinding(Label.TextProperty, "Name");
	    grid.Children.Add(nameLabel);
	    return grid;
	    });
	    }
	}
}
