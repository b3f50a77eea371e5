/*
 * Builds a white horizontal header row holding a bold translated title and two arrow images, where
 * only one arrow shows at a time, depending on the Expanded property of the element named
 * "cerfaView". LoadDataTemplate makes a new view on each call. Set parentValues first, because
 * both lookup helpers read it: FindByName uses it to locate "cerfaView" and FindResource uses it
 * to find the "ReverseBoolConverter" resource. Both helpers return the first match in array order,
 * and FindResource falls back to the application's resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : global::Xamarin.Forms.ContentPage
    {
        private sealed partial class CerfaHeaderTemplate
        {
            /// <summary>
            /// Enclosing objects, searched in array order by both helpers. When this is null, every
            /// name lookup returns null and resources come only from Application.Current.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var header = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 40.0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var titleText = new TranslateExtension();
                // The title text comes from the "text_cerfa" key, resolved once when the header is
                // built.
                titleText.SetValue(TranslateExtension.KeyProperty, "text_cerfa");
                var title = new Label
                {
                    Margin = new Thickness(8.0, 0.0, 8.0, 0.0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16.0,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = (string)((IMarkupExtension)titleText).ProvideValue(null),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                header.Children.Add(title);

                // This can be null if no name scope among parentValues knows "cerfaView", so both
                // Expanded bindings below depend on this lookup succeeding.
                var cerfaView = FindByName("cerfaView");

                var upImage = new ImageResourceExtension();
                upImage.SetValue(ImageResourceExtension.KeyProperty, "ic_up.png");
                // Disabled so it only shows state and never takes taps. The binding below shows it
                // while Expanded is true.
                var expandedIndicator = new ImageButton
                {
                    Padding = new Thickness(5.0),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End
                };
                expandedIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: cerfaView));
                expandedIndicator.Source = (ImageSource)((IMarkupExtension)upImage).ProvideValue(null);
                expandedIndicator.VerticalOptions = LayoutOptions.CenterAndExpand;
                header.Children.Add(expandedIndicator);

                var downImage = new ImageResourceExtension();
                downImage.SetValue(ImageResourceExtension.KeyProperty, "ic_down.png");
                var collapsedIndicator = new ImageButton
                {
                    Padding = new Thickness(5.0),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End
                };
                // The "as" cast gives null if the key is missing or holds something that is not a
                // converter. In that case the down arrow follows Expanded directly, just like the
                // up arrow.
                var reverseBoolConverter = FindResource("ReverseBoolConverter") as IValueConverter;
                // With the reversing converter, Expanded true shows the up arrow and false shows
                // this down arrow, so the pair swaps.
                collapsedIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: reverseBoolConverter, source: cerfaView));
                collapsedIndicator.Source = (ImageSource)((IMarkupExtension)downImage).ProvideValue(null);
                collapsedIndicator.VerticalOptions = LayoutOptions.CenterAndExpand;
                header.Children.Add(collapsedIndicator);

                return header;
            }

            private object FindByName(string name)
            {
                if (parentValues == null)
                    return null;
                foreach (var value in parentValues)
                {
                    // Only bindable objects can carry a name scope, so other values are skipped.
                    // The first scope that resolves the name wins.
                    if (value is BindableObject bindable)
                    {
                        var found = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var value in parentValues)
                    {
                        // A visual element's own Resources are checked first, then a bare
                        // dictionary. Earlier entries in parentValues shadow later ones that have
                        // the same key.
                        if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                            return resource;
                        if (value is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryResource))
                            return dictionaryResource;
                    }
                }
                // The application dictionary is checked last, so a matching key found in any
                // parent entry overrides the app-wide value.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationResource))
                    return applicationResource;
                return null;
            }
        }
    }
}
