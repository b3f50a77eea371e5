/*
 * Builds the expense detail page, whose binding context is an ExpenseDetailViewModel created from
 * the expense Id, and builds in code the tile template used for each media attachment. Each tile's
 * own bindings read properties of its media item, while its tap recognizers and settings button
 * reach back to the page's view model through the page itself. Media_IsLoadingAsync waits on a
 * worker thread until the view model stops loading, then calls SetLastRow back on the UI thread.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Evrelor.ViewModels.Niveaux;
using Evrelor.ViewModels.Organisations;
using Evrelor.ViewModels.Expenses;
using Evrelor.ViewModels.Users;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Expenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseDetailPage : ContentPage
    {
        public ExpenseDetailPage(string Id)
        {
            // The view model is assigned after InitializeComponent, so the XAML-declared bindings
            // re-resolve against it as soon as it is set.
            InitializeComponent();

            this.BindingContext = new ExpenseDetailViewModel(Id);
        }

        private async Task Media_IsLoadingAsync()
        {
            // The polling runs inside Task.Run so the UI thread stays free while the view model
            // loads.
            await Task.Run(() =>
            {

                    // The loop spins until IsLoading turns false and exits at once if loading
                    // already finished.
                    while ((BindingContext as ExpenseDetailViewModel).IsLoading)
                    {

                    }

                    // SetLastRow touches the page, so it is marshalled back to the main thread
                    // instead of running on the worker thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SetLastRow();
                    });

            
            });
        }

        private DataTemplate CreateMediaTemplate()
        {
            // A fresh set of views is built each time the template is instantiated, so no view is
            // shared between tiles.
            return new DataTemplate(() =>
            {
                var mediaImage = new CachedImage
                {
                    DownsampleToViewSize = true,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                mediaImage.SetBinding(CachedImage.SourceProperty, "Media.ImageDisplay");
                // Image items show this CachedImage, while the fileLayout below binds to
                // Media.IsNotImage, so a tile shows either the picture or the name box.
                mediaImage.SetBinding(VisualElement.IsVisibleProperty, "Media.IsImage");
                // Each view gets its own recognizer from CreateViewMediaTap, because one gesture
                // recognizer instance cannot be attached to several views.
                mediaImage.GestureRecognizers.Add(CreateViewMediaTap());

                var syncImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    Source = "checkmarkSyncFile.png",
                    Margin = new Thickness(0, 0, 2, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 15,
                    HeightRequest = 15
                };
                syncImage.SetBinding(VisualElement.IsVisibleProperty, "IsSynchronized");

                var loadingIndicator = new ActivityIndicator
                {
                    Color = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");

                var imageGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // No rows or columns are set, so all three children stack in the same cell; the
                // sync checkmark (top-right, 15x15) and the spinner draw over the image in order
                // of addition.
                imageGrid.Children.Add(mediaImage);
                imageGrid.Children.Add(syncImage);
                imageGrid.Children.Add(loadingIndicator);

                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, "Media.TruncateName");

                var fileLayout = new StackLayout
                {
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100,
                    BackgroundColor = Color.WhiteSmoke,
                    Padding = new Thickness(0, 20, 0, 20)
                };
                fileLayout.SetBinding(VisualElement.IsVisibleProperty, "Media.IsNotImage");
                fileLayout.GestureRecognizers.Add(CreateViewMediaTap());
                fileLayout.Children.Add(nameLabel);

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
                legendLabel.SetBinding(Label.TextProperty, "Media.Legend");
                legendLabel.GestureRecognizers.Add(CreateViewMediaTap());

                var translate = new TranslateExtension();
                translate.SetValue(TranslateExtension.KeyProperty, "button_media_settings");

                var settingsButton = new Button
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.FromHex("#233E77"),
                    FontAttributes = FontAttributes.None,
                    FontSize = 14,
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = (string)((IMarkupExtension)translate).ProvideValue(null),
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.End
                };
                // The item template's binding context is the media item, so the command path uses
                // the page as source to reach ViewMediaCommand on the page's view model.
                settingsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: this));
                // The "." path passes the whole media item as the command parameter.
                settingsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

                var content = new StackLayout
                {
                    Spacing = 0
                };
                content.Children.Add(imageGrid);
                content.Children.Add(fileLayout);
                content.Children.Add(legendLabel);
                content.Children.Add(settingsButton);

                // The 146 height request equals the 100-high media area plus the 16-high legend
                // plus the 30-high settings button.
                var frame = new Frame
                {
                    Padding = new Thickness(2),
                    BorderColor = Color.Gray,
                    CornerRadius = 3,
                    HasShadow = false,
                    HeightRequest = 146,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 100,
                    BackgroundColor = Color.Black,
                    Content = content
                };
                // Tile visibility follows the item's IsActif value, converted by the resource
                // registered as IntToBoolConverter.
                frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: (IValueConverter)FindResource("IntToBoolConverter")));

                return frame;
            });
        }

        private TapGestureRecognizer CreateViewMediaTap()
        {
            var tap = new TapGestureRecognizer();
            // Binds to the page, not to the item, so every tap runs the same view-model command
            // with the tapped item as parameter.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return tap;
        }

        private object FindResource(string key)
        {
            // Page-level resources win over application resources when both define the key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Without a page-level entry, the key is read from the application's resources through
            // the dictionary indexer.
            return Application.Current.Resources[key];
        }
    }
}
