using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Evrelor.Helpers
{
    /// <summary>
    /// Reads a barcode or QR code with the camera.
    /// </summary>
    public class BarcodeHelper
    {
        public static BarcodeHelper Instance { get; } = new BarcodeHelper();

        /// <summary>
        /// Shows the scanner page over the app until it reads a code, then closes it: the code's
        /// text, or null when the user leaves the scanner first.
        /// </summary>
        public async Task<string> ScanGeneralBarcode(bool showFlashButton = true)
        {
            var scanned = new TaskCompletionSource<string>();
            var scanPage = new ZXingScannerPage
            {
                DefaultOverlayShowFlashButton = showFlashButton
            };
            scanPage.OnScanResult += result =>
            {
                // One code is enough: the scanner stops before the page closes.
                scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    scanned.TrySetResult(result?.Text);
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                });
            };
            scanPage.Disappearing += (sender, e) => scanned.TrySetResult(null);
            await Application.Current.MainPage.Navigation.PushModalAsync(scanPage);
            return await scanned.Task;
        }
    }
}
