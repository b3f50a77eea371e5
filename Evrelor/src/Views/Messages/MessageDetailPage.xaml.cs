using System;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Evrelor.Constants;
using Evrelor.ViewModels.Messages;

namespace Evrelor.Views.Messages
{
    public partial class MessageDetailPage : ContentPage
    {
        public MessageDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Removes the subscription made in OnAppearing so the view model can no longer reach
            // this page while it is hidden.
            MessagingCenter.Unsubscribe<MessageDetailViewModel>(this, MessageKey.MESSAGE_CHANGED);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Raised by the view model after a send; the handler scrolls so the newly sent message
            // is visible. Made on every appearance, as OnDisappearing removes it.
            MessagingCenter.Subscribe<MessageDetailViewModel>(this, MessageKey.MESSAGE_CHANGED, OnSendMessage);

            // Scrolls the list's end into view without animation so the newest message shows as
            // soon as the page opens.
            await messageScrollView.ScrollToAsync(listMesV, ScrollToPosition.End, false);
        }

        async void OnSendMessage(object sender)
        {
            await messageScrollView.ScrollToAsync(listMesV, ScrollToPosition.End, false);
        }
    }
}
