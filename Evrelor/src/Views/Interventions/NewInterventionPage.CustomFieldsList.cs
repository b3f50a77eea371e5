/*
 * Builds the page's custom-fields section as a template: a white vertical stack holding a repeater
 * of units and, below it, a bordered "load more" button. Each template instance creates its own
 * views. Every binding path resolves against the binding context the instance receives; inside the
 * repeater, bindings resolve against each list item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        DataTemplate CreateCustomFieldsTemplate()
        {
            // The factory runs once for every view made from this template, so no controls are
            // shared between instances.
            return new DataTemplate(() =>
            {
                var customFieldsLayout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Start
                };

                var uniteRepeater = new RepeaterView
                {
                    Margin = new Thickness(16, 10, 16, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // The whole repeater is hidden while IsShowCustomFields is false, whatever the
                // individual items say.
                uniteRepeater.SetBinding(VisualElement.IsVisibleProperty, "IsShowCustomFields");
                uniteRepeater.SetBinding(RepeaterView.ItemsSourceProperty, "ListUnite");
                uniteRepeater.SetValue(RepeaterView.SpacingProperty, 8d);
                uniteRepeater.SetValue(ScrollView.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Never);
                // Each element of ListUnite is rendered by a fresh UniteRenderer made by this
                // inner template.
                uniteRepeater.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(() =>
                {
                    var uniteRenderer = new UniteRenderer();
                    // The item's own IsVisible hides single units while the rest of the list stays
                    // shown.
                    uniteRenderer.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                    // The "." path binds the whole list item rather than one of its properties.
                    uniteRenderer.SetBinding(UniteRenderer.UniteProperty, ".");
                    return uniteRenderer;
                }));
                customFieldsLayout.Children.Add(uniteRepeater);

                var loadMoreFrame = new Frame
                {
                    Margin = new Thickness(16, 10, 16, 0),
                    Padding = new Thickness(10),
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#C6C6C6"),
                    CornerRadius = 5,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                loadMoreFrame.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleLoadMoreCustomFieldButton");

                // The tap is attached to the frame, so a touch anywhere inside the border runs
                // LoadMoreCustomfieldCommand, not only a touch on the label.
                var loadMoreTap = new TapGestureRecognizer();
                loadMoreTap.SetBinding(TapGestureRecognizer.CommandProperty, "LoadMoreCustomfieldCommand");
                loadMoreFrame.GestureRecognizers.Add(loadMoreTap);

                var loadMoreLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                // The key is resolved to a string once, when the label is created, and assigned
                // directly, so the text is fixed rather than bound.
                var loadMoreText = new TranslateExtension();
                loadMoreText.SetValue(TranslateExtension.KeyProperty, "text_load_more");

                var loadMoreLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Text = (string)((Xamarin.Forms.Xaml.IMarkupExtension)loadMoreText).ProvideValue(null),
                    TextColor = Color.FromHex("#233E77"),
                    VerticalOptions = LayoutOptions.Center
                };
                loadMoreLayout.Children.Add(loadMoreLabel);

                loadMoreFrame.Content = loadMoreLayout;
                customFieldsLayout.Children.Add(loadMoreFrame);

                return customFieldsLayout;
            });
        }
    }
}
