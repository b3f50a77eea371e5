/*
 * Builds in code the tile for one media item on the new-intervention page. The tile is a
 * gray-bordered black frame that stacks an image preview or a file-name panel, a one-line legend
 * and a settings button. Its parts bind to the tile's own binding context, which supplies Media,
 * IsActif, IsSynchronized and IsLoading. Taps and the button call ViewMediaCommand on the page's
 * binding context and pass the tile's item as the parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using FFImageLoading.Forms;

namespace Evrelor.Views.Interventions
{
	public partial class NewInterventionPage : global::Xamarin.Forms.Controls.ExtendContentPage
	{
		/// <summary>
		/// The result is typed as object although it is always the Frame built below, so callers
		/// must cast it to use it as a view.
		/// </summary>
		System.Object CreateMediaLinkView ()
		{
			// Each call returns a new recognizer, so the image, the file panel and the legend each
			// get their own instance.
			TapGestureRecognizer CreateViewMediaTap ()
			{
				var tap = new TapGestureRecognizer ();
				// The source is the page, so this path reads the page's BindingContext and not the
				// tile's item.
				tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.ViewMediaCommand", source: this));
				// The "." path passes the tile's own binding context, which is the media item, as
				// the command parameter.
				tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
				return tap;
			}

			// The page resources are searched first and the application resources second; if
			// neither has the key, the variable holds null and the IsActif binding gets no
			// converter.
			object intToBoolConverter;
			if (!Resources.TryGetValue ("IntToBoolConverter", out intToBoolConverter))
				Application.Current.Resources.TryGetValue ("IntToBoolConverter", out intToBoolConverter);

			// The height request of 146 equals 100 for the preview or file panel (only one is
			// visible), plus 16 for the legend, plus 30 for the button.
			var frame = new global::Xamarin.Forms.Frame
			{
				Padding = new global::Xamarin.Forms.Thickness (2),
				BorderColor = global::Xamarin.Forms.Color.Gray,
				CornerRadius = 3,
				HasShadow = false,
				HeightRequest = 146.0,
				WidthRequest = 100,
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
				BackgroundColor = Color.Black
			};
			frame.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsActif", converter: (IValueConverter)intToBoolConverter));

			var cachedImage = new global::FFImageLoading.Forms.CachedImage {
				// Decodes the picture at about the 100-unit requested size instead of its full
				// resolution.
				DownsampleToViewSize = true,
				Aspect = Aspect.AspectFit,
				HeightRequest = 100,
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 100
			};
			cachedImage.SetBinding (CachedImage.SourceProperty, "Media.ImageDisplay");
			// IsImage here and IsNotImage on the file panel decide which of the two is shown; both
			// always stay in the tree.
			cachedImage.SetBinding (VisualElement.IsVisibleProperty, "Media.IsImage");
			cachedImage.GestureRecognizers.Add (CreateViewMediaTap ());

			var syncImage = new global::Xamarin.Forms.Image {
				Aspect = Aspect.AspectFit,
				Source = "checkmarkSyncFile.png",
				Margin = new Thickness (0, 0, 2, 0),
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.End,
				HeightRequest = 15,
				WidthRequest = 15
			};
			syncImage.SetBinding (VisualElement.IsVisibleProperty, "IsSynchronized");

			var activityIndicator = new global::Xamarin.Forms.ActivityIndicator {
				Color = global::Xamarin.Forms.Color.White,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			activityIndicator.SetBinding (VisualElement.IsVisibleProperty, "IsLoading");
			activityIndicator.SetBinding (ActivityIndicator.IsRunningProperty, "IsLoading");

			// None of the children set a row or column, so all three share cell 0,0 and the
			// checkmark and spinner draw over the preview.
			var grid = new global::Xamarin.Forms.Grid {
				ColumnSpacing = 0, RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					cachedImage,
					syncImage,
					activityIndicator
				}
			};

			var nameLabel = new global::Xamarin.Forms.Label {
				FontAttributes = FontAttributes.Bold,
				FontSize = 12,
				TextColor = Color.Black,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			nameLabel.SetBinding (Label.TextProperty, "Media.TruncateName");

			var fileLayout = new global::Xamarin.Forms.StackLayout {
				HeightRequest = 100,
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 100,
				BackgroundColor = Color.WhiteSmoke,
				Padding = new Thickness (0, 20, 0, 20),
				Children = {
					nameLabel
				}
			};
			fileLayout.SetBinding (VisualElement.IsVisibleProperty, "Media.IsNotImage");
			fileLayout.GestureRecognizers.Add (CreateViewMediaTap ());

			var legendLabel = new global::Xamarin.Forms.Label {
				MaxLines = 1,
				TextColor = Color.White,
				FontSize = 9,
				HeightRequest = 16,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			legendLabel.SetBinding (Label.TextProperty, "Media.Legend");
			legendLabel.GestureRecognizers.Add (CreateViewMediaTap ());

			// The key is looked up only once, when the tile is built, and becomes fixed button
			// text.
			var translate = new TranslateExtension ();
			translate.SetValue (TranslateExtension.KeyProperty, "button_media_settings");

			var settingsButton = new global::Xamarin.Forms.Button {
				Padding = new Thickness (0),
				FontAttributes = FontAttributes.None,
				BackgroundColor = new global::Xamarin.Forms.Color (0.13725490868091583, 0.24313725531101227, 0.46666666865348816, 1),
				FontSize = 14,
				HeightRequest = 30,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)translate).ProvideValue (null),
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.End
			};
			// The button calls the same command with the same parameter as the three tap targets.
			settingsButton.SetBinding (Button.CommandProperty, new Binding ("BindingContext.ViewMediaCommand", source: this));
			settingsButton.SetBinding (Button.CommandParameterProperty, new Binding ("."));

			frame.Content = new global::Xamarin.Forms.StackLayout
			{
				Spacing = 0,
				Children = {
					grid,
					fileLayout,
					legendLabel,
					settingsButton
				}
			};
			return frame;
		}
	}
}
