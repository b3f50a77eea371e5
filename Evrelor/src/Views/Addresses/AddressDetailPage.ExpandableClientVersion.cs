/*
 * Shows one address through an AddressDetailViewModel, which the constructor builds from the given
 * address and sets as the binding context shared with the child client-details and
 * intervention-header pages. A tap recogniser on the client section's header toggles that
 * expandable view and forwards the tap to Header_OnTapCommand. The back button either uses the
 * default behaviour or pops the page, depending on three Settings values. Helper methods build a
 * client header template in code, with arrow icons bound to clientView's Expanded state and
 * resources resolved by key.
 */
using System;
using System.Collections.Generic;
using Evrelor.Items;
using Evrelor.Models;
using Evrelor.ViewModels;
using Evrelor.ViewModels.Addresses;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Addresses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressDetailPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and also used as BindingContext, so the page and both
        /// child pages work on the same instance.
        /// </summary>
        private AddressDetailViewModel ViewModel;
        /// <summary>
        /// Starts false and becomes true on the first OnAppearing; nothing else reads it.
        /// </summary>
        private bool HasAppear;

        /// <summary>
        /// Passes a null Address; the cast picks the Address overload rather than recursing.
        /// </summary>
        public AddressDetailPage() : this((Address)null) { }

        public AddressDetailPage(Address _address)
        {
            InitializeComponent();

            ViewModel = new AddressDetailViewModel(_address);

            BindingContext = ViewModel;

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += Header_Tapped;

            clientView.ExpandableView_Header.GestureRecognizers.Add(tapGestureRecognizer);
            clientView.Details = new AddressClientDetailsPage(BindingContext as AddressDetailViewModel);
            // The client section opens expanded only when the view model is in creation mode.
            clientView.IsExpanded = ViewModel.IsCreation;

            // Set to an empty list before the intervention header page is created over the same
            // view model.
            ViewModel.ItemsSource_Interventions = new List<ItemInterventionForAddress>();
            interventionView.Content = new InterventionHeaderForAddressPage(BindingContext as AddressDetailViewModel) { FooterNumbers = false };

            // Copied here and copied again on every OnAppearing.
            LeftNavItem = ViewModel.LeftNavigationBarItem;
        }

        protected override bool OnBackButtonPressed()
        {
            // If any of the three settings is non-empty, the default back handling runs; otherwise
            // the page pops itself.
            if (!string.IsNullOrEmpty(Settings.TransferClientInterventionClient) || !string.IsNullOrEmpty(Settings.SearchClientInterventionClient)
                || !string.IsNullOrEmpty(Settings.TransferAddressChangeAddress))
                return base.OnBackButtonPressed();
            else
            {
                // The pop is not awaited; returning true marks the back press as handled at once.
                Navigation.PopAsync();

                return true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            LeftNavItem = ViewModel.LeftNavigationBarItem;

            // On the first call HasAppear is false, so it becomes true; later calls return here,
            // with the same effect.
            if (HasAppear) return;

            HasAppear = !HasAppear;
        }

        private void Header_Tapped(object sender, EventArgs e)
        {
            // Acts only when the tapped view's parent is an ExpandableView; it flips IsExpanded
            // before forwarding, so the handler sees the new state.
            if (sender != null && (sender as View).ParentView is ExpandableView ev)
            {
                ev.IsExpanded = !ev.IsExpanded;

                Header_OnTapCommand(sender, e, ev);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private DataTemplate CreateClientHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                // Each time the template is instantiated it builds a new white, 40-unit-high
                // horizontal row.
                var header = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var title = new Label
                {
                    Margin = new Thickness(8, 0, 8, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                title.SetBinding(Label.TextProperty, "TitleClient");
                header.Children.Add(title);

                // Disabled, so the arrows only show the expand state and do not take taps.
                var upButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    Source = ImageResource("ic_up.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                upButton.SetBinding(IsVisibleProperty, new Binding("Expanded", source: clientView));
                header.Children.Add(upButton);

                var downButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    Source = ImageResource("ic_down.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Same Expanded source as the up arrow, passed through whatever converter is
                // stored under ReverseBoolConverter; a missing key gives a null converter.
                downButton.SetBinding(IsVisibleProperty, new Binding("Expanded", converter: ResourceConverter("ReverseBoolConverter"), source: clientView));
                header.Children.Add(downButton);

                return header;
            });
        }

        private static ImageSource ImageResource(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            // Resolves the image by calling ProvideValue with a null service provider.
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }

        private IValueConverter ResourceConverter(string key)
        {
            // Page resources are searched before application resources; a value that is not an
            // IValueConverter also yields null.
            if (Resources.TryGetValue(key, out var value)
                || (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
                return value as IValueConverter;

            return null;
        }
    }
}
