using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Popups
{
    /// <summary>
    /// Popup to open the gallery or the camera
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LibraryPopup : PopupPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryPopup"/> class.
        /// </summary>
        public LibraryPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Occurs when camera button is clicked.
        /// </summary>
        public event EventHandler OnPhotoButton;
        /// <summary>
        /// Occurs when library button is clicked.
        /// </summary>
        public event EventHandler OnLibraryButton;
        /// <summary>
        /// Occurs when library popup is disappearing
        /// </summary>
        public event EventHandler OnDisapepearing;

        #region Methods
        /// <summary>
        /// Handles the Photo button click.
        /// </summary>
        /// <param name="sender">Instance that calls the method.</param>
        /// <param name="e">Event related.</param>
        private void PhotoButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // The sender is always one of the two XAML buttons, so the cast holds. The button
            // stays disabled only while handlers run synchronously; an async handler finds it
            // re-enabled at its first await.
            OnPhotoButton?.Invoke(sender, e);
            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Handles the Library button click.
        /// </summary>
        /// <param name="sender">Instance that calls the method.</param>
        /// <param name="e">Event related.</param>
        private void LibraryButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // Same disabling rule as the photo button.
            OnLibraryButton?.Invoke(sender, e);
            (sender as View).IsEnabled = true;
        }

        /// <summary>
        /// Method called when the library popup disappear
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Raised after the base call with a null sender and null args, so subscribers must not
            // read either.
            OnDisapepearing?.Invoke(null, null);
        }
        #endregion
    }
}
