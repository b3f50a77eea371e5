/*
 * Builds the intervention group page's contact block in code: a grey horizontal separator above a
 * padded white stack of name, email and phone labels. Each label binds to a contact path under the
 * page's binding context. It shows a translated title and a colon in the primary colour, then the
 * bound value. Email and phone values become underlined, tappable spans that run a bound command.
 */
using Evrelor.ViewModels.Interventions;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionGroupPage : ContentPage
    {
        private View CreateContactView()
        {
            var container = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var separator = new Separator
            {
                BackgroundColor = Color.FromHex("#CCCCCC"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
            container.Children.Add(separator);

            var details = new StackLayout
            {
                Padding = new Thickness(8),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };

            // A null command path leaves the name as plain primary-colour text with no tap
            // handling.
            details.Children.Add(CreateContactLabel("label_text_full_name", "Intervention.Category.ContactName", null));
            details.Children.Add(CreateContactLabel("label_text_email", "Intervention.Category.ContactEmail", "SendMailCommand"));
            details.Children.Add(CreateContactLabel("label_text_phone", "Intervention.Category.ContactPhone", "OpenPhoneCall"));

            container.Children.Add(details);
            return container;
        }

        private Label CreateContactLabel(string titleKey, string valuePath, string tapCommandPath)
        {
            var primaryColor = (Color)GetResource("PrimaryColor");

            var label = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Start
            };
            // Visibility binds to the same path as the value, so the whole label, title included,
            // hides when HasDataConverter reports no data.
            label.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(valuePath, converter: (IValueConverter)GetResource("HasDataConverter")));

            var text = new FormattedString();
            text.Spans.Add(new Span { Text = Translate(titleKey), TextColor = primaryColor });
            text.Spans.Add(new Span { Text = ":", TextColor = primaryColor });

            var value = new Span();
            // The " {0}" format puts a space between the colon and the value, so the label reads
            // "Title: value".
            value.SetBinding(Span.TextProperty, new Binding(valuePath, stringFormat: " {0}"));
            if (tapCommandPath == null)
            {
                value.TextColor = primaryColor;
            }
            else
            {
                value.TextColor = Color.DeepSkyBlue;
                value.TextDecorations = TextDecorations.Underline;

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(tapCommandPath));
                // The parameter binds to the value path, so the command receives the shown email
                // address or phone number, not the title.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(valuePath));
                value.GestureRecognizers.Add(tap);
            }
            text.Spans.Add(value);

            label.FormattedText = text;
            return label;
        }

        private object GetResource(string key)
        {
            // A page-level entry overrides the application one, and a null page dictionary skips
            // straight to the application lookup, whose indexer throws if the key is missing there
            // too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            var extension = new TranslateExtension();
            extension.SetValue(TranslateExtension.KeyProperty, key);
            // The extension is used outside XAML, so its key is set by hand and ProvideValue gets
            // no service provider. The result is cast to string.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
