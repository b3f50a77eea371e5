/*
 * Builds in code the header row for the collapsible Cerfa section of the page: a thin grey rule, a
 * light strip with a bold title and an arrow, then a second rule. Both arrows bind their
 * visibility to the Expanded property of cerfa_view. The up arrow takes the value directly, and
 * the down arrow passes it through the ReverseBoolConverter resource. GetStaticResource finds that
 * converter, looking in the page's resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        #region DATA TEMPLATES
        #region DataTemplate for Cerfa
        /// <summary>
        /// Each call builds a new layout tree. The arrows are disabled, so they only show the
        /// section's state and take no input themselves.
        /// </summary>
        private object LoadCerfaHeaderTemplate()
        {
            var upButton = new ImageButton()
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false,
                Source = LoadImageResource("ic_up.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The binding source is whatever cerfa_view refers to when this runs, so that field
            // should already be assigned before the template is loaded.
            upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: cerfa_view));

            var downButton = new ImageButton()
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false,
                Source = LoadImageResource("ic_down.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The cast throws if the resource under this key is not an IValueConverter.
            downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: (IValueConverter)GetStaticResource("ReverseBoolConverter"), source: cerfa_view));

            return new StackLayout()
            {
                Spacing = 0,
                Children = {
                    new BoxView()
                    {
                        // The same 0.8 grey (alpha 1) is used for the bottom rule, framing the
                        // header strip.
                        BackgroundColor = new Color(0.8d,0.8d,0.8d,1.0d),
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    //header
                    new StackLayout()
                    {
                        Spacing = 0,
                        BackgroundColor = Color.WhiteSmoke,
                        HeightRequest = 38,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.Center,
                        Children = {
                            new Label()
                            {
                                FontSize = 14,
                                FontAttributes = FontAttributes.Bold,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                Text = "Cerfa",
                                Margin = new Thickness(10,0,10,0),
                                TextColor = Color.Black,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                            },
                            upButton,
                            downButton
                        }
                    },
                    new BoxView()
                    {
                        BackgroundColor = new Color(0.8d,0.8d,0.8d,1.0d),
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    }
                }
            };
        }

        private object GetStaticResource(string key)
        {
            // Resources can be null on the page, so it is checked before the lookup.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The application-level indexer throws if the key is absent there too.
            return Application.Current.Resources[key];
        }
        #endregion
        #endregion
    }
}
