/*
 * Builds the page's item templates in code: one shows a CerfaRenderer for each item, and two
 * check-list templates share one row layout of a toggle box beside a label, each bound to the
 * item's properties.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        private DataTemplate CreateCerfaTemplate()
        {
            // The factory runs once per displayed item, so each item gets its own renderer, bound
            // through the item set as binding context.
            return new DataTemplate(() =>
            {
                var cerfa = new CerfaRenderer();
                cerfa.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                // The "." path binds the whole item, not one of its properties.
                cerfa.SetBinding(CerfaRenderer.CerfaProperty, ".");
                return cerfa;
            });
        }

        private DataTemplate CreateFirstCheckListTemplate()
        {
            // Both check-list templates build identical rows, so a change to CreateCheckItemView
            // affects both lists.
            return new DataTemplate(() => CreateCheckItemView());
        }

        private DataTemplate CreateSecondCheckListTemplate()
        {
            return new DataTemplate(() => CreateCheckItemView());
        }

        private static View CreateCheckItemView()
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The fixed 30-unit column matches the toggle's 30×30 request; the star column gives
            // the label all remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // A single auto-height row sizes to the taller of toggle and label.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var toggle = new ToggleBox();
            Grid.SetColumn(toggle, 0);
            toggle.SetValue(ToggleBox.CheckedImageProperty, ImageSource.FromFile("ic_checked_box_black"));
            toggle.HeightRequest = 30;
            toggle.HorizontalOptions = LayoutOptions.Start;
            toggle.SetBinding(ToggleBox.IsToggledProperty, "IsChecked");
            toggle.SetValue(ToggleBox.UnCheckedImageProperty, ImageSource.FromFile("ic_unchecked_box_black"));
            toggle.VerticalOptions = LayoutOptions.Center;
            toggle.WidthRequest = 30;
            grid.Children.Add(toggle);

            var label = new Label();
            Grid.SetColumn(label, 1);
            label.FontSize = 16;
            label.HorizontalOptions = LayoutOptions.StartAndExpand;
            label.SetBinding(Label.TextProperty, "Name");
            label.TextColor = Color.Black;
            label.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(label);

            return grid;
        }
    }
}
