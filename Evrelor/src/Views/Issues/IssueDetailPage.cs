/*
 * Builds in code a one-row grid for a unit entry: a title with an optional indent bar, a colon,
 * and a value cell, all bound to the current binding context. The row's visibility follows
 * UniteDisplay through the HasDataConverter resource.
 */
using Xamarin.Forms;
using Evrelor.Views.Interventions;

namespace Evrelor.Views.Issues
{
	public partial class IssueDetailPage : ContentPage
	{
		private object LoadUniteTemplate ()
		{
			Grid grid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0.0
			};
			grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("UniteDisplay", converter: FindConverter("HasDataConverter")));
			grid.SetValue(View.MarginProperty, new Thickness(0.0, 0.0, 0.0, 5.0));
			// The star widths add up to 100, so the columns take 44%, 1% and 55% of the row; on a
			// row 300 units wide that is 132, 3 and 165.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(44, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Star) });

			StackLayout stackLayout = new StackLayout();
			stackLayout.SetValue(Grid.RowProperty, 0);
			stackLayout.SetValue(Grid.ColumnProperty, 0);
			stackLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

			// A thin 2-unit light gray bar, shown only when UniteHasParent is true, with its
			// offset taken from MarginChil.
			BoxView boxView = new BoxView();
			boxView.SetBinding(View.MarginProperty, new Binding("MarginChil"));
			boxView.SetBinding(VisualElement.IsVisibleProperty, new Binding("UniteHasParent"));
			boxView.SetValue(VisualElement.BackgroundColorProperty, Color.LightGray);
			boxView.SetValue(VisualElement.WidthRequestProperty, 2.0);
			stackLayout.Children.Add(boxView);

			Label label = new Label();
			label.SetValue(Label.FontSizeProperty, 16.0);
			label.SetBinding(Label.TextProperty, new Binding("UniteTitle"));
			label.SetValue(Label.TextColorProperty, Color.Black);
			label.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
			stackLayout.Children.Add(label);
			grid.Children.Add(stackLayout);

			Label label2 = new Label();
			label2.SetValue(Grid.RowProperty, 0);
			label2.SetValue(Grid.ColumnProperty, 1);
			label2.SetValue(Label.FontSizeProperty, 16.0);
			label2.SetValue(Label.TextProperty, ":");
			label2.SetValue(Label.TextColorProperty, Color.Black);
			label2.SetValue(View.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0));
			grid.Children.Add(label2);

			TableOrTextRenderer tableOrTextRenderer = new TableOrTextRenderer();
			tableOrTextRenderer.SetValue(Grid.RowProperty, 0);
			tableOrTextRenderer.SetValue(Grid.ColumnProperty, 2);
			// Binding to "." hands the whole bound item, not one property of it, to the renderer.
			tableOrTextRenderer.SetBinding(TableOrTextRenderer.UniteLinkProperty, new Binding("."));
			grid.Children.Add(tableOrTextRenderer);
			// The method returns object, so callers receive the grid without its type.
			return grid;
		}
	}
}
