/*
 * Builds in code the data template for an intervention's category section: a horizontal separator
 * above a white, padded block showing the category title prefixed with "- ". The block and its
 * title row are each shown or hidden through a converter, looked up first in the page's resources
 * and then in the application's.
 */
using System.Dynamic;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Evrelor.Services;
using Evrelor.Helpers;
using Evrelor.Views.Interventions;

namespace Evrelor.Views.Interventions
{
	public partial class InterventionDetailPage : ContentPage
	{
		private IValueConverter GetHasDataConverter()
		{
			// Page resources take precedence; otherwise the application dictionary's indexer is
			// used, which throws if the key is absent there too.
			if (Resources != null && Resources.TryGetValue("HasDataConverter", out var value))
				return (IValueConverter)value;
			return (IValueConverter)Application.Current.Resources["HasDataConverter"];
		}

		private DataTemplate CreateInterventionCategoryTemplate()
		{
			// The factory runs for each item the template inflates, so every item gets its own
			// view instances.
			return new DataTemplate(() =>
			{
				var separator = new Separator
				{
					BackgroundColor = Color.FromHex("#CCCCCC"),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Start
				};
				separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);

				var categoryLabel = new Label
				{
					FontSize = 16,
					TextColor = Color.Black
				};
				categoryLabel.SetBinding(Label.TextProperty, new Binding("Intervention.interventionCategory.Title", stringFormat: "- {0}"));

				var titleLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 0
				};
				// Hides the title row when the title itself has no data, even if the category
				// object exists.
				titleLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervention.interventionCategory.Title", converter: GetHasDataConverter()));
				titleLayout.Children.Add(categoryLabel);

				var categoryLayout = new StackLayout
				{
					Padding = new Thickness(8),
					BackgroundColor = Color.White,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Spacing = 0,
					VerticalOptions = LayoutOptions.Start
				};
				categoryLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervention.interventionCategory", converter: GetHasDataConverter()));
				categoryLayout.Children.Add(titleLayout);

				var rootLayout = new StackLayout
				{
					Spacing = 0,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// The separator has no visibility binding, so it still shows when the category
				// block is hidden.
				rootLayout.Children.Add(separator);
				rootLayout.Children.Add(categoryLayout);
				return rootLayout;
			});
		}
	}
}
