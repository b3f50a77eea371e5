/*
 * Builds the row template for a list of quantities, rendering each item as a one-row grid with its
 * bound Quantity on the left and MoreInfo beside it.
 */
using Xamarin.Forms;

namespace Evrelor.Views.Interventions
{
	public partial class InterventionDetailPage : ContentPage
	{
		private static DataTemplate CreateQuantityItemTemplate()
		{
			// The lambda runs once per created row, so every row gets its own grid and labels
			// instead of sharing one set.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					RowSpacing = 0
				};
				// A fixed 30-unit column keeps the quantities lined up across rows.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
				// The star column takes all width left after the fixed column.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var quantityLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = 16,
					HorizontalOptions = LayoutOptions.Start,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetRow(quantityLabel, 0);
				Grid.SetColumn(quantityLabel, 0);
				quantityLabel.SetBinding(Label.TextProperty, "Quantity");
				grid.Children.Add(quantityLabel);

				var moreInfoLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = 16,
					TextColor = Color.DimGray,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetRow(moreInfoLabel, 0);
				Grid.SetColumn(moreInfoLabel, 1);
				moreInfoLabel.SetBinding(Label.TextProperty, "MoreInfo");
				grid.Children.Add(moreInfoLabel);

				return grid;
			});
		}
	}
}
