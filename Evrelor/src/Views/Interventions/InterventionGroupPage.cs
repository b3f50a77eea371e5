/*
 * Builds, in code, the view for one client entry: a thin horizontal separator above a white card
 * with a bold title row, a full-name row and an email line. Each row's visibility and text bind to
 * the same `Intervention.Category.Client` property of the view's binding context, so a row
 * disappears when its value has no data. Tapping the email text runs the context's
 * `SendMailCommand` with that address as the parameter. Caption texts come from `Translate`, and
 * the converter and colour come from application-level resources through `FindAppResource`.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionGroupPage : ContentPage
    {
        private sealed partial class ClientTemplate
        {
            internal object LoadDataTemplate()
            {
                // Both resources are looked up again on every call. The single converter instance
                // is shared by all three visibility bindings. `PrimaryColor` must be present,
                // because a missing entry comes back as null and cannot be cast to the `Color`
                // struct.
                var hasDataConverter = (IValueConverter)FindAppResource("HasDataConverter");
                var primaryColor = (Color)FindAppResource("PrimaryColor");

                var root = new StackLayout
                {
                    Spacing = 0d,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var separator = new Separator
                {
                    BackgroundColor = new Color(0.800000011920929, 0.800000011920929, 0.800000011920929, 1d),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // Orientation is set through the bindable property rather than an initializer, so
                // it is applied after the other separator settings.
                separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
                root.Children.Add(separator);

                var card = new StackLayout
                {
                    Padding = new Thickness(8d),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.Start
                };

                var titleRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0d
                };
                // Visibility is bound to the same path as the value, so the caption disappears
                // together with the value when the client has no title.
                titleRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervention.Category.Client.Title", converter: hasDataConverter));

                var titleCaption = new Label
                {
                    FontSize = 14d,
                    FontAttributes = FontAttributes.Bold,
                    Text = Translate("label_text_title"),
                    TextColor = primaryColor
                };
                titleRow.Children.Add(titleCaption);

                var titleValue = new Label
                {
                    FontSize = 14d,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = primaryColor
                };
                // The format adds the separator after the translated caption: a title "Dr" is
                // rendered as the caption text followed by ": Dr".
                titleValue.SetBinding(Label.TextProperty, new Binding("Intervention.Category.Client.Title", stringFormat: ": {0}"));
                titleRow.Children.Add(titleValue);
                card.Children.Add(titleRow);

                var fullNameRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0d
                };
                // The same pattern as the title row, without bold text.
                fullNameRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervention.Category.Client.FullName", converter: hasDataConverter));

                var fullNameCaption = new Label
                {
                    FontSize = 14d,
                    Text = Translate("label_text_full_name"),
                    TextColor = primaryColor
                };
                fullNameRow.Children.Add(fullNameCaption);

                var fullNameValue = new Label
                {
                    FontSize = 14d,
                    TextColor = primaryColor
                };
                fullNameValue.SetBinding(Label.TextProperty, new Binding("Intervention.Category.Client.FullName", stringFormat: ": {0}"));
                fullNameRow.Children.Add(fullNameValue);
                card.Children.Add(fullNameRow);

                var emailLabel = new Label
                {
                    FontSize = 14d,
                    VerticalOptions = LayoutOptions.Start
                };
                // Visibility is bound on the whole label, so the caption, colon and address are
                // hidden together when the email has no data.
                emailLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervention.Category.Client.Email", converter: hasDataConverter));

                var formattedEmail = new FormattedString();

                var emailCaption = new Span
                {
                    Text = Translate("label_text_email"),
                    TextColor = primaryColor
                };
                formattedEmail.Spans.Add(emailCaption);

                // The colon is its own span because the value span's format only adds a leading
                // space. The line therefore reads caption, ":", then " address".
                var colon = new Span
                {
                    Text = ":",
                    TextColor = primaryColor
                };
                formattedEmail.Spans.Add(colon);

                var emailValue = new Span
                {
                    TextColor = Color.DeepSkyBlue,
                    TextDecorations = TextDecorations.Underline
                };
                // Only this span gets the link styling, so only the address looks tappable.
                emailValue.SetBinding(Span.TextProperty, new Binding("Intervention.Category.Client.Email", stringFormat: " {0}"));

                var sendMailTap = new TapGestureRecognizer();
                // Both bindings resolve against the same context as the text. The command
                // therefore receives the email string, not the client object.
                sendMailTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SendMailCommand"));
                sendMailTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Intervention.Category.Client.Email"));
                emailValue.GestureRecognizers.Add(sendMailTap);
                formattedEmail.Spans.Add(emailValue);

                // The formatted text is assigned after every span has been added.
                emailLabel.FormattedText = formattedEmail;
                card.Children.Add(emailLabel);
                root.Children.Add(card);
                return root;
            }

            private static string Translate(string key)
            {
                // A fresh extension is created for each key. `ProvideValue` is called with no
                // service provider, and its result is cast to string.
                var extension = new TranslateExtension();
                extension.SetValue(TranslateExtension.KeyProperty, key);
                return (string)extension.ProvideValue(null);
            }

            private static object FindAppResource(string key)
            {
                object value = null;
                // When there is no current application or resource dictionary, the lookup is
                // skipped and null is returned. `TryGetValue` also leaves `value` null for a
                // missing key. Only application resources are searched, not page-level ones.
                if (Application.Current != null && Application.Current.Resources != null)
                {
                    Application.Current.Resources.TryGetValue(key, out value);
                }
                return value;
            }
        }
    }
}
