/*
 * Builds a reusable header template for a collapsible section: a grey one-pixel rule, a light row
 * with the section title and up/down arrow icons, then a closing rule. The title binds to
 * TitleSection on whatever binding context the created header receives. Arrow visibility instead
 * follows the Expanded value of the section object passed in. Both arrows are disabled, so they
 * only show state and do not respond to taps.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions {
    public partial class NewInterventionPage : ExtendContentPage {

        /// <summary>
        /// The section is captured by the factory lambda, so every header built from one returned
        /// template binds its arrows to that same section instance.
        /// </summary>
        private DataTemplate CreateSectionTemplate(BindableObject section) {
            // The factory runs each time the template is instantiated, so each header gets its own
            // new views.
            return new DataTemplate(() => {
                var stackLayout = new StackLayout {
                    Spacing = 0
                };
                stackLayout.Children.Add(new BoxView{
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                var titleLabel = new Label{
                    FontSize= 14,
                    FontAttributes= FontAttributes.Bold,
                    HorizontalOptions= LayoutOptions.StartAndExpand,
                    Margin = new Thickness(10, 0 , 10, 0),
                    TextColor= Color.Black,
                    VerticalOptions= LayoutOptions.CenterAndExpand,
                };
                // This binding has no source, so it resolves against the binding context set on
                // the created header.
                titleLabel.SetBinding(Label.TextProperty, "TitleSection");

                var upButton = new ImageButton{
                    Padding= new Thickness(5),
                    BackgroundColor= Color.Transparent,
                    HorizontalOptions= LayoutOptions.End,
                    IsEnabled= false,
                    Source= (ImageSource)((IMarkupExtension)new Xamarin.Forms.Extensions.ImageResourceExtension{ Key =  "ic_up.png"}).ProvideValue(null),
                    VerticalOptions= LayoutOptions.CenterAndExpand
                };
                // The up arrow is visible while the section's Expanded is true.
                upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: section));

                object reverseBoolConverter;
                // Page resources are searched before application resources, so a page-level
                // ReverseBoolConverter takes precedence over an application-level one.
                if (!Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter))
                    Application.Current.Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter);

                var downButton = new ImageButton{
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = (ImageSource)((IMarkupExtension)new Xamarin.Forms.Extensions.ImageResourceExtension{ Key = "ic_down.png"}).ProvideValue(null),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The converter passes the inverse of Expanded, so the down arrow shows while the
                // up arrow is hidden and vice versa.
                downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: (IValueConverter)reverseBoolConverter, source: section));

                // The title's StartAndExpand option takes the spare width, which pushes both
                // arrows to the right end of this 38-unit-high row.
                var sectionStackLayout = new StackLayout {
                    Spacing = 0,
                    BackgroundColor = Color.WhiteSmoke,
                    HeightRequest = 38,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Children = {
                        titleLabel,
                        upButton,
                        downButton
                    }
                };

                stackLayout.Children.Add(sectionStackLayout);
                stackLayout.Children.Add(new BoxView{
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                return stackLayout;
            });
        }

    }
}
