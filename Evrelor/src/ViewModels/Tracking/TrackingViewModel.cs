/*
 * The bound list is loaded from ITrackingService on init and reloaded in full after each sync,
 * scan or manual entry. A scan and a manual pick both end in AddTracking with a category and a
 * code string, so both kinds of entry are stored the same way. Delete removes the row from the
 * service and from the bound collection without reloading. Only the sync goes through the server;
 * everything else works on the service directly.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Tracking
{
    /// <summary>
    /// The clock-ins (menu id 12): the user's clock-ins, latest first, grey until the sync sent
    /// them. A scanned QR code holding a tracking category's code, or a category picked by hand,
    /// adds one; a row's delete removes it; the sync button sends and fetches them.
    /// </summary>
    public class TrackingViewModel : BaseViewModel
    {
        private readonly ITrackingService trackingService;

        private ObservableCollection<Models.Tracking> listTracking = new ObservableCollection<Models.Tracking>();
        public ObservableCollection<Models.Tracking> ListTracking
        {
            get => listTracking;
            set => SetProperty(ref listTracking, value);
        }

        public ICommand GetSyncCommand { get; set; }
        public ICommand ScanTrackingCommand { get; set; }
        public ICommand ManualTrackingCommand { get; set; }
        public ICommand DeleteTracking { get; set; }

        public TrackingViewModel(ITrackingService trackingService)
        {
            this.trackingService = trackingService;
            // A plain Command is used here because GetSync starts the sync and returns at once;
            // the list is refreshed later through the completion callback.
            GetSyncCommand = new Command(GetSync);
            ScanTrackingCommand = new AwaitCommand(ScanTracking);
            ManualTrackingCommand = new AwaitCommand(ManualTracking);
            DeleteTracking = new Command<Models.Tracking>(OnDeleteTracking);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            GetTrackings();
        }

        private void GetTrackings()
        {
            // The whole collection is replaced, so the row order is exactly what GetTrackings
            // returns for this user.
            ListTracking = trackingService.GetTrackings(CurrentUser.Id).ToObservableCollection();
        }

        private void GetSync(object sender)
        {
            // GetTrackings is passed as the completion callback, so the list is refreshed after
            // the sync finishes rather than when the button is tapped.
            syncService.SyncFromServer(syncType: Common.SyncType.Tracking,
                onSyncComplete: GetTrackings,
                onErrorHandler: null);
        }

        private async void ScanTracking(object sender, TaskCompletionSource<bool> tcs)
        {
            // Released at once: the camera screen may stay open a long time.
            tcs.TrySetResult(true);
            // If camera permission is refused, the method returns with no message and stores
            // nothing.
            if (!await CameraHelper.CheckCameraPermission())
            {
                return;
            }
            var code = await BarcodeHelper.Instance.ScanGeneralBarcode(false);
            if (string.IsNullOrWhiteSpace(code))
            {
                return;
            }
            // A null result means the scanned text is not the code of any tracking category. The
            // user is alerted and nothing is stored.
            var category = trackingService.FindCategory(code);
            if (category == null)
            {
                await CoreMethods.DisplayAlert(TranslateExtension.GetValue("page_title_tracking"),
                    TranslateExtension.GetValue("warning_when_scan_invalid_qr"),
                    TranslateExtension.GetValue("alert_message_ok"));
                return;
            }
            // The raw scanned text is stored as the code, not the category's own value.
            trackingService.AddTracking(category, code, CurrentUser.Id);
            GetTrackings();
        }

        /// <summary>
        /// Without the camera: the user picks the category, as if its code was scanned.
        /// </summary>
        private async void ManualTracking(object sender, TaskCompletionSource<bool> tcs)
        {
            tcs.TrySetResult(true);
            // The sheet returns the title of the tapped button, or the cancel text. The cancel
            // text matches no category unless a category has that exact title.
            var categories = trackingService.GetCategories();
            var title = await CurrentPage.DisplayActionSheet(TranslateExtension.GetValue("page_title_tracking"),
                TranslateExtension.GetValue("text_cancel"), null, categories.Select(c => c.Title).ToArray());
            // The match is by Title, so if two categories share a title, the first one in
            // GetCategories order is used.
            var category = categories.FirstOrDefault(c => c.Title == title);
            if (category != null)
            {
                // Code is turned into a string so that a manual entry carries the same kind of
                // code as a scanned one.
                trackingService.AddTracking(category, category.Code.ToString(), CurrentUser.Id);
                GetTrackings();
            }
        }

        private void OnDeleteTracking(Models.Tracking tracking)
        {
            if (tracking != null)
            {
                trackingService.DeleteTracking(tracking);
                // The row is removed from the bound list directly instead of reloading, which
                // keeps the current order and scroll position.
                ListTracking.Remove(tracking);
            }
        }
    }
}
