/*
 * Builds the data template for one media tile on the new-issue page. Each tile is a fixed-size
 * black card whose parts are shown or hidden by bindings on the tile's item. Image media show a
 * cached preview, with a sync checkmark and a loading spinner layered over it in the same grid
 * cell. Other media show a light box with a shortened file name instead. Taps on the preview, the
 * file box and the legend, and the settings button, all call the page view model's
 * ViewMediaCommand with the item itself as parameter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.Services;
using Rg.Plugins.Popup.Pages;
using TinyMvvm;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using FFImageLoading.Forms;

namespace Evrelor.Views.Issues
{
    public partial class NewIssuePage : ExtendContentPage
    {
        private DataTemplate CreateMediaItemTemplate()
        {
            // The factory lambda runs each time the template is instantiated, so every control
            // below is new for each tile. Bindings without an explicit source resolve against that
            // tile's item.
            return new DataTemplate(() =>
            {
                // Returns a new recognizer on every call, so the preview, the file box and the
                // legend each hold their own instance.
                TapGestureRecognizer CreateViewMediaTap()
                {
                    var tap = new TapGestureRecognizer();
                    // The command path starts from the page (source: this), so it reads
                    // ViewMediaCommand from the page's BindingContext rather than from the item.
                    // The "." parameter binding hands over the tile's item itself.
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: this));
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                    return tap;
                }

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
                // IsActif is turned into visibility by the converter found under the key
                // IntToBoolConverter. When it converts to false, the whole card is hidden.
                frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: FindConverter("IntToBoolConverter")));

                var content = new StackLayout { Spacing = 0 };

                // No rows or columns are defined, so the preview, checkmark and spinner all sit in
                // the single default cell and overlap. Children added later draw on top.
                var imageGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // DownsampleToViewSize decodes the image near its 100x100 request instead of at
                // full resolution, which keeps memory per tile small.
                var preview = new CachedImage
                {
                    DownsampleToViewSize = true,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                preview.SetBinding(CachedImage.SourceProperty, new Binding("Media.ImageDisplay"));
                preview.SetBinding(VisualElement.IsVisibleProperty, new Binding("Media.IsImage"));
                preview.GestureRecognizers.Add(CreateViewMediaTap());
                imageGrid.Children.Add(preview);

                // Pinned to the top-right corner with a 2-unit right margin. It appears only when
                // IsSynchronized is true.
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

                var loading = new ActivityIndicator
                {
                    Color = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                // Visibility and IsRunning share IsLoading, so the spinner animates only while it
                // is shown.
                loading.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
                loading.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
                imageGrid.Children.Add(loading);

                content.Children.Add(imageGrid);

                // Replaces the preview for non-image media. The image grid itself stays in the
                // layout, so the checkmark and spinner can still appear above this box.
                var fileBox = new StackLayout
                {
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100,
                    BackgroundColor = Color.WhiteSmoke,
                    Padding = new Thickness(0, 20, 0, 20)
                };
                fileBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("Media.IsNotImage"));
                fileBox.GestureRecognizers.Add(CreateViewMediaTap());

                var fileName = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                fileName.SetBinding(Label.TextProperty, new Binding("Media.TruncateName"));
                fileBox.Children.Add(fileName);

                content.Children.Add(fileBox);

                // One line of 9-point white text, readable against the card's black background.
                var legend = new Label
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
                legend.SetBinding(Label.TextProperty, new Binding("Media.Legend"));
                legend.GestureRecognizers.Add(CreateViewMediaTap());
                content.Children.Add(legend);

                // The translation is resolved once, here, through ProvideValue with no service
                // provider. It is assigned as a plain string, so the button text is fixed when the
                // tile is built.
                var settingsText = new TranslateExtension();
                settingsText.SetValue(TranslateExtension.KeyProperty, "button_media_settings");

                var settingsButton = new Button
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.FromRgb(35, 62, 119),
                    FontAttributes = FontAttributes.None,
                    FontSize = 14,
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = (string)((IMarkupExtension)settingsText).ProvideValue(null),
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.End
                };
                // The button uses the same page command and item parameter as the tap recognizers.
                settingsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: this));
                settingsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                content.Children.Add(settingsButton);

                // The frame is the template root; everything else hangs under its single content
                // stack.
                frame.Content = content;
                return frame;
            });
        }
    }
}
