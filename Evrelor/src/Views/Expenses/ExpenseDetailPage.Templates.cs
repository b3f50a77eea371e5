/*
 * Builds the two item templates used on ExpenseDetailPage: one product line of the expense and one
 * tile for each attached media file. Each template's LoadDataTemplate builds a new view tree per
 * call, with bindings that resolve against the item as its BindingContext. Media commands bind
 * through root, the page, to its BindingContext, so a tap on a tile or its button runs the view
 * model's ViewMediaCommand with the item as its parameter. Amounts use the page's AmountFormat and
 * AppSettings.CurrencySymbol, and the settings button text comes from the page's Translate.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Expenses
{
    /// <summary>
    /// The two row templates that InitializeComponent (ExpenseDetailPage.Layout.cs) loads. Their content comes from the
    /// pieces kept out of the build: the product line grid of .ProductLineVersion.cs
    /// (ExpenseListView's template) and the media tile of .MediaTileVersion.cs (CreateMediaTemplate).
    /// </summary>
    public partial class ExpenseDetailPage : ContentPage
    {
        /// <summary>
        /// A line, then the product line: name, quantity x price and VAT rate, with the net
        /// total, the VAT and the total with VAT in the currency.
        /// </summary>
        sealed class ProductItemTemplate
        {
            /// <summary>
            /// root must be set before LoadDataTemplate runs.
            /// </summary>
            internal ExpenseDetailPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var stackLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
                var separator = new Separator
                {
                    BackgroundColor = Color.LightGray,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // The light gray line is drawn above every product line, including the first one.
                separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
                stackLayout.Children.Add(separator);

                // Three columns (a star column, then 80 and 100 units) and three auto rows:
                // details on the left, captions in the middle, amounts on the right, one row per
                // figure.
                var grid = new Grid
                {
                    Padding = new Thickness(10, 5, 5, 5),
                    RowSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(80) },
                        new ColumnDefinition { Width = new GridLength(100) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                var labelName = new Label { FontAttributes = FontAttributes.Bold, FontSize = 12 };
                labelName.SetBinding(Label.TextProperty, new Binding("Name"));
                grid.Children.Add(labelName, 0, 0);

                var labelCount = new Label { FontSize = 12, VerticalOptions = LayoutOptions.Center };
                // ProQuantityPrice arrives from the item as display text; this label adds no
                // formatting of its own.
                labelCount.SetBinding(Label.TextProperty, new Binding("ProQuantityPrice"));
                grid.Children.Add(labelCount, 0, 1);

                var labelTaxRate = new Label { FontSize = 12, VerticalOptions = LayoutOptions.Center };
                // The # placeholders drop zeros that are not needed: a rate of 20 shows as TVA :
                // 20%, and 5.50 as TVA : 5.5%, with at most two decimals.
                labelTaxRate.SetBinding(Label.TextProperty, new Binding("RateOfTax", stringFormat: "TVA : {0:###,###,###,##0.##}%"));
                grid.Children.Add(labelTaxRate, 0, 2);

                // These captions are fixed strings and do not go through translation.
                grid.Children.Add(Caption("Total HT"), 1, 0);
                grid.Children.Add(Caption("TVA"), 1, 1);
                grid.Children.Add(Caption("Total TTC"), 1, 2);

                // Each amount shares a row with its caption: net total, VAT, then total with VAT.
                grid.Children.Add(Amount("TotalPrice"), 2, 0);
                grid.Children.Add(Amount("AmountOfTax"), 2, 1);
                grid.Children.Add(Amount("TotalPriceWithTax"), 2, 2);

                stackLayout.Children.Add(grid);
                return stackLayout;
            }

            static Label Caption(string text)
            {
                return new Label { FontSize = 12, HorizontalOptions = LayoutOptions.End, Text = text, VerticalOptions = LayoutOptions.Center };
            }

            /// <summary>
            /// Returns a label built from two spans: the formatted amount followed by the currency
            /// symbol.
            /// </summary>
            static Label Amount(string path)
            {
                var amountSpan = new Span();
                amountSpan.SetBinding(Span.TextProperty, new Binding(path, stringFormat: AmountFormat));
                var currencySpan = new Span();
                // The source is the symbol's value when the label is built, and the path . binds
                // that value itself, so a later change to AppSettings.CurrencySymbol does not
                // reach labels already built.
                currencySpan.SetBinding(Span.TextProperty, new Binding(".", source: AppSettings.CurrencySymbol));
                return new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    FormattedText = new FormattedString { Spans = { amountSpan, currencySpan } }
                };
            }
        }

        /// <summary>
        /// A file's tile: the image (or the file's name) with its sync tick and spinner, its
        /// legend and the settings button; a tap anywhere opens the file (ViewMediaCommand).
        /// </summary>
        sealed class MediaItemTemplate
        {
            internal ExpenseDetailPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                // DownsampleToViewSize makes FFImageLoading decode the image at the 100 by 100
                // view size and not at its full resolution.
                var mediaImage = new CachedImage
                {
                    DownsampleToViewSize = true,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 100
                };
                mediaImage.SetBinding(CachedImage.SourceProperty, "Media.ImageDisplay");
                // The picture shows with Media.IsImage and the name box with Media.IsNotImage, so
                // a tile shows either the image or the truncated file name.
                mediaImage.SetBinding(VisualElement.IsVisibleProperty, "Media.IsImage");
                // Each tappable view gets a recognizer of its own from ViewMediaTap; none is
                // shared between views.
                mediaImage.GestureRecognizers.Add(ViewMediaTap());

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
                // The check mark sits at the top right of the image cell and appears while the
                // item's IsSynchronized is true.
                syncImage.SetBinding(VisualElement.IsVisibleProperty, "IsSynchronized");

                var loadingIndicator = new ActivityIndicator
                {
                    Color = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
                // Both visibility and animation follow IsLoading, so the spinner disappears when
                // it stops.
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");

                var imageGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // With no row or column given, all three views go into cell 0,0; later children
                // draw over earlier ones, so the tick and spinner overlay the image.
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
                // This box replaces the image for files that are not pictures and opens the file
                // on tap, just like the image.
                fileLayout.SetBinding(VisualElement.IsVisibleProperty, "Media.IsNotImage");
                fileLayout.GestureRecognizers.Add(ViewMediaTap());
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
                // The legend is tappable too, so a tap anywhere on the tile except the button
                // opens the media.
                legendLabel.GestureRecognizers.Add(ViewMediaTap());

                var settingsButton = new Button
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.FromHex("#233E77"),
                    FontAttributes = FontAttributes.None,
                    FontSize = 14,
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = Translate("button_media_settings"),
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.End
                };
                // The button's own BindingContext is the item, so the command path goes through
                // root to the page's view model; the parameter . passes the item.
                settingsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: root));
                settingsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

                var content = new StackLayout { Spacing = 0 };
                content.Children.Add(imageGrid);
                content.Children.Add(fileLayout);
                content.Children.Add(legendLabel);
                content.Children.Add(settingsButton);

                // 146 is the 100-unit image or file box plus the 16-unit legend and the 30-unit
                // button.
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
                // Visibility comes from the integer IsActif through IntToBoolConverter, so the
                // whole tile is hidden when that converter returns false.
                frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: (IValueConverter)Application.Current.Resources["IntToBoolConverter"]));
                return frame;
            }

            /// <summary>
            /// One recognizer per view: the page's view model opens the tile's link.
            /// </summary>
            TapGestureRecognizer ViewMediaTap()
            {
                var tap = new TapGestureRecognizer();
                // Binding through root reaches the page's view model even though the recognizer's
                // own context is the item, and the parameter . hands that item to
                // ViewMediaCommand.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: root));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                return tap;
            }
        }
    }
}
