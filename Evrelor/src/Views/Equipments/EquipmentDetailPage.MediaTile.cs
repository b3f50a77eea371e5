/*
 * Builds, entirely in code, the visual tree of one media tile: a bordered frame holding an image
 * or file-name area, a legend line and a settings button, all bound to the tile's own data item.
 * LoadDataTemplate assembles the tree and returns the frame. It asks FindConverter for the
 * converter behind the frame's visibility and uses CreateViewMediaGesture to add tap handlers.
 * Taps and the button all run the same ViewMediaCommand, read from the page found in parentValues,
 * and each passes the tile's data item as the parameter.
 */
using System.Linq;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
    public partial class EquipmentDetailPage
    {
        private sealed partial class MediaTemplate
        {
            internal object LoadDataTemplate()
            {
                // The first EquipmentDetailPage in parentValues, or null if there is none, is used
                // as the source of every command binding below.
                var page = parentValues.OfType<EquipmentDetailPage>().FirstOrDefault();

                // The child height requests add up to 100 for the image grid, 16 for the legend
                // and 30 for the button, which makes 146 and matches this HeightRequest. The
                // 2-unit padding is added on top of that.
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
                // IsActif is passed through the converter stored under this key. If FindConverter
                // finds nothing, null is passed and the binding runs with no conversion.
                frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: FindConverter("IntToBoolConverter")));

                var content = new StackLayout { Spacing = 0 };

                // The grid declares no rows or columns, so its three children share one cell and
                // stack in the order they are added: thumbnail, then sync icon, then loading
                // indicator.
                var imageGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var thumbnail = new CachedImage
                {
                    DownsampleToViewSize = true,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                thumbnail.SetBinding(CachedImage.SourceProperty, new Binding("Media.ImageDisplay"));
                // The thumbnail is shown when Media.IsImage is true. The file-name panel further
                // down binds to Media.IsNotImage instead.
                thumbnail.SetBinding(VisualElement.IsVisibleProperty, new Binding("Media.IsImage"));
                // A new recognizer is made for each view that can be tapped, so no two views share
                // one instance.
                thumbnail.GestureRecognizers.Add(CreateViewMediaGesture(page));
                imageGrid.Children.Add(thumbnail);

                // The icon is pinned to the top-right of the shared cell, 2 units from the right
                // edge, over the thumbnail.
                var syncedIcon = new Image
                {
                    Aspect = Aspect.AspectFit,
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("checkmarkSyncFile.png"),
                    Margin = new Thickness(0, 0, 2, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 20,
                    HeightRequest = 20
                };
                syncedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSynchronized"));
                imageGrid.Children.Add(syncedIcon);

                var loadingIndicator = new ActivityIndicator
                {
                    Color = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
                // IsLoading controls both visibility and animation, so the spinner runs only while
                // it is shown.
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
                imageGrid.Children.Add(loadingIndicator);

                content.Children.Add(imageGrid);

                var fileNamePanel = new StackLayout
                {
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100,
                    BackgroundColor = Color.White,
                    Padding = new Thickness(0, 20, 0, 20)
                };
                fileNamePanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Media.IsNotImage"));
                fileNamePanel.GestureRecognizers.Add(CreateViewMediaGesture(page));

                var fileNameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black
                };
                fileNameLabel.SetBinding(Label.TextProperty, new Binding("Media.TruncateName"));
                fileNamePanel.Children.Add(fileNameLabel);

                content.Children.Add(fileNamePanel);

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
                legendLabel.GestureRecognizers.Add(CreateViewMediaGesture(page));
                content.Children.Add(legendLabel);

                var settingsButton = new Button
                {
                    Padding = new Thickness(0),
                    BackgroundColor = new Color(0.13725490868091583, 0.24313725531101227, 0.46666666865348816, 1),
                    FontAttributes = FontAttributes.None,
                    FontSize = 16,
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.End
                };
                // Binding "." as the parameter hands the tile's own data item to the page's
                // command.
                settingsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: page));
                settingsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                var translate = new TranslateExtension();
                translate.SetValue(TranslateExtension.KeyProperty, "button_media_settings");
                // The translated text is looked up once and assigned when the tile is built. It is
                // not bound, so it will not change later.
                settingsButton.Text = (string)((IMarkupExtension)translate).ProvideValue(null);
                content.Children.Add(settingsButton);

                frame.Content = content;
                return frame;
            }

            private static TapGestureRecognizer CreateViewMediaGesture(EquipmentDetailPage page)
            {
                var gesture = new TapGestureRecognizer();
                gesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: page));
                gesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                return gesture;
            }

            /// <summary>
            /// Searches parentValues in order and returns the first matching resource from a
            /// VisualElement. If none matches, it falls back to the application's resources, and
            /// returns null when the key is in neither. A resource found under the key that is not
            /// an IValueConverter makes the cast throw InvalidCastException.
            /// </summary>
            private IValueConverter FindConverter(string key)
            {
                foreach (var parent in parentValues.OfType<VisualElement>())
                {
                    if (parent.Resources != null && parent.Resources.TryGetValue(key, out var value))
                        return (IValueConverter)value;
                }

                // Application.Current can be null, so the null-conditional check avoids
                // dereferencing it.
                var appResources = Application.Current?.Resources;
                if (appResources != null && appResources.TryGetValue(key, out var appValue))
                    return (IValueConverter)appValue;

                return null;
            }
        }
    }
}
