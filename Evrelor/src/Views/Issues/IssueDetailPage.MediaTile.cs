/*
 * Builds the per-item template for the media tiles on the issue detail page. Each tile is a black
 * frame holding a stack of four parts: an image area, a file-name panel, a legend line and a
 * settings button. Visuals bind to the item itself (IsActif, IsSynchronized, IsLoading and a
 * nested Media object). Commands bind through the page to its BindingContext's ViewMediaCommand,
 * so taps and the button both pass the tapped item to one page-level command. The thumbnail and
 * file-name panel switch on Media.IsImage and Media.IsNotImage respectively.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
    public partial class IssueDetailPage : ContentPage
    {
        /// <summary>
        /// The factory lambda runs for each realized item, so every tile gets its own controls,
        /// bindings and recognizers.
        /// </summary>
        private DataTemplate CreateMediaItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Each call returns a new recognizer, one for each view that should open the
                // media.
                TapGestureRecognizer CreateViewMediaTap()
                {
                    var tap = new TapGestureRecognizer();
                    // The source is the page, so the path resolves against the page's
                    // BindingContext rather than the tile's item, which has no such command.
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: this));
                    // The "." path passes the whole item as the command parameter.
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                    return tap;
                }

                // The lookup checks page resources first, then application resources. If neither
                // has the key, the value is null, the cast below yields null, and IsActif binds
                // with no converter.
                object intToBoolConverter;
                if (!Resources.TryGetValue("IntToBoolConverter", out intToBoolConverter))
                    Application.Current?.Resources?.TryGetValue("IntToBoolConverter", out intToBoolConverter);

                var frame = new Frame
                {
                    Padding = new Thickness(2),
                    BorderColor = Color.Gray,
                    CornerRadius = 3f,
                    HasShadow = false,
                    HeightRequest = 146,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 100,
                    BackgroundColor = Color.Black
                };
                // The whole tile is hidden when IsActif converts to false.
                frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: intToBoolConverter as IValueConverter));

                var content = new StackLayout { Spacing = 0 };

                var imageGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // DownsampleToViewSize makes FFImageLoading decode near the 100x100 request
                // instead of at full resolution.
                var thumbnail = new CachedImage
                {
                    DownsampleToViewSize = true,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                thumbnail.SetBinding(CachedImage.SourceProperty, new Binding("Media.ImageDisplay"));
                thumbnail.SetBinding(VisualElement.IsVisibleProperty, new Binding("Media.IsImage"));
                thumbnail.GestureRecognizers.Add(CreateViewMediaTap());
                imageGrid.Children.Add(thumbnail);

                // Children added to the grid without row or column share its single cell. This
                // mark therefore overlays the thumbnail's top-right corner, 2 units in from the
                // edge.
                var syncedMark = new Image
                {
                    Aspect = Aspect.AspectFit,
                    Source = ImageSource.FromFile("checkmarkSyncFile.png"),
                    Margin = new Thickness(0, 0, 2, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 15,
                    HeightRequest = 15
                };
                syncedMark.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSynchronized"));
                imageGrid.Children.Add(syncedMark);

                var loadingIndicator = new ActivityIndicator
                {
                    Color = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                // Visibility and spinning share IsLoading, so the indicator shows only while it
                // runs, centred over the thumbnail.
                loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
                imageGrid.Children.Add(loadingIndicator);

                content.Children.Add(imageGrid);

                var fileNamePanel = new StackLayout
                {
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100,
                    BackgroundColor = Color.WhiteSmoke,
                    Padding = new Thickness(0, 20, 0, 20)
                };
                // This panel stands in for the thumbnail on non-image media and opens the media
                // when tapped, like the thumbnail.
                fileNamePanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Media.IsNotImage"));
                fileNamePanel.GestureRecognizers.Add(CreateViewMediaTap());

                var fileNameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                fileNameLabel.SetBinding(Label.TextProperty, new Binding("Media.TruncateName"));
                fileNamePanel.Children.Add(fileNameLabel);

                content.Children.Add(fileNamePanel);

                // With white text on the frame's black background, the legend takes a single
                // 16-unit line; it is also a tap target.
                var legendLabel = new Label
                {
                    MaxLines = 1,
                    TextColor = Color.White,
                    FontSize = 9,
                    HeightRequest = 16,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                legendLabel.SetBinding(Label.TextProperty, new Binding("Media.Legend"));
                legendLabel.GestureRecognizers.Add(CreateViewMediaTap());
                content.Children.Add(legendLabel);

                // The markup extension is used outside XAML. ProvideValue is called with no
                // service provider, so the translated text becomes a plain string fixed when the
                // tile is built.
                var settingsText = new TranslateExtension();
                settingsText.SetValue(TranslateExtension.KeyProperty, "button_media_settings");

                var settingsButton = new Button
                {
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
                // The settings button sends the same command and item as the tap gestures.
                settingsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: this));
                settingsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                content.Children.Add(settingsButton);

                // The frame is the template's root view, so hiding it through IsActif hides
                // everything inside.
                frame.Content = content;
                return frame;
            });
        }
    }
}
