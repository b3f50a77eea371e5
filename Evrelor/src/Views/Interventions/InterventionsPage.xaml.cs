/*
 * Lists interventions and routes each user action to another page or command. A role check in the
 * constructor sets isAdmin, which decides on every tap whether the manager or the technician
 * detail page opens. Swipes are tracked through shared fields: a left swipe arms deletion of that
 * row, which the swipe button then carries out once. A right swipe opens the status change page.
 */
using System;
using Evrelor.Models;
using Evrelor.Resources;
using Evrelor.Services.Tools;
using Evrelor.ViewModels.Interventions;
using Evrelor.ViewModels.Loading;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionsPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and never reset.
        /// </summary>
        bool isAdmin = false;
        /// <summary>
        /// Set by a swipe ending at -150 and cleared after one delete, so each delete needs a fresh
        /// left swipe.
        /// </summary>
        bool deletingAvailable = false;
        /// <summary>
        /// The row that armed delete; it is kept after use and overwritten by the next left swipe.
        /// </summary>
        Intervention swipedItem;
        /// <summary>
        /// False selects InterventionDetailPage and true selects TechInterventionDetailPage; it is
        /// recomputed from isAdmin on each tap.
        /// </summary>
        bool currentPageType = false;

        public InterventionsPage()
        {
            InitializeComponent();

            //Get the current authenticated user to check the current role
            var cUser = Managers.APIService.CurrentLoggedInUser();
            // Roles are checked only when the Role string is non-blank. Any role keyed
            // "administrateur" or "gestionnaire" then makes the user an admin.
            if (cUser != null && !string.IsNullOrWhiteSpace(cUser.Role))
            {
                foreach (Role item in cUser.Roles)
                {
                    if (item.Key == "administrateur" || item.Key == "gestionnaire")
                        isAdmin = true;
                }
            }
            InterventionsListView.SwipeStarted += ListView_SwipeStarted;
            InterventionsListView.SwipeEnded += ListView_SwipeEnded;
            BindingContext = new InterventionsViewModel();
        }

        async void AddInterventionClicked(object sender, EventArgs e)
        {
            // Disabling the page blocks further taps until PushAsync returns, so one tap cannot
            // push two pages.
            this.IsEnabled = false;
            if ((BindingContext as InterventionsViewModel).ShowMapsInsteadOfForm)
                await this.Navigation.PushAsync(new MapPage(true));
            else
                await this.Navigation.PushAsync(new CreateInterventionPage());
            this.IsEnabled = true;
        }

        private async void InterventionDetailPageTap(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (e == null) return;

            if (isAdmin)
                currentPageType = false;
            else
                currentPageType = true;

            var intervention = e.ItemData as Intervention;

            // Offline with an unsynchronised intervention shows only the alert. Otherwise admins
            // get the manager detail page and all other users the technician one, each behind its
            // own loading popup.
            if (!CrossConnectivity.Current.IsConnected && intervention.need_synchronisation == 1)
                await App.Current.MainPage.DisplayAlert(AppResources.warning, AppResources.warn_interventions_not_synch_yet, AppResources.close);
            // when user is manager, go to intervention detail page
            else if (currentPageType == false)
            {
                var popupLoadingView = new Evrelor.Popups.LoadingPopup(AppResources.loading_details_intervention);
                await Navigation.PushPopupAsync(popupLoadingView);
                //Go to intervention detail
                await Navigation.PushAsync(new InterventionDetailPage(intervention));
                await Navigation.RemovePopupPageAsync(popupLoadingView);
            }
            // when user is salarie, go to tech intervention detail
            else
            {
                var popupLoadingView = new Evrelor.Popups.LoadingPopup(AppResources.loading_tech_details_intervention);

                await Navigation.PushPopupAsync(popupLoadingView);
                await Navigation.PushAsync(new TechInterventionDetailPage(intervention));
                await Navigation.RemovePopupPageAsync(popupLoadingView);
            }
        }

        void SwipeButton_Clicked(object sender, EventArgs e)
        {
            // The row whose left swipe armed delete is passed, whatever item is selected.
            var item = swipedItem;
            // Without a prior left swipe nothing is deleted, but the swipe is still reset below.
            if (deletingAvailable)
            {
                (BindingContext as InterventionsViewModel).DeleteCommand.Execute(item);
                deletingAvailable = false;
            }

            InterventionsListView.ResetSwipe();
        }

        /// <summary>
        /// Starting any swipe clears IsSwiped on every row.
        /// </summary>
        private void ListView_SwipeStarted(System.Object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            foreach (var item in (sender as SfListView).DataSource)
                (item as Intervention).IsSwiped = false;
        }

        private void ListView_SwipeEnded(System.Object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // Only these exact offsets act: -150 arms delete for this row and 150 opens
            // ChangeStatusPage without awaiting it. An offset such as -80 does neither.
            if (e.SwipeOffset == -150)
            {
                swipedItem = e.ItemData as Intervention;
                deletingAvailable = true;
            }
            else if (e.SwipeOffset == 150)
                Navigation.PushAsync(new ChangeStatusPage(e.ItemData as Intervention));

            // This reset skips items that are not Intervention instances.
            foreach (var item in (sender as SfListView).DataSource)
                if (item.GetType() == typeof(Intervention))
                    (item as Intervention).IsSwiped = false;
        }
    }
}
