/*
 * Builds the item template for the page's media list: each item becomes a fixed-size black frame
 * holding either a thumbnail or a name placeholder, then a one-line legend and a button. The item
 * bindings read from the media item itself (Media.*, IsSynchronized, IsLoading, IsActif). Every
 * tap target instead binds its command to ViewMediaCommand on the page's own BindingContext and
 * passes the item as the parameter. LoadDataTemplate assembles the view tree inside a DataTemplate
 * factory and hands it to MediaDataLayout, so a new tree is built for each item rather than
 * shared.
 */
using System;
using Evrelor.Models;
using Evrelor.Services;
using Evrelor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Evrelor.Views.Interventions;
using System.Runtime.CompilerServices;
using Evrelor.Effects;

namespace Evrelor.Views.Expenses
{
    public partial class NewExpensePage : ExtendContentPage
    {

        public void LoadDataTemplate()
        {
            // The lambda is a factory, not a shared instance: each call returns a new Frame with
            // its own children and gesture recognizers, because one view cannot sit in two places
            // of the visual tree.
            var template = new DataTemplate(() =>
            {
                var typeMediaFrame = new Frame
                {
                    Padding = 2,
                    BorderColor = Color.Gray,
                    CornerRadius = 3,
                    HasShadow = false,
                    HeightRequest = 146,
                    HorizontalOptions = LayoutOptions.Center,
                };

                // IsActif goes through the IntToBoolConverter from application resources, so that
                // key must hold an IValueConverter before any item is built, or the lookup or cast
                // fails. The whole item card hides when the converter yields false.
                typeMediaFrame.SetBinding(Frame.IsVisibleProperty, new Binding() { Converter = (IValueConverter)Application.Current.Resources["IntToBoolConverter"], Path = "IsActif" });
                typeMediaFrame.WidthRequest = 100;
                typeMediaFrame.BackgroundColor = Color.Black;

                // Spacing 0 lets the children stack to exactly 100 for the image row or
                // placeholder, 16 for the legend and 30 for the button, which is 146 in all and
                // matches the frame's HeightRequest. Any spacing would add to that sum.
                var rootStackLayout = new StackLayout { Spacing = 0 };


                // Every child of this grid is added without a row or column, so all of them fall
                // into cell 0,0 and overlap. Later children draw over earlier ones, which puts the
                // sync check mark and the spinner on top of the thumbnail.
                var syncingGrid = new Grid() { ColumnSpacing = 0, RowSpacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                var cachedImage = new FFImageLoading.Forms.CachedImage() { DownsampleToViewSize = true, Aspect = Aspect.AspectFit, HeightRequest = 100 };
                cachedImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("Media.ImageDisplay"));
                cachedImage.VerticalOptions = LayoutOptions.FillAndExpand;
                cachedImage.WidthRequest = 100;
                cachedImage.SetBinding(FFImageLoading.Forms.CachedImage.IsVisibleProperty, new Binding("Media.IsImage"));

                var cachedImageTapGestureRecognizer = new TapGestureRecognizer();
                // Source = this resolves the path against the page rather than the item, so the
                // command comes from the page's view model while the item stays the binding
                // context of everything else. The same pair of bindings is repeated on the
                // placeholder, the legend and the button.
                cachedImageTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = this, Path = "BindingContext.ViewMediaCommand" });
                // Path "." binds the parameter to the item itself, so ViewMediaCommand receives
                // the tapped media entry.
                cachedImageTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });
                cachedImage.GestureRecognizers.Add(cachedImageTapGestureRecognizer);

                syncingGrid.Children.Add(
                    cachedImage,
                    0, 0
                );
                // Start and End pin the 15 by 15 check mark to the top right corner of the cell,
                // with a right margin of 2. It shows only while IsSynchronized is true.
                var syncImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    Source = ImageSource.FromFile("checkmarkSyncFile.png"),
                    Margin = new Thickness(0, 0, 2, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 15,
                    HeightRequest = 15
                };
                syncImage.SetBinding(Image.IsVisibleProperty, new Binding("IsSynchronized"));
                syncingGrid.Children.Add(syncImage);

                var loadingIndicator = new ActivityIndicator
                {
                    Color = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                // IsLoading drives both visibility and animation, so the spinner is never shown
                // idle or left spinning while hidden.
                loadingIndicator.SetBinding(ActivityIndicator.IsVisibleProperty, new Binding("IsLoading"));
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
                syncingGrid.Children.Add(loadingIndicator);

               rootStackLayout.Children.Add(syncingGrid);

                // Stands in for the thumbnail when Media.IsNotImage is true, showing the bold
                // truncated name on a light background. Its 100 by 100 request matches the image,
                // so the stack height stays the same either way.
                var defaultImage = new StackLayout
                {
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100,
                    BackgroundColor = Color.WhiteSmoke,
                    Padding = new Thickness(0, 20, 0, 20)
                };
                defaultImage.SetBinding(StackLayout.IsVisibleProperty, new Binding("Media.IsNotImage"));

                var defaultImageTGR = new TapGestureRecognizer();
                defaultImageTGR.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = this, Path = "BindingContext.ViewMediaCommand" });
                defaultImageTGR.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });
                defaultImage.GestureRecognizers.Add(defaultImageTGR);

                rootStackLayout.Children.Add(defaultImage);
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
                nameLabel.SetBinding(Label.TextProperty, new Binding("Media.TruncateName"));
                defaultImage.Children.Add(nameLabel);

                // MaxLines 1 and a fixed height of 16 hold Media.Legend to a single line of white
                // text over the frame's black background.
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

                var legendLabelTGR = new TapGestureRecognizer();
                legendLabelTGR.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = this, Path = "BindingContext.ViewMediaCommand" });
                legendLabelTGR.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });
                legendLabel.GestureRecognizers.Add(legendLabelTGR);
                rootStackLayout.Children.Add(legendLabel);

                // The text comes from the key button_media_settings through GetValue. Like the
                // three tap targets above, the button runs ViewMediaCommand with the item as the
                // parameter.
                var deleteMediaButton = new Button()
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.FromRgba(35, 62, 119, 255),
                    FontAttributes = FontAttributes.None,
                    FontSize = 14,
                    Text = "button_media_settings".GetValue(),
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.End,
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };


                deleteMediaButton.SetBinding(Button.CommandProperty, new Binding { Source = this, Path = "BindingContext.ViewMediaCommand" });
                deleteMediaButton.SetBinding(Button.CommandParameterProperty, new Binding { Path = "." });
                rootStackLayout.Children.Add(deleteMediaButton);

                typeMediaFrame.Content = rootStackLayout;
 

                return typeMediaFrame;
            });

            // Assigning the template makes MediaDataLayout use the factory above for each item it
            // displays.
            MediaDataLayout.ItemTemplate = template;
        }
    }
}
