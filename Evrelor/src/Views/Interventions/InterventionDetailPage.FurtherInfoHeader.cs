/*
 * Builds a data template for a header row that shows a translated bold title and then up and down
 * arrow images. The arrows are disabled image buttons whose visibility follows the "Expanded"
 * property on unitesView: the up arrow shows when it is true and the down arrow when it is false.
 * The down arrow gets this inverse through a reverse-bool converter that is looked up first in the
 * page resources, then in the application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace Evrelor.Views.Interventions
{
	public partial class InterventionDetailPage
	{
		private DataTemplate CreateFurtherInformationsHeaderTemplate()
		{
			// The factory runs each time the template is instantiated, so every header gets its
			// own controls and bindings.
			return new DataTemplate(() =>
			{
				var header = new StackLayout
				{
					BackgroundColor = Color.White,
					HeightRequest = 40d,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Center
				};

				var titleText = new TranslateExtension();
				titleText.SetValue(TranslateExtension.KeyProperty, "label_text_further_infomations");

				var title = new Label
				{
					Margin = new Thickness(8d, 0d, 8d, 0d),
					FontAttributes = FontAttributes.Bold,
					FontSize = 16d,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Text = (string)((IMarkupExtension)titleText).ProvideValue(null),
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				header.Children.Add(title);

				var upImage = new ImageResourceExtension();
				upImage.SetValue(ImageResourceExtension.KeyProperty, "ic_up.png");

				var upButton = new ImageButton
				{
					Padding = new Thickness(5d),
					IsEnabled = false,
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.End,
					Source = (ImageSource)((IMarkupExtension)upImage).ProvideValue(null),
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: unitesView));
				header.Children.Add(upButton);

				// A converter defined on the page takes precedence over the application-wide one.
				var reverseBoolConverter = (IValueConverter)(Resources != null && Resources.TryGetValue("ReverseBoolConverter", out var pageConverter)
					? pageConverter
					: Application.Current.Resources["ReverseBoolConverter"]);

				var downImage = new ImageResourceExtension();
				downImage.SetValue(ImageResourceExtension.KeyProperty, "ic_down.png");

				var downButton = new ImageButton
				{
					Padding = new Thickness(5d),
					IsEnabled = false,
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.End,
					Source = (ImageSource)((IMarkupExtension)downImage).ProvideValue(null),
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				// For example, when Expanded is true the converter yields false, so the down arrow
				// hides while the up arrow shows.
				downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: reverseBoolConverter, source: unitesView));
				header.Children.Add(downButton);

				return header;
			});
		}
	}
}
