/*
 * Builds, in code, the header and content templates for a collapsible units section of the quote
 * detail page. The header is a coloured bar with a translated title and up and down arrows whose
 * visibility follows the Expanded property of unitesView. The content lists the quote's unit
 * links. Both templates get their styling resources through a lookup helper.
 */
namespace Evrelor.Views.Quotes
{
	using FFImageLoading.Forms;
	using Evrelor.ViewModels.Quotes;
	using Xamarin.Forms;
	using Xamarin.Forms.Controls;
	using Xamarin.Forms.Extensions;
	using Xamarin.Forms.Xaml;

	public partial class QuoteDetailPage : ContentPage
	{
		/// <summary>
		/// Searches the page's resources first and then the application's. It returns null when
		/// neither holds the key or a dictionary is absent, so callers type-check the result.
		/// </summary>
		private object FindStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
			{
				return value;
			}
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}

		private DataTemplate CreateUnitesHeaderTemplate()
		{
			return new DataTemplate(() =>
			{
				var header = new StackLayout
				{
					HeightRequest = 25d,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Center
				};
				var backgroundColor = FindStaticResource("NavigationPrimary");
				// The colour is applied only when the resource is a Color; otherwise the bar keeps
				// its default background.
				if (backgroundColor is Color)
				{
					header.BackgroundColor = (Color)backgroundColor;
				}

				var translate = new TranslateExtension();
				// The translation markup extension is driven by hand, outside XAML, and given no
				// service provider.
				translate.SetValue(TranslateExtension.KeyProperty, "label_text_further_infomations");
				var title = new Label
				{
					FontSize = 12d,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Text = (string)((IMarkupExtension)translate).ProvideValue(null),
					TextColor = Color.White,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				header.Children.Add(title);

				var arrowUp = new Image
				{
					HorizontalOptions = LayoutOptions.End,
					Source = "ic_arrow_drop_up_white",
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				arrowUp.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: unitesView));
				header.Children.Add(arrowUp);

				var arrowDown = new Image
				{
					HorizontalOptions = LayoutOptions.End,
					Source = "ic_arrow_drop_down_white",
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				// The down arrow's binding goes through ReverseBoolConverter. When that converter
				// is found, the two arrows show alternately as Expanded changes.
				arrowDown.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindStaticResource("ReverseBoolConverter") as IValueConverter, source: unitesView));
				header.Children.Add(arrowDown);

				return header;
			});
		}

		private DataTemplate CreateUnitesContentTemplate()
		{
			return new DataTemplate(() =>
			{
				var listview = new ExtendedStackLayout
				{
					StyleId = "listview",
					Padding = new Thickness(5d),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Spacing = 0d
				};
				// The path is resolved against the binding context the template inherits. Each
				// link is rendered with a template built by CreateUniteLinkItemView.
				listview.SetBinding(ExtendedStackLayout.ItemsSourceProperty, new Binding("Quote.UniteLinks"));
				listview.SetValue(ExtendedStackLayout.ItemTemplateProperty, new DataTemplate(CreateUniteLinkItemView));
				return listview;
			});
		}
	}
}
