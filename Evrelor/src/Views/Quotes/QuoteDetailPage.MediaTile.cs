/*
 * Builds, in code, the item template for the media tiles on the quote detail page. Each tile shows
 * either an image preview or a file-name panel, then a one-line legend and a settings button.
 * Every tap target and the button send the same page-level command, with the tapped media item as
 * its parameter. The page's resources are searched for the converter before the application's.
 */
using Evrelor.Models;
using Evrelor.Services;
using Evrelor.Views.Quotes;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Quotes {
	public partial class QuoteDetailPage : ContentPage {
		/// <summary>
		/// The lambda runs once per realized item, so every control, binding and recognizer below
		/// is created fresh for each tile, and the tile's BindingContext is its media item.
		/// </summary>
		DataTemplate CreateMediaTemplate() {
			return new DataTemplate(() => {
				// Returns a new recognizer on each call, so the preview, the file panel and the
				// legend each get their own instance. Source is the page, so the path reaches the
				// page's BindingContext rather than the item's, and "." passes the item itself.
				TapGestureRecognizer CreateViewMediaTap() {
					var tap = new TapGestureRecognizer();
					tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: this));
					tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
					return tap;
				}

				// Page resources win over application resources when both define the key.
				object intToBoolConverter;
				if (!Resources.TryGetValue("IntToBoolConverter", out intToBoolConverter))
					intToBoolConverter = Application.Current.Resources["IntToBoolConverter"];

				// The 146 height matches the stacked children: 100 for the media area, 16 for the
				// legend and 30 for the button.
				var frame = new Frame {
					Padding = new Thickness(2),
					BorderColor = Color.Gray,
					CornerRadius = 3f,
					HasShadow = false,
					HeightRequest = 146,
					HorizontalOptions = LayoutOptions.Center,
					WidthRequest = 100,
					BackgroundColor = Color.Black
				};
				// The whole tile is hidden, not just emptied, when IsActif converts to false.
				frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: (IValueConverter)intToBoolConverter));

				var content = new StackLayout { Spacing = 0 };

				// No rows or columns are set, so every child shares cell 0,0 and later children
				// draw over earlier ones: the sync mark and spinner overlay the preview.
				var imageGrid = new Grid {
					ColumnSpacing = 0,
					RowSpacing = 0,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				var preview = new CachedImage {
					DownsampleToViewSize = true,
					Aspect = Aspect.AspectFit,
					HeightRequest = 100,
					VerticalOptions = LayoutOptions.FillAndExpand,
					WidthRequest = 100
				};
				preview.SetBinding(CachedImage.SourceProperty, new Binding("Media.ImageDisplay"));
				// The file panel further down binds Media.IsNotImage, so this preview and that
				// panel take turns filling the area above the legend.
				preview.SetBinding(VisualElement.IsVisibleProperty, new Binding("Media.IsImage"));
				preview.GestureRecognizers.Add(CreateViewMediaTap());
				imageGrid.Children.Add(preview);

				// Start vertically and End horizontally pin the mark to the preview's top-right
				// corner.
				var syncMark = new Image {
					Aspect = Aspect.AspectFit,
					Source = "checkmarkSyncFile.png",
					Margin = new Thickness(0, 0, 2, 0),
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.End,
					WidthRequest = 15,
					HeightRequest = 15
				};
				syncMark.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSynchronized"));
				imageGrid.Children.Add(syncMark);

				var loading = new ActivityIndicator {
					Color = Color.White,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center
				};
				loading.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
				// Visibility and animation share one flag, so the spinner never runs while hidden
				// or shows while stopped.
				loading.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
				imageGrid.Children.Add(loading);

				content.Children.Add(imageGrid);

				var filePanel = new StackLayout {
					HeightRequest = 100,
					VerticalOptions = LayoutOptions.FillAndExpand,
					WidthRequest = 100,
					BackgroundColor = Color.WhiteSmoke,
					Padding = new Thickness(0, 20, 0, 20)
				};
				filePanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Media.IsNotImage"));
				filePanel.GestureRecognizers.Add(CreateViewMediaTap());

				var fileName = new Label {
					FontAttributes = FontAttributes.Bold,
					FontSize = 12,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				fileName.SetBinding(Label.TextProperty, new Binding("Media.TruncateName"));
				filePanel.Children.Add(fileName);

				content.Children.Add(filePanel);

				var legend = new Label {
					MaxLines = 1,
					TextColor = Color.White,
					FontSize = 9,
					HeightRequest = 16,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center
				};
				legend.SetBinding(Label.TextProperty, new Binding("Media.Legend"));
				legend.GestureRecognizers.Add(CreateViewMediaTap());
				content.Children.Add(legend);

				// The key is resolved once, when the tile is built, and the resulting text is not
				// bound, so it will not follow later changes.
				var settingsText = new TranslateExtension();
				settingsText.SetValue(TranslateExtension.KeyProperty, "button_media_settings");

				var settingsButton = new Button {
					Padding = new Thickness(0),
					BackgroundColor = Color.FromHex("#233E77"),
					FontAttributes = FontAttributes.None,
					FontSize = 14,
					HeightRequest = 30,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Text = (string)((IMarkupExtension)settingsText).ProvideValue(null),
					TextColor = Color.White,
					VerticalOptions = LayoutOptions.End
				};
				// Uses the same command and parameter as the tap gestures, so pressing the button
				// acts like tapping the tile.
				settingsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: this));
				settingsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
				content.Children.Add(settingsButton);

				frame.Content = content;
				return frame;
			});
		}
	}
}
