/*
 * Records a rating vote and sends the user to a store review page when the vote is five stars, or
 * to a web page otherwise, picked by platform. Both buttons close the popup through the
 * IPopupService resolved from DependencyService.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evrelor.Helpers;
using Evrelor.IServices;

namespace Evrelor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingPopup : ContentView
    {
        public RatingPopup()
        {
            InitializeComponent();
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // A vote, whatever its stars, ends the prompts (App.AskForRating).
            Settings.IsRated = true;
            try
            {
                // Only exactly five stars reach the store; any other value, such as 4, opens the
                // web page instead.
                if (ratingBar.Rating == 5)
                {
                    Uri uri;

                    // Any platform other than "Android" takes the App Store branch.
                    if (Device.RuntimePlatform == "Android")
                    {
                        uri = new Uri("https://play.google.com/store/apps/details?id=" + AppInfo.PackageName);
                        // When no handler can open the link, nothing opens and the popup still
                        // closes.
                        var supported = await Launcher.CanOpenAsync(uri);
                        if (supported) await Launcher.OpenAsync(uri);
                    }
                    else
                    {
                        uri = new Uri("itms-apps://itunes.apple.com/app/YOUR_APP_STORE_ID?action=write-review");
                        var supported = await Launcher.CanOpenAsync(uri);
                        if (supported) await Launcher.OpenAsync(uri);
                    }
                }
                else
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        Uri uri = new Uri("http://fr.ratingapp.example/app/rating_android.php");
                        var supported = await Launcher.CanOpenAsync(uri);
                        if (supported) await Launcher.OpenAsync(uri);
                    }
                    else
                    {
                        Uri uri = new Uri("http://fr.ratingapp.example/app/rating_ios.php");
                        var supported = await Launcher.CanOpenAsync(uri);
                        if (supported) await Launcher.OpenAsync(uri);
                    }
                }
            }
            catch (Exception ex)
            {
                // Launch failures are logged and swallowed, so control still reaches the hide call
                // below.
                StorageHelper.SaveLogToDevice("CRASH RatingPopup:" + ex.StackTrace);
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }

            // Runs whether or not a page opened.
            DependencyService.Get<IPopupService>().HideContent();
        }

        void Later_Button_Clicked(object sender, EventArgs e)
        {
            // Leaves Settings.IsRated untouched, unlike a vote.
            DependencyService.Get<IPopupService>().HideContent();
        }
    }
}
