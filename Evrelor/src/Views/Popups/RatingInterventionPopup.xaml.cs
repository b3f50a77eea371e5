/*
 * Popup page for editing a Ratings object: the constructor loads its comment and score into the
 * editor and rating bar, Save writes them back and passes the object to OnSaveButton subscribers,
 * Cancel pops the popup, and closing raises OnDisapepearing.
 */
using Rg.Plugins.Popup.Services;
using System;
using Evrelor.Models;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingInterventionPopup : PopupPage
    {
        public event EventHandler OnSaveButton;
        public event EventHandler OnDisapepearing;
        public Models.Ratings Rating = new Ratings();

        public RatingInterventionPopup(Ratings rating)
        {
            InitializeComponent();

            Rating = rating;
            CommentEditor.Text = Rating.Comment;
            ratingBar.Rating = Rating.Rating;

            //to change color of the save btn
            ratingBar.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName.Equals("Rating"))
                {
                    // Enables the save button once the score rises above zero; nothing here
                    // disables it again.
                    if (ratingBar.Rating > 0)
                    {
                        SaveBtn.IsEnabled = true;
                        SaveBtn.BackgroundColor = Color.FromHex("#2196F3");
                    }
                }
            };
        }

        private void Save_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            Rating.Comment = CommentEditor.Text;
            Rating.Rating = ratingBar.Rating;
            // Subscribers get the updated Rating as sender; Save does not close the popup itself.
            OnSaveButton?.Invoke(Rating, e);
            (sender as View).IsEnabled = true;
        }

        async void Cancel_Button_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;
            await PopupNavigation.Instance.PopAsync();
            (sender as View).IsEnabled = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Raised with null sender and arguments on any close.
            OnDisapepearing?.Invoke(null, null);
        }
    }
}
