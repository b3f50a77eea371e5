/*
 * Builds, in code, two item templates for the new-issue page: an equipment card and a unit row.
 * Each template wraps a factory that Xamarin.Forms runs once per item, so the bindings inside
 * resolve against that item. The card shows or hides itself through a converter found by key. Its
 * delete button gets its command from the page and passes the card's own item as the parameter.
 */
namespace Evrelor.Views.Issues
{
    using Evrelor.ViewModels;
    using Evrelor.ViewModels.Issues;
    using Evrelor.Views.Interventions;
    using Plugin.Media.Abstractions;
    using Xamarin.Forms;
    using Xamarin.Forms.Controls;
    using Xamarin.Forms.Xaml;

    public partial class NewIssuePage : ExtendContentPage
    {
        private DataTemplate CreateEquipmentTemplate()
        {
            return new DataTemplate(() =>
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
                // IsActif goes through the converter that FindConverter returns. That converter is
                // null when neither resource dictionary holds the key.
                frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: FindConverter("IntToBoolConverter")));

                var stack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var nameSpan = new Span();
                nameSpan.SetBinding(Span.TextProperty, "EquipmentName");
                var formatted = new FormattedString();
                formatted.Spans.Add(nameSpan);

                var nameLabel = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.FromHex("#233E77"),
                    VerticalOptions = LayoutOptions.Center,
                    FormattedText = formatted
                };
                stack.Children.Add(nameLabel);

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
                // The card's binding context is its item, so the path starts at the page (source:
                // this) to reach the page's BindingContext and its delete command.
                deleteButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DeleteEquipmentCommand", source: this));
                // The path "." binds the whole item, so the command receives the equipment entry
                // this card shows.
                deleteButton.SetBinding(ImageButton.CommandParameterProperty, ".");
                stack.Children.Add(deleteButton);

                frame.Content = stack;
                return frame;
            });
        }

        private DataTemplate CreateUniteTemplate()
        {
            return new DataTemplate(() =>
            {
                var unite = new UniteRenderer();
                unite.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                // The UniteRenderer takes the whole item through "." and takes its visibility from
                // that item's IsVisible.
                unite.SetBinding(UniteRenderer.UniteProperty, ".");
                return unite;
            });
        }

        private IValueConverter FindConverter(string key)
        {
            object value;
            // The page's resources are checked first, so a page entry beats an application entry
            // with the same key. The `as` cast gives null for a value that is not a converter.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
