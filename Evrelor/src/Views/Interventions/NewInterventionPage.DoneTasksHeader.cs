/*
 * Builds a DataTemplate in code for the action section's header: a bold translated label between
 * two thin grey lines, plus an up or down arrow whose visibility follows actionDoneV's Expanded
 * property. Text and images come from calling markup extensions directly in code. The converter
 * for the down arrow is looked up first in the page's resources and then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        // Header row of the action section, with up/down arrows following the expanded state of actionDoneV
        private DataTemplate CreateActionDoneHeaderTemplate()
        {
            // The lambda runs each time the template is instantiated, so every header gets its own
            // views and bindings, and actionDoneV is read at that moment rather than when the
            // template is created.
            var dt = new DataTemplate(() =>
            {
                var view = new StackLayout { Spacing = 0 };
                // A one-unit-high line in opaque grey (204, 204, 204) marks the top edge; a
                // matching line closes the bottom.
                view.Children.Add(new BoxView {
                    BackgroundColor = Color.FromRgba(204, 204, 204, 255),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                var viewStackLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 38,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.WhiteSmoke,
                    Spacing = 0
                };

                viewStackLayout.Children.Add(new Label {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    Text = (string)ProvideTranslation("label_text_action"),
                    Margin = new Thickness(10, 0, 10, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                });

                // Both arrows are disabled, so they act only as state indicators and raise no
                // Clicked events.
                var upButton = new ImageButton {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = (ImageSource)ProvideImage("ic_up.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The up arrow shows while Expanded is true.
                upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: actionDoneV));
                viewStackLayout.Children.Add(upButton);

                var downButton = new ImageButton {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = (ImageSource)ProvideImage("ic_down.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The converter inverts Expanded, so the down arrow shows only while the section
                // is collapsed and exactly one arrow is visible.
                downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindResource("ReverseBoolConverter") as IValueConverter, source: actionDoneV));
                viewStackLayout.Children.Add(downButton);

                view.Children.Add(viewStackLayout);
                view.Children.Add(new BoxView {
                    BackgroundColor = Color.FromRgba(204, 204, 204, 255),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });
                return view;
            });
            return dt;
        }

        private static object ProvideTranslation(string key)
        {
            // The key is set through the bindable property before ProvideValue is called; the
            // result is returned as object and callers cast it.
            var translate = new TranslateExtension();
            translate.SetValue(TranslateExtension.KeyProperty, key);
            return ((IMarkupExtension)translate).ProvideValue(null);
        }

        private static object ProvideImage(string key)
        {
            var image = new ImageResourceExtension();
            image.SetValue(ImageResourceExtension.KeyProperty, key);
            return ((IMarkupExtension)image).ProvideValue(null);
        }

        private object FindResource(string key)
        {
            // Page-level resources win over application resources for the same key; the method
            // returns null when neither holds it or Application.Current is null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            var appResources = Application.Current?.Resources;
            return appResources != null && appResources.TryGetValue(key, out value) ? value : null;
        }
    }
}
