/*
 * Builds, in code, the row template that shows each equipment item on the intervention detail
 * page. CreateEquipmentTemplate returns a DataTemplate whose factory builds a new view tree for
 * each item and binds its labels to the item's EquipmentName, EquipmentCode and
 * EquipmentDateInstall. The row has two blocks. A compact tappable name is shown only while
 * IsShowLinkEquipment is true. A detailed block with code, install date and a detail button is
 * shown only while IsShowEquipmentDetailButton is true. Both tap targets get their recognizer from
 * CreateOpenEquipmentGesture, which sends the tap to the page's command with the tapped item as
 * parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {
        private DataTemplate CreateEquipmentTemplate()
        {
            // The factory lambda runs for each row that is created, so every row gets its own
            // controls and no view is shared between rows.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Margin = new Thickness(5, 0, 5, 0),
                    Spacing = 5
                };

                var linkFrame = new Frame
                {
                    Margin = new Thickness(-1, 0, -1, 0),
                    Padding = new Thickness(10, 8, 10, 8),
                    BackgroundColor = Color.White,
                    BorderColor = Color.LightGray,
                    CornerRadius = 2,
                    HasShadow = false,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start
                };
                // The path resolves against the row's item, because the template gives each row
                // that item as its BindingContext.
                linkFrame.SetBinding(VisualElement.IsVisibleProperty, "IsShowLinkEquipment");

                var linkLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = Color.DimGray,
                    HorizontalOptions = LayoutOptions.Start
                };
                linkLabel.SetBinding(Label.TextProperty, "EquipmentName");
                // Tapping the name does the same as tapping the detail button further down, since
                // both get a recognizer built the same way.
                linkLabel.GestureRecognizers.Add(CreateOpenEquipmentGesture());
                linkFrame.Content = linkLabel;
                layout.Children.Add(linkFrame);

                var detailLayout = new StackLayout { Spacing = 0 };
                // Visibility of the whole detailed block, including its separator, follows this
                // one item flag.
                detailLayout.SetBinding(VisualElement.IsVisibleProperty, "IsShowEquipmentDetailButton");

                var nameLabel = new Label
                {
                    HeightRequest = 20,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = Color.DimGray,
                    HorizontalOptions = LayoutOptions.Start
                };
                nameLabel.SetBinding(Label.TextProperty, "EquipmentName");
                detailLayout.Children.Add(nameLabel);

                var codeLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                // The caption is set once from Translate when the row is built and is not bound,
                // so it does not change with the item.
                codeLayout.Children.Add(new Label
                {
                    HeightRequest = 20,
                    FontSize = 16,
                    Text = Translate("text_code"),
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Start
                });
                var codeLabel = new Label
                {
                    HeightRequest = 20,
                    FontSize = 16,
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Start
                };
                codeLabel.SetBinding(Label.TextProperty, "EquipmentCode");
                codeLayout.Children.Add(codeLabel);
                detailLayout.Children.Add(codeLayout);

                var installLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0
                };
                installLayout.Children.Add(new Label
                {
                    HeightRequest = 20,
                    FontSize = 16,
                    Text = Translate("text_time_install"),
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Start
                });
                var installLabel = new Label
                {
                    HeightRequest = 20,
                    FontSize = 16,
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Start
                };
                installLabel.SetBinding(Label.TextProperty, "EquipmentDateInstall");
                installLayout.Children.Add(installLabel);

                // In the horizontal install line, EndAndExpand takes the remaining width and
                // pushes the button to the right end of the line.
                var buttonLayout = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand };
                // The -10 top margin lifts the frame 10 units above its slot in the install line.
                var buttonFrame = new Frame
                {
                    Margin = new Thickness(-1, -10, -1, 0),
                    Padding = new Thickness(10, 8, 10, 8),
                    BackgroundColor = Color.White,
                    BorderColor = Color.LightGray,
                    CornerRadius = 2,
                    HasShadow = false,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                var buttonLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    Text = Translate("text_equipement_detail"),
                    TextColor = Color.DimGray,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start
                };
                buttonLabel.GestureRecognizers.Add(CreateOpenEquipmentGesture());
                buttonFrame.Content = buttonLabel;
                buttonLayout.Children.Add(buttonFrame);
                installLayout.Children.Add(buttonLayout);
                detailLayout.Children.Add(installLayout);

                // This one-unit-high grey bar is the last child of the detailed block.
                detailLayout.Children.Add(new BoxView
                {
                    HeightRequest = 1,
                    Margin = new Thickness(5, 8, 10, 0),
                    BackgroundColor = Color.LightGray,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });
                layout.Children.Add(detailLayout);

                return layout;
            });
        }

        /// <summary>
        /// Each call returns a new recognizer because every tap target needs its own instance.
        /// </summary>
        private TapGestureRecognizer CreateOpenEquipmentGesture()
        {
            var gesture = new TapGestureRecognizer();
            // Setting source to the page makes the binding read the command from the page's
            // BindingContext and not from the row item. If that context has no
            // OpenEquipmentDetail, the binding yields no command and the tap does nothing.
            gesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenEquipmentDetail", source: this));
            // The "." path binds the parameter to the tapped view's inherited BindingContext,
            // which is the row's equipment item.
            gesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return gesture;
        }

    }
}
