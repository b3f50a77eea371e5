/*
 * Builds the client section of the equipment detail page in code: a thin grey horizontal
 * separator, then one row per client field. Each row pairs a caption label with a value label. The
 * value label and the row's visibility are both bound to the same path under Equipment.Client, and
 * visibility goes through HasDataConverter. Captions are translated once when the card is built,
 * except the company caption, which is bound to AddressSocieteName. All bindings resolve against
 * the BindingContext the card inherits.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
    public partial class EquipmentDetailPage : ContentPage
    {
        private IValueConverter HasDataConverter
        {
            get
            {
                // Looks in the page's own resources first and falls back to the application-wide
                // dictionary when the page has none or lacks the key.
                if (Resources != null && Resources.TryGetValue("HasDataConverter", out var value))
                    return (IValueConverter)value;
                return (IValueConverter)Application.Current.Resources["HasDataConverter"];
            }
        }

        private View CreateClientTemplate()
        {
            var layout = new StackLayout { Spacing = 3 };

            var separator = new Separator
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
            layout.Children.Add(separator);

            // Only the first row has a top margin of 8 and only the last a bottom margin of 8, so
            // if the converter hides either row, that padding goes with it.
            layout.Children.Add(CreateClientRow(new Thickness(8, 8, 0, 0), "Equipment.Client.FullName", CreateCaptionLabel("label_text_full_name")));
            layout.Children.Add(CreateClientRow(new Thickness(8, 0, 0, 0), "Equipment.Client.Title", CreateCaptionLabel("label_text_title")));

            var companyCaption = CreateClientLabel();
            companyCaption.SetBinding(Label.TextProperty, new Binding("AddressSocieteName"));
            layout.Children.Add(CreateClientRow(new Thickness(8, 0, 0, 0), "Equipment.Client.Societe", companyCaption));

            layout.Children.Add(CreateClientRow(new Thickness(8, 0, 0, 0), "Equipment.Client.Email", CreateCaptionLabel("label_text_email")));
            layout.Children.Add(CreateClientRow(new Thickness(8, 0, 0, 0), "Equipment.Client.PhoneMobile", CreateCaptionLabel("label_text_phone")));
            layout.Children.Add(CreateClientRow(new Thickness(8, 0, 0, 0), "Equipment.Client.Fax", CreateCaptionLabel("label_text_fax")));
            layout.Children.Add(CreateClientRow(new Thickness(8, 0, 0, 8), "Equipment.Client.Comment", CreateCaptionLabel("label_text_comment")));

            return layout;
        }

        private StackLayout CreateClientRow(Thickness margin, string path, Label caption)
        {
            var row = new StackLayout
            {
                Margin = margin,
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };
            row.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: HasDataConverter));
            row.Children.Add(caption);

            var value = CreateClientLabel();
            // With Spacing 0 the value sits right after its caption; a value "Ann" is displayed as
            // ": Ann".
            value.SetBinding(Label.TextProperty, new Binding(path, stringFormat: ": {0}"));
            row.Children.Add(value);

            return row;
        }

        private static Label CreateCaptionLabel(string key)
        {
            var label = CreateClientLabel();
            label.Text = Translate(key);
            return label;
        }

        private static Label CreateClientLabel()
        {
            return new Label { FontSize = 12, TextColor = Color.Black };
        }

        private static string Translate(string key)
        {
            var extension = new TranslateExtension();
            extension.SetValue(TranslateExtension.KeyProperty, key);
            // Sets the Key bindable property and calls ProvideValue directly, with no service
            // provider, to use the XAML translation outside markup.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
