/*
 * Builds a group member row in code as a horizontal stack of two labels, both bound to the member
 * item that each row gets as its BindingContext. The first label shows the member's full name in
 * bold. The second label appears only when IsLeader is true and shows the translated leader text
 * in parentheses. That text is looked up once, when each row is created, and is not bound.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Converters;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {

        // Template of a group member: full name, followed by the leader marker when the member leads the group
        DataTemplate CreateGroupMemberTemplate()
        {
            return new DataTemplate(() =>
            {
                // With Spacing 0 the only gap between the name and the marker is the leading space
                // of the " (" span, giving rows such as "Name (leader text)".
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                var nameLabel = new Label
                {
                    FontSize = 16,
                    TextColor = Color.FromRgb(35, 62, 119),
                    FontAttributes = FontAttributes.Bold
                };
                // The "{0}" format hands the FullName value through unchanged as text.
                nameLabel.SetBinding(Label.TextProperty, new Binding("User.FullName", stringFormat: "{0}"));
                layout.Children.Add(nameLabel);

                var leaderLabel = new Label
                {
                    FontSize = 16,
                    TextColor = Color.FromRgb(35, 62, 119)
                };
                // The whole marker label, parentheses included, is hidden for members whose
                // IsLeader is false.
                leaderLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLeader"));

                var leaderText = new TranslateExtension();
                // The key must be set before ProvideValue is called below, because the lookup uses
                // the key held at that moment.
                leaderText.SetValue(TranslateExtension.KeyProperty, "label_text_leader");

                var formattedText = new FormattedString();
                formattedText.Spans.Add(new Span { Text = " (" });
                formattedText.Spans.Add(new Span { Text = (string)((IMarkupExtension)leaderText).ProvideValue(null) });
                formattedText.Spans.Add(new Span { Text = ")" });
                leaderLabel.FormattedText = formattedText;
                layout.Children.Add(leaderLabel);

                return layout;
            });
        }
    }
}
