/*
 * Builds, in code, the view for one client row. It stacks a header holding the row's Title and a
 * ">>" button, a line with a company label and the row's Societe, and an underlined Email that can
 * be tapped. Row values bind to each item's own binding context. The commands and the company
 * label bind through the enclosing AddressDetailPage found in parentValues, so ViewClientCommand
 * and SendMailCommand come from the page's context and receive the row item as their parameter.
 * Label keys are turned into text by Translate while the tree is built.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Addresses
{
    public partial class AddressDetailPage : ContentPage
    {
        private sealed partial class ClientListTemplate
        {
            internal sealed partial class ClientRowTemplate
            {
                /// <summary>
                /// Builds a new view tree on every call and returns its root StackLayout typed as
                /// object.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    // Takes the first AddressDetailPage among parentValues, or null if there is
                    // none. Every binding below that uses source: page depends on this value.
                    var page = parentValues.OfType<AddressDetailPage>().FirstOrDefault();

                    var root = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(8) };

                    var header = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };

                    var titleText = new FormattedString();
                    titleText.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = Translate("label_text_title") });
                    titleText.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = ":" });
                    var titleValue = new Span();
                    // The " {0}" format puts a space after the colon span, so a Title of "Mr"
                    // reads as "Title: Mr".
                    titleValue.SetBinding(Span.TextProperty, new Binding("Title", stringFormat: " {0}"));
                    titleText.Spans.Add(titleValue);
                    header.Children.Add(new Label { FontSize = 13, Margin = new Thickness(0, 5, 0, 0), FormattedText = titleText, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center });

                    var viewClientButton = new Button { BackgroundColor = (Color)Application.Current.Resources["MenuColor"], CornerRadius = 0, FontAttributes = FontAttributes.Bold, FontSize = 16, HeightRequest = 20, HorizontalOptions = LayoutOptions.Start, Text = ">>", TextColor = Color.White, VerticalOptions = LayoutOptions.Center, WidthRequest = 25, Margin = new Thickness(5), Padding = new Thickness(0) };
                    // The path starts at the page's BindingContext because the command lives there
                    // and not on the row item.
                    viewClientButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewClientCommand", source: page));
                    // The "." path passes the whole row item to ViewClientCommand.
                    viewClientButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                    header.Children.Add(viewClientButton);
                    root.Children.Add(header);

                    var societeText = new FormattedString();
                    var societeName = new Span { FontAttributes = FontAttributes.Bold };
                    // This label's text comes from the page's context, so it reads the same on
                    // every row. Only the Societe value after it changes per item.
                    societeName.SetBinding(Span.TextProperty, new Binding("BindingContext.AddressSocieteName", source: page));
                    societeText.Spans.Add(societeName);
                    societeText.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = ":" });
                    var societeValue = new Span();
                    societeValue.SetBinding(Span.TextProperty, new Binding("Societe", stringFormat: " {0}"));
                    societeText.Spans.Add(societeValue);
                    root.Children.Add(new Label { FontSize = 13, FormattedText = societeText, TextColor = Color.Black, VerticalOptions = LayoutOptions.StartAndExpand });

                    var emailText = new FormattedString();
                    emailText.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = Translate("label_text_email"), TextColor = Color.Black });
                    emailText.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = ":", TextColor = Color.Black });
                    var emailValue = new Span { TextColor = Color.DeepSkyBlue, TextDecorations = TextDecorations.Underline };
                    emailValue.SetBinding(Span.TextProperty, new Binding("Email", stringFormat: " {0}"));
                    var sendMailTap = new TapGestureRecognizer();
                    sendMailTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SendMailCommand", source: page));
                    sendMailTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                    // The recognizer is attached to the value span only, so tapping the "Email:"
                    // caption does nothing.
                    emailValue.GestureRecognizers.Add(sendMailTap);
                    emailText.Spans.Add(emailValue);
                    root.Children.Add(new Label { FontSize = 13, FormattedText = emailText, VerticalOptions = LayoutOptions.StartAndExpand });

                    return root;
                }

                private static string Translate(string key)
                {
                    var translation = new TranslateExtension();
                    translation.SetValue(TranslateExtension.KeyProperty, key);
                    // Calls ProvideValue directly with no service provider and casts the result to
                    // string. This gives the translated text at construction time instead of
                    // through XAML.
                    return (string)((IMarkupExtension)translation).ProvideValue(null);
                }
            }
        }
    }
}
