/*
 * Defines the equipment detail page. When the page appears, it takes its view model from the
 * binding context, links the page back to it, sets the title and busy state, and subscribes to a
 * message whose handler swaps in a fresh main page. It also builds an item template with a
 * separator and two buttons. Those buttons bind to view model commands and are styled from a
 * resource looked up on the page first, then on the application.
 */
using System;
using Evrelor.Entities;
using Evrelor.Messages;
using Evrelor.Services.ApiService;
using Evrelor.Services.DatabaseService;
using Evrelor.Services.LocationService;
using Evrelor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentDetailPage : ContentPage
    {
        /// <summary>
        /// Assigned only in OnAppearing from BindingContext, so it is null before the page first
        /// appears.
        /// </summary>
        EquipmentDetailViewModel viewModel;

        double requiredUpdateDistance = 0;

        public EquipmentDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The `as` cast gives null for any other context type, and the next line would then
            // throw, so BindingContext must be an EquipmentDetailViewModel before the page
            // appears.
            viewModel = BindingContext as EquipmentDetailViewModel;
            viewModel.ThisPage = this;
            viewModel.ThisPage.Title = viewModel.SelectedObject.Label;
            // A path-only binding resolves against the page's BindingContext, so the busy
            // indicator follows the view model's TaskIsExecuting.
            viewModel.ThisPage.SetBinding(ContentPage.IsBusyProperty, "TaskIsExecuting");

            // The subscription is keyed on this page and the message name, and the payload is
            // ignored.
            MessagingCenter.Subscribe<ViewStateEquipmentLocationMessage>(this, "EquipmentShowSetPosition", (obj1) =>
            {
                Application.Current.MainPage = new MainPage();

                // The back press goes to the newly created MainPage, not to this page.
                Application.Current.MainPage.SendBackButtonPressed();

            });
        }

        /// <summary>
        /// The factory lambda runs once per realized item, so each item gets its own separator and
        /// buttons, bound to that item's context.
        /// </summary>
        DataTemplate CreateInterventionButtonsTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Spacing = 0 };

                var separator = new Separator
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
                layout.Children.Add(separator);

                // The cast expects the MenuColor resource to hold a Color.
                var viewInWebButton = new Button
                {
                    Margin = new Thickness(20, 10, 20, 10),
                    Padding = new Thickness(0),
                    BackgroundColor = (Color)FindStaticResource("MenuColor"),
                    CornerRadius = 5,
                    FontAttributes = FontAttributes.None,
                    FontSize = 16,
                    HeightRequest = 35,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = "Consulter les interventions",
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Start
                };
                // Path "." with an explicit source binds to the setting value itself, not to the
                // item's context.
                viewInWebButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", source: AppSettings.EquipmentPublicPageEnabled));
                viewInWebButton.SetBinding(Button.CommandProperty, "ViewInWebCommand");
                layout.Children.Add(viewInWebButton);

                var addInterventionButton = new Button
                {
                    Margin = new Thickness(20, 10, 20, 10),
                    Padding = new Thickness(0),
                    BackgroundColor = (Color)FindStaticResource("MenuColor"),
                    CornerRadius = 5,
                    FontAttributes = FontAttributes.None,
                    FontSize = 16,
                    HeightRequest = 35,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Start
                };
                // The command, visibility and text all come from view model properties, so this
                // button has no fixed label.
                addInterventionButton.SetBinding(Button.CommandProperty, "AddInterventionCommand");
                addInterventionButton.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleButtonAddIntervention");
                addInterventionButton.SetBinding(Button.TextProperty, "ButtonTextAddIntervention");
                layout.Children.Add(addInterventionButton);

                return layout;
            });
        }

        /// <summary>
        /// Page resources win over application resources, and the application indexer is used
        /// without a check for a missing key.
        /// </summary>
        object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
