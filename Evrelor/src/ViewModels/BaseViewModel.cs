/*
 * Shared base for the app's view models. At construction it resolves the sync service from the IoC
 * container and copies the current user from settings. When a page is pushed it starts location
 * listening, but only if permission is granted, geolocation is available and the app setting
 * enables it. It also offers helpers that register MessagingCenter handlers without leaving
 * duplicate subscriptions.
 */
using System;
using System.Net.Http;
using Evrelor.IServices;
using Evrelor.Models.Response;
using Plugin.Messaging;
using TinyMVVM;
using TinyMVVM.IoC;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evrelor.ViewModels
{
    public class BaseViewModel : TinyViewModel
    {

        protected readonly ISyncDataService syncService;
        /// <summary>
        /// Read once when the instance is created, so a later reassignment of Settings.CurrentUser
        /// is not reflected here.
        /// </summary>
        protected readonly LoginResponse CurrentUser = Settings.CurrentUser;

        public BaseViewModel()
        {
            syncService = TinyIOC.Container.Resolve<ISyncDataService>();
        }

        public override void OnPushed(NavigationParameters parameters)
        {
            base.OnPushed(parameters);

            // The async lambda is posted to the main thread, so OnPushed returns before the
            // permission check and listener start have finished.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var permitted = await Helpers.LocationHelper.CheckLocationPermission(false);
                if (permitted &&
                    Helpers.LocationHelper.IsGeolocationAvailable(false) && AppSettings.MobileLocationIsActive)
                {
                    await Helpers.LocationHelper.StartListening(TimeSpan.FromMinutes(1), 10);
                }

            });
        }

 

        protected void RegisterMessagingCenter<TSender>(object subscriber, string message, Action<TSender> callback,
         TSender source = null) where TSender : class
        {
            // Removing any earlier subscription first means registering again, for example on a
            // second push, leaves one handler instead of invoking the callback several times.
            MessagingCenter.Unsubscribe<TSender>(subscriber, message);
            MessagingCenter.Subscribe(subscriber, message, callback, source);
        }

        protected void RegisterMessagingCenter<TSender, TArgs>(object subscriber, string message,
        Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            MessagingCenter.Unsubscribe<TSender, TArgs>(subscriber, message);
            MessagingCenter.Subscribe(subscriber, message, callback, source);
        }
    }
}
