/*
 * Builds the header template for the contract section of the new-intervention page: a grey rule, a
 * light bar with a bound title and up and down arrow buttons, then a second grey rule. The
 * visibility of the two arrows follows ContractV's Expanded value, one arrow directly and the
 * other through a converter that GetStaticResource looks up by key in the page resources, then the
 * application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        #region Methods

        private DataTemplate CreateContractHeaderTemplate()
        {
            // The factory lambda runs once per instantiated header, so each header gets its own
            // views, while both arrow bindings share the single ContractV source.
            return new DataTemplate(() =>
            {
                var topLine = new BoxView
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var titleLabel = new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(10, 0, 10, 0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The title text comes from the TextContract property of whatever binding context
                // the template is given.
                titleLabel.SetBinding(Label.TextProperty, "TextContract");

                // Both arrows are disabled, so they only show state and do not respond to taps.
                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = GetImageResource("ic_up.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The explicit source ties this binding to ContractV instead of the header's
                // binding context; the up arrow shows while Expanded is true.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: ContractV));

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = GetImageResource("ic_down.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: GetStaticResource<IValueConverter>("ReverseBoolConverter"), source: ContractV));

                var header = new StackLayout
                {
                    Spacing = 0,
                    BackgroundColor = Color.WhiteSmoke,
                    HeightRequest = 38,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                // The label fills and expands, so adding it first pushes both arrows to the right
                // end of the bar.
                header.Children.Add(titleLabel);
                header.Children.Add(collapseButton);
                header.Children.Add(expandButton);

                var bottomLine = new BoxView
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var root = new StackLayout
                {
                    Spacing = 0
                };
                root.Children.Add(topLine);
                root.Children.Add(header);
                root.Children.Add(bottomLine);

                return root;
            });
        }

        /// <summary>
        /// Page resources win over application resources for the same key; a value found but not of
        /// type T returns null at once, without checking the application resources.
        /// </summary>
        private T GetStaticResource<T>(string key) where T : class
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as T;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as T;
            return null;
        }

        #endregion Methods
    }
}
