/*
 * Builds the row template for the intervention page's equipment list. Each row is a bordered
 * frame, hidden unless the item's IsActif value converts to true, holding the equipment name and a
 * delete button. The button runs a command from the page's own binding context and passes it the
 * row's item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        /// <summary>
        /// Each read of this property builds a new DataTemplate.
        /// </summary>
        DataTemplate EquipmentItemTemplate => new DataTemplate(() =>
        {
            var frame = new Frame
            {
                Margin = new Thickness(0, 8, 0, 0),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#C6C6C6"),
                CornerRadius = 5f,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            object intToBoolConverter;
            // The converter is looked up in the page's resources first, then in the application's
            // resources.
            if (!Resources.TryGetValue("IntToBoolConverter", out intToBoolConverter))
                Application.Current.Resources.TryGetValue("IntToBoolConverter", out intToBoolConverter);
            // Inactive items stay in the list but their rows are hidden.
            frame.SetBinding(IsVisibleProperty, new Binding("IsActif", converter: (IValueConverter)intToBoolConverter));

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var nameSpan = new Span();
            nameSpan.SetBinding(Span.TextProperty, new Binding("EquipmentName"));
            var formattedName = new FormattedString();
            formattedName.Spans.Add(nameSpan);

            var nameLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromHex("#233E77"),
                VerticalOptions = LayoutOptions.Center,
                FormattedText = formattedName
            };
            layout.Children.Add(nameLabel);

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
            // With source set to the page, the path resolves against the page's BindingContext
            // rather than the row's item, which is the row's own binding context.
            deleteButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DeleteEquipmentCommand", source: this));
            // "." passes the whole row item, so the command knows which equipment to delete.
            deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            layout.Children.Add(deleteButton);

            frame.Content = layout;
            return frame;
        });
    }
}
