// Stand-in for ZXing.Net.Mobile.Forms (not served here): only the members Evrelor calls. The scanner
// page's camera is the launcher: its screen command "scan <text>" is the code the camera reads, handed
// to the page as a QR code result (ZXing.Net's Result, as the real scanner gives).
using System.Text;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    /// <summary>
    /// A full-screen scanner: it scans while it is shown, and raises OnScanResult for each code read
    /// while IsScanning. Its overlay has the flash button when DefaultOverlayShowFlashButton.
    /// </summary>
    public class ZXingScannerPage : ContentPage
    {
        readonly Button flashButton = new Button { Text = "Flash" };

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public bool DefaultOverlayShowFlashButton { get; set; }

        /// <summary>
        /// The camera's light, switched by the overlay's flash button.
        /// </summary>
        public bool IsTorchOn { get; private set; }

        public ZXingScannerPage()
        {
            flashButton.Clicked += (sender, e) => IsTorchOn = !IsTorchOn;
            Content = new StackLayout { Children = { flashButton } };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            flashButton.IsVisible = DefaultOverlayShowFlashButton;
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }

        /// <summary>
        /// The camera reads a code with this text; false when the page is not scanning.
        /// </summary>
        public bool Read(string text)
        {
            if (!IsScanning)
            {
                return false;
            }
            OnScanResult?.Invoke(new Result(text, Encoding.UTF8.GetBytes(text), new ResultPoint[0], BarcodeFormat.QR_CODE));
            return true;
        }
    }
}
