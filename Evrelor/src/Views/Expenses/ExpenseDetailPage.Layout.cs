/*
 * Builds the expense detail page's whole view tree in code. It holds edit and delete toolbar
 * items, a header, three total rows, a product list, a media strip and a row of media action
 * buttons. Most bindings resolve against the page's BindingContext, which must expose Title,
 * Expense, the command properties and IsEnableEdit. The status area rebinds its context to
 * Expense, so its picker and overlaid entry read ListStatus, SelectedIndex, SelectedStatus and
 * StatusNumber from the expense. Static helpers build the repeated rows and frames and turn
 * translation keys into text once, while the tree is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;
using Evrelor.Effects;

namespace Evrelor.Views.Expenses
{
    public partial class ExpenseDetailPage : ContentPage
    {
        /// <summary>
        /// Shared by the status picker and the entry stacked on top of it, so the two layers read
        /// as one field.
        /// </summary>
        private static readonly Color FieldBackgroundColor = Color.FromHex("#D1D1D1");
        /// <summary>
        /// The commas are group placeholders and decimals are optional, so 1234567.5 shows as
        /// 1,234,567.5 with comma grouping, and zero shows as 0 because of the final 0 placeholder.
        /// </summary>
        private const string AmountFormat = "{0:###,###,###,##0.##}";

        private void InitializeComponent()
        {
            var nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("this", this);

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            this.SetBinding(TitleProperty, "Title");

            var deleteItem = new HideableToolbarItem();
            deleteItem.SetBinding(MenuItem.CommandProperty, "DeleteExpenseCommand");
            deleteItem.SetValue(MenuItem.IconProperty, (FileImageSource)"ic_delete_white");
            deleteItem.SetBinding(HideableToolbarItem.IsVisibleProperty, new Binding("BindingContext.IsEnableEdit", source: this));
            ToolbarItems.Add(deleteItem);

            var editItem = new HideableToolbarItem();
            editItem.SetBinding(MenuItem.CommandProperty, "EditExpenseCommand");
            editItem.SetValue(MenuItem.IconProperty, (FileImageSource)"ic_edit_white.png");
            editItem.SetBinding(HideableToolbarItem.IsVisibleProperty, new Binding("BindingContext.IsEnableEdit", source: this));
            ToolbarItems.Add(editItem);

            var rootLayout = new StackLayout { Spacing = 0 };

            var scrollView = new ScrollView
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };

            var contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };

            // Header: user, date, category, comment and status
            var headerLayout = new StackLayout
            {
                Padding = new Thickness(10, 5, 10, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };

            var headerGrid = new Grid();
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });

            var userLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 14 };
            userLabel.SetBinding(Label.TextProperty, "Expense.User.FullName");
            Grid.SetRow(userLabel, 0);
            Grid.SetColumn(userLabel, 0);
            headerGrid.Children.Add(userLabel);

            var dateLabel = new Label { FontSize = 14 };
            dateLabel.SetBinding(Label.TextProperty, new Binding("Expense.ExDate", stringFormat: "{0:dd/MM/yyyy}"));
            Grid.SetRow(dateLabel, 1);
            Grid.SetColumn(dateLabel, 0);
            headerGrid.Children.Add(dateLabel);

            var categoryLabel = new Label { FontSize = 14, TextColor = Color.Gray };
            categoryLabel.SetBinding(Label.TextProperty, "Expense.ExpenseCategory.CaName");
            Grid.SetRow(categoryLabel, 2);
            Grid.SetColumn(categoryLabel, 0);
            headerGrid.Children.Add(categoryLabel);

            var commentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(commentLayout, 3);
            Grid.SetColumn(commentLayout, 0);

            var commentTitleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                Text = Translate("label_text_comment"),
                TextColor = Color.DimGray
            };
            commentLayout.Children.Add(commentTitleLabel);

            var commentLabel = new Label { FontSize = 14 };
            commentLabel.SetBinding(Label.TextProperty, "Expense.Comment");
            commentLayout.Children.Add(commentLabel);
            headerGrid.Children.Add(commentLayout);

            var statusLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80,
                HeightRequest = 28
            };
            statusLayout.SetBinding(BindingContextProperty, "Expense");
            Grid.SetRow(statusLayout, 0);
            Grid.SetRowSpan(statusLayout, 2);
            Grid.SetColumn(statusLayout, 1);

            var statusPicker = new ExtendedPicker
            {
                Title = Translate("entry_hint_status"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("Name"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = FieldBackgroundColor
            };
            AbsoluteLayout.SetLayoutBounds(statusPicker, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(statusPicker, AbsoluteLayoutFlags.All);
            statusPicker.SetBinding(ExtendedPicker.CommandProperty, "OnStatusSelectedCommand");
            statusPicker.SetBinding(Picker.ItemsSourceProperty, "ListStatus");
            statusPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedIndex");
            statusPicker.Effects.Add(new RoundedEffect());
            statusLayout.Children.Add(statusPicker);

            var statusEntry = new ExtendedEntry
            {
                FontSize = 12,
                InputTransparent = true,
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = false,
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = Translate("entry_hint_status"),
                BackgroundColor = FieldBackgroundColor
            };
            AbsoluteLayout.SetLayoutBounds(statusEntry, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(statusEntry, AbsoluteLayoutFlags.All);
            statusEntry.SetValue(ExtendedEntry.CanFocusProperty, false);
            statusEntry.SetBinding(Entry.TextProperty, "SelectedStatus.Name");
            statusEntry.SetBinding(Entry.TextColorProperty, new Binding("StatusNumber",
                converter: (IValueConverter)Application.Current.Resources["ExpenseStatusToColor"]));
            statusEntry.Effects.Add(new RoundedEffect());
            statusLayout.Children.Add(statusEntry);
            headerGrid.Children.Add(statusLayout);

            headerLayout.Children.Add(headerGrid);
            contentLayout.Children.Add(headerLayout);

            var separator = new Separator
            {
                BackgroundColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
            contentLayout.Children.Add(separator);

            // Totals
            contentLayout.Children.Add(CreateTotalRow("Total HT", "Expense.CachePrice"));
            contentLayout.Children.Add(CreateTotalRow("TVA", "Expense.CacheAmountOfTax"));
            contentLayout.Children.Add(CreateTotalRow("Total TTC", "Expense.CachePriceWithTax"));

            // Product lines
            contentLayout.Children.Add(CreateSectionFrame(Translate("label_text_description")));

            var productsLayout = new ExtendedStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            productsLayout.SetBinding(ExtendedStackLayout.ItemsSourceProperty, "Expense.LinkExpenseProducts");
            var productItemTemplate = new DataTemplate();
            var productItemLoader = new ProductItemTemplate { root = this };
            productItemLoader.parentValues = new object[] { productItemTemplate, productsLayout, contentLayout, scrollView, rootLayout, this };
            ((Xamarin.Forms.Internals.IDataTemplate)productItemTemplate).LoadTemplate = productItemLoader.LoadDataTemplate;
            productsLayout.SetValue(ExtendedStackLayout.ItemTemplateProperty, productItemTemplate);
            contentLayout.Children.Add(productsLayout);

            // Media
            contentLayout.Children.Add(CreateSectionFrame("Media"));

            var mediaView = new RepeaterView
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Orientation = ScrollOrientation.Horizontal,
                Margin = new Thickness(0, 5, 0, 0)
            };
            mediaView.SetBinding(RepeaterView.ItemsSourceProperty, "Expense.MediaLinks");
            mediaView.SetValue(RepeaterView.SpacingProperty, 5d);
            var mediaItemTemplate = new DataTemplate();
            var mediaItemLoader = new MediaItemTemplate { root = this };
            mediaItemLoader.parentValues = new object[] { mediaItemTemplate, mediaView, contentLayout, scrollView, rootLayout, this };
            ((Xamarin.Forms.Internals.IDataTemplate)mediaItemTemplate).LoadTemplate = mediaItemLoader.LoadDataTemplate;
            mediaView.SetValue(RepeaterView.ItemTemplateProperty, mediaItemTemplate);
            contentLayout.Children.Add(mediaView);

            // Media actions
            var actionsLayout = new StackLayout
            {
                Margin = new Thickness(5, 10, 5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                VerticalOptions = LayoutOptions.Start
            };

            var takePhotoFrame = CreateActionFrame("ic_camera_black", "label_text_camera", "TakePhotoCommand");
            takePhotoFrame.SetBinding(IsEnabledProperty, new Binding(".", source: AppSettings.MobileActiveTakePhoto));
            actionsLayout.Children.Add(takePhotoFrame);

            var pickPhotoFrame = CreateActionFrame("ic_folder_black", "label_text_media_files", "PickPhotoCommand");
            pickPhotoFrame.SetBinding(IsEnabledProperty, new Binding(".", source: AppSettings.MobileActivePickPhoto));
            actionsLayout.Children.Add(pickPhotoFrame);

            var signatureFrame = CreateActionFrame("ic_create_black", "label_text_signature", "SignatureCommand");
            signatureFrame.SetBinding(IsVisibleProperty, new Binding(".", source: AppSettings.MobileActiveSignature));
            actionsLayout.Children.Add(signatureFrame);

            contentLayout.Children.Add(actionsLayout);

            scrollView.Content = contentLayout;
            rootLayout.Children.Add(scrollView);
            Content = rootLayout;
        }

        /// <summary>
        /// A caption that expands pushes the amount into a fixed 100-wide column at the right, so
        /// the three total rows line up.
        /// </summary>
        private static StackLayout CreateTotalRow(string caption, string amountPath)
        {
            var row = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };

            row.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Text = caption
            });

            var amountSpan = new Span();
            // The path is relative to the context the row inherits from the page, for example
            // Expense.CachePrice.
            amountSpan.SetBinding(Span.TextProperty, new Binding(amountPath, stringFormat: AmountFormat));
            var currencySpan = new Span();
            // An explicit source makes this span ignore BindingContext, and the "." path yields
            // the source value itself.
            currencySpan.SetBinding(Span.TextProperty, new Binding(".", source: AppSettings.CurrencySymbol));
            // The amount and the symbol share one label as two spans, with no separator text
            // between them.
            var formattedAmount = new FormattedString();
            formattedAmount.Spans.Add(amountSpan);
            formattedAmount.Spans.Add(currencySpan);

            row.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                WidthRequest = 100,
                FormattedText = formattedAmount
            });

            return row;
        }

        private static Frame CreateSectionFrame(string title)
        {
            // A margin of -1 on left and right widens the frame by one unit past each side of its
            // container.
            return new Frame
            {
                Margin = new Thickness(-1, 5, -1, 0),
                Padding = new Thickness(10, 8, 10, 8),
                BackgroundColor = Color.WhiteSmoke,
                BorderColor = Color.LightGray,
                CornerRadius = 0,
                HasShadow = false,
                VerticalOptions = LayoutOptions.Start,
                Content = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    Text = title,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                }
            };
        }

        private static Frame CreateActionFrame(string icon, string textKey, string commandPath)
        {
            var frame = new Frame
            {
                Padding = new Thickness(2, 4, 2, 4),
                BackgroundColor = Color.WhiteSmoke,
                BorderColor = Color.Gray,
                CornerRadius = 5,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            var tapGesture = new TapGestureRecognizer();
            // The command binds to the context the frame inherits, and callers then bind IsEnabled
            // or IsVisible to a setting.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            frame.GestureRecognizers.Add(tapGesture);

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            layout.Children.Add(new Image
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile(icon),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25
            });

            // Tail truncation keeps a long translated caption on one line inside the narrow
            // button.
            layout.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = Translate(textKey),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            });

            frame.Content = layout;
            return frame;
        }

        private static string Translate(string key)
        {
            var extension = new TranslateExtension();
            extension.SetValue(TranslateExtension.KeyProperty, key);
            // The extension is evaluated at once with a null service provider, and the result is a
            // plain string, so the text is fixed when the page is built.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
