#pragma warning disable 1591

using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Quotes {
	
	
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\Quotes\\NewQuotePage.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class NewQuotePage : global::Xamarin.Forms.Controls.ExtendContentPage {
		
		private object CreateMediaTemplateContent() {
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
			frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: FindStaticResource("IntToBoolConverter") as IValueConverter));
			
			var content = new StackLayout { Spacing = 0 };
			
			var imageGrid = new Grid {
				ColumnSpacing = 0,
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			
			var thumbnail = new global::FFImageLoading.Forms.CachedImage {
				DownsampleToViewSize = true,
				Aspect = Aspect.AspectFit,
				HeightRequest = 100,
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 100
			};
			thumbnail.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, "Media.ImageDisplay");
			thumbnail.SetBinding(VisualElement.IsVisibleProperty, "Media.IsImage");
			thumbnail.GestureRecognizers.Add(CreateViewMediaTap());
			imageGrid.Children.Add(thumbnail);
			
			var syncIcon = new Image {
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile("checkmarkSyncFile.png"),
				Margin = new Thickness(0, 0, 2, 0),
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.End,
				WidthRequest = 15,
				HeightRequest = 15
			};
			syncIcon.SetBinding(VisualElement.IsVisibleProperty, "IsSynchronized");
			imageGrid.Children.Add(syncIcon);
			
			var loadingIndicator = new ActivityIndicator {
				Color = Color.White,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
			loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
			imageGrid.Children.Add(loadingIndicator);
			
			content.Children.Add(imageGrid);
			
			var fileBox = new StackLayout {
				HeightRequest = 100,
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 100,
				BackgroundColor = Color.WhiteSmoke,
				Padding = new Thickness(0, 20, 0, 20)
			};
			fileBox.SetBinding(VisualElement.IsVisibleProperty, "Media.IsNotImage");
			fileBox.GestureRecognizers.Add(CreateViewMediaTap());
			
			var fileName = new Label {
				FontAttributes = FontAttributes.Bold,
				FontSize = 12,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			fileName.SetBinding(Label.TextProperty, "Media.TruncateName");
			fileBox.Children.Add(fileName);
			
			content.Children.Add(fileBox);
			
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
			legend.SetBinding(Label.TextProperty, "Media.Legend");
			legend.GestureRecognizers.Add(CreateViewMediaTap());
			content.Children.Add(legend);
			
			var translate = new TranslateExtension();
			translate.SetValue(TranslateExtension.KeyProperty, "button_media_settings");
			
			var settingsButton = new Button {
				Padding = new Thickness(0),
				BackgroundColor = Color.FromRgb(35, 62, 119),
				FontAttributes = FontAttributes.None,
				FontSize = 14,
				HeightRequest = 30,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = (string)translate.ProvideValue(null),
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.End
			};
			settingsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: this));
			settingsButton.SetBinding(Button.CommandParameterProperty, ".");
			content.Children.Add(settingsButton);
			
			frame.Content = content;
			return frame;
		}
		
		private TapGestureRecognizer CreateViewMediaTap() {
			var tap = new TapGestureRecognizer();
			tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: this));
			tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
			return tap;
		}
		
		private object FindStaticResource(string key) {
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
#pragma warning restore 1591
