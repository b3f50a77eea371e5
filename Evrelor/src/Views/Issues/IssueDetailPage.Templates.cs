/*
 * Builds the card of one linked equipment in code: a framed name for the plain link and a block
 * with name, code, install date and a detail button. Each block's visibility is bound to its own
 * item flag, so the two show independently. Every tappable label gets its own recognizer that
 * sends the item to the page's OpenEquipmentDetail command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Issues
{
    /// <summary>
    /// What IssueDetailPage's pieces call and no piece holds: the parents of the address body
    /// (IssueDetailPage.AddressCard.cs's AddressTemplate) and the card of one linked equipment
    /// (IssueDetailPage.EquipmentsSection.cs's list), whose content is the first commit's
    /// IssueDetailPage.xaml, kept out of the build.
    /// </summary>
    public partial class IssueDetailPage : ContentPage
    {
        private sealed partial class AddressTemplate
        {
            internal object[] parentValues;
        }

        /// <summary>
        /// The equipment's name, which opens its page; or, when the workspace shows the equipment
        /// detail button, its name, code and install date with that button.
        /// </summary>
        private object LoadLinkIssueEquipmentTemplate()
        {
            // A new recognizer on each call, because one recognizer belongs to one view. The
            // command comes from the page's BindingContext (source is the page), while "."
            // resolves against the item the label inherits.
            TapGestureRecognizer OpenDetail()
            {
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenEquipmentDetail", source: this));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                return tap;
            }

            // With a key the label gets the fixed text key.GetValue() gives and ignores path; with
            // a null key it binds to path. Bold labels are dim grey, the others black.
            Label Text(string key, string path, bool bold = false)
            {
                var label = new Label { HeightRequest = 20, FontSize = 16, TextColor = bold ? Color.DimGray : Color.Black, FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None, HorizontalOptions = LayoutOptions.Start };
                if (key != null)
                {
                    label.Text = key.GetValue();
                }
                else
                {
                    label.SetBinding(Label.TextProperty, path);
                }
                return label;
            }

            var name = new Label { FontAttributes = FontAttributes.Bold, FontSize = 16, TextColor = Color.DimGray, HorizontalOptions = LayoutOptions.Start };
            name.SetBinding(Label.TextProperty, "EquipmentName");
            name.GestureRecognizers.Add(OpenDetail());
            var link = new Frame { Margin = new Thickness(-1, 0, -1, 0), Padding = new Thickness(10, 8, 10, 8), BackgroundColor = Color.White, BorderColor = Color.LightGray, CornerRadius = 2, HasShadow = false, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Content = name };
            // Shown while IsShowLinkEquipment is true.
            link.SetBinding(VisualElement.IsVisibleProperty, "IsShowLinkEquipment");

            // Bold fixed text that acts as the detail button; the same tap as the name opens the
            // equipment.
            var detailText = Text("text_equipement_detail", null, true);
            detailText.GestureRecognizers.Add(OpenDetail());
            var details = new StackLayout { Spacing = 0 };
            details.SetBinding(VisualElement.IsVisibleProperty, "IsShowEquipmentDetailButton");
            details.Children.Add(Text(null, "EquipmentName", true));
            details.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, Children = { Text("text_code", null), Text(null, "EquipmentCode") } });
            details.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    Text("text_time_install", null),
                    Text(null, "EquipmentDateInstall"),
                    new Frame { Margin = new Thickness(-1, -10, -1, 0), Padding = new Thickness(10, 8, 10, 8), BackgroundColor = Color.White, BorderColor = Color.LightGray, CornerRadius = 2, HasShadow = false, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.EndAndExpand, Content = detailText }
                }
            });
            // A one-pixel grey rule under the detail block.
            details.Children.Add(new BoxView { HeightRequest = 1, Margin = new Thickness(5, 8, 10, 0), BackgroundColor = Color.LightGray, HorizontalOptions = LayoutOptions.FillAndExpand });

            // Both blocks are always added; which one appears rests only on the two flags, so both
            // or neither can show.
            return new StackLayout { Margin = new Thickness(5, 0, 5, 0), Spacing = 5, Children = { link, details } };
        }
    }
}
