/*
 * Builds the row template for the intervention's product list, with each item drawn as a bordered
 * card. The card shows the item's FullInfo followed by its Quantity in parentheses. Tapping the
 * row passes the item to the page view model's EditProductCommand, and the cross button passes it
 * to DeleteProductCommand. The card's visibility follows the item's IsActif value.
 */
using System;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using NativeMedia;
using Evrelor.Effects;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        private DataTemplate CreateProductTemplate()
        {
            // The factory lambda runs once per created cell, so each row gets its own controls and
            // gesture recognizer rather than sharing instances.
            return new DataTemplate(() =>
            {
                var editTap = new TapGestureRecognizer();
                // The binding source is the page, so the path reaches the page's view model rather
                // than the list item. The item itself is sent as the command parameter through
                // ".".
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EditProductCommand", source: this));
                editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var infoSpan = new Span();
                infoSpan.SetBinding(Span.TextProperty, new Binding("FullInfo"));
                var quantitySpan = new Span();
                // With Quantity 3 this span reads " (3)" and is appended directly after the
                // FullInfo text.
                quantitySpan.SetBinding(Span.TextProperty, new Binding("Quantity", stringFormat: " ({0})"));
                var formatted = new FormattedString();
                formatted.Spans.Add(infoSpan);
                formatted.Spans.Add(quantitySpan);

                var infoLabel = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.FromHex("#233E77"),
                    VerticalOptions = LayoutOptions.Center,
                    FormattedText = formatted
                };

                var deleteButton = new ImageButton
                {
                    Padding = new Thickness(4),
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.End,
                    Source = "ico_cross_close",
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 25
                };
                // Like the edit tap, this binds to the page's view model and passes the whole
                // item, so the command knows which product to remove.
                deleteButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DeleteProductCommand", source: this));
                deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));

                var row = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                row.GestureRecognizers.Add(editTap);
                row.Children.Add(infoLabel);
                row.Children.Add(deleteButton);

                var card = new Frame
                {
                    Margin = new Thickness(0, 8, 0, 0),
                    Padding = new Thickness(5),
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#C6C6C6"),
                    CornerRadius = 5,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = row
                };

                // The page's resources are checked before the application's. If neither holds the
                // key, converter stays null and IsActif is bound with no converter.
                object converter;
                if (!Resources.TryGetValue("IntToBoolConverter", out converter) && Application.Current != null)
                    Application.Current.Resources.TryGetValue("IntToBoolConverter", out converter);
                card.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: converter as IValueConverter));

                return card;
            });
        }
    }
}
