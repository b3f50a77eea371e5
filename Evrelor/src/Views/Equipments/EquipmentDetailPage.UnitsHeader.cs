/*
 * Builds the header shown above the further-information section of the equipment detail page: a
 * bold translated title followed by an up arrow and a down arrow. Both arrows bind their
 * visibility to the Expanded property of unitesView, the down arrow through the converter looked
 * up by FindConverter, so the pair follows that view's state.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
	public partial class EquipmentDetailPage : ContentPage
	{
		private DataTemplate CreateFurtherInformationsHeaderTemplate()
		{
			// The factory runs each time the template is instantiated, so every header gets its
			// own layout, label and buttons.
			return new DataTemplate(() =>
			{
				var header = new StackLayout
				{
					BackgroundColor = Color.White,
					HeightRequest = 40,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Center
				};

				var translate = new TranslateExtension();
				translate.SetValue(TranslateExtension.KeyProperty, "label_text_further_infomations");

				var title = new Label
				{
					Margin = new Thickness(8, 0, 8, 0),
					FontAttributes = FontAttributes.Bold,
					FontSize = 16,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Text = (string)((IMarkupExtension)translate).ProvideValue(null),
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				header.Children.Add(title);

				var upButton = CreateArrowButton("ic_up.png");
				upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: unitesView));
				header.Children.Add(upButton);

				var downButton = CreateArrowButton("ic_down.png");
				downButton.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: unitesView));
				header.Children.Add(downButton);

				return header;
			});
		}

		private static ImageButton CreateArrowButton(string imageKey)
		{
			var image = new ImageResourceExtension();
			image.SetValue(ImageResourceExtension.KeyProperty, imageKey);

			// Disabled buttons ignore taps, so the arrows only display state.
			return new ImageButton
			{
				Padding = new Thickness(5),
				IsEnabled = false,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.End,
				Source = (ImageSource)((IMarkupExtension)image).ProvideValue(null),
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
		}

		private IValueConverter FindConverter(string key)
		{
			object value;
			// Page resources are searched before application resources, so a page-level key wins;
			// a value that isn't an IValueConverter yields null.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as IValueConverter;
			return null;
		}
	}
}
