/*
 * Builds in code the row template for each unit of a quote. Each row is a three-column grid: an
 * optional indent bar with a bold title, a colon, then a renderer that receives the whole item.
 * The row's visibility comes from a converter that FindConverter looks up by key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evrelor.ViewModels.Quotes;
using Evrelor.Views.Shared;
using Evrelor.Views.Interventions;
using Evrelor.Helpers;

namespace Evrelor.Views.Quotes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuoteDetailPage : ContentPage
	{
		private DataTemplate CreateUniteTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					RowSpacing = 0,
					Margin = new Thickness(0, 0, 0, 5)
				};
				// If neither resource dictionary holds the key, FindConverter returns null and the
				// binding runs without a converter.
				grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("UniteDisplay", converter: FindConverter("HasDataConverter")));
				// Star weights 44, 1 and 55 split the width by those shares, so a 300-unit row
				// gives about 132, 3 and 165 before spacing.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(44, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Star) });

				var titleStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal
				};
				Grid.SetRow(titleStack, 0);
				Grid.SetColumn(titleStack, 0);

				var indentBar = new BoxView
				{
					BackgroundColor = Color.LightGray,
					WidthRequest = 2
				};
				// Child units show a gray bar whose margin comes from MarginChil; the bar is
				// hidden when UniteHasParent is false.
				indentBar.SetBinding(View.MarginProperty, "MarginChil");
				indentBar.SetBinding(VisualElement.IsVisibleProperty, "UniteHasParent");
				titleStack.Children.Add(indentBar);

				var titleLabel = new Label
				{
					FontSize = 16,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold
				};
				titleLabel.SetBinding(Label.TextProperty, "UniteTitle");
				titleStack.Children.Add(titleLabel);
				grid.Children.Add(titleStack);

				var separatorLabel = new Label
				{
					FontSize = 16,
					Text = ":",
					TextColor = Color.Black,
					Margin = new Thickness(0, 0, 0, 0)
				};
				Grid.SetRow(separatorLabel, 0);
				Grid.SetColumn(separatorLabel, 1);
				grid.Children.Add(separatorLabel);

				var valueRenderer = new TableOrTextRenderer();
				Grid.SetRow(valueRenderer, 0);
				Grid.SetColumn(valueRenderer, 2);
				// The "." path passes the row's whole binding context, not a single property.
				valueRenderer.SetBinding(TableOrTextRenderer.UniteLinkProperty, ".");
				grid.Children.Add(valueRenderer);

				return grid;
			});
		}

		private IValueConverter FindConverter(string key)
		{
			// Page resources are checked before application resources; a non-converter value
			// becomes null through the as cast.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value as IValueConverter;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			return null;
		}
	}
}
