/*
 * Warns before leaving a quote-editing page without saving. The custom back action and the
 * overridden back-button handler show the same localized dialog, and both pop the page only on
 * "yes". The constructor also keeps the list's auto-scroller from scrolling outside and gives it
 * no margin.
 */
using Newtonsoft.Json;
using Evrelor.Models;
using Evrelor.ViewModels.Quotes;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewQuotePage : Xamarin.Forms.Controls.ExtendContentPage
    {
        public NewQuotePage()
        {
            InitializeComponent();
            listview.AutoScroller.AllowOutsideScroll = false;
            listview.AutoScroller.ScrollMargin = 0;
            // The flag is read once, in the constructor, so setting it later adds no custom back
            // action.
            if (this.EnableBackButtonOverride)
            {
                this.CustomBackButtonAction = async () =>
                {
                    var result = await DisplayAlert(TranslateExtension.GetValue("message_title_warning", null), TranslateExtension.GetValue("confirm_leave_edit_without_save", null), TranslateExtension.GetValue("yes", null), TranslateExtension.GetValue("no", null));
                    if (result)
                    {
                        await Navigation.PopAsync();
                    }
                };
            }

        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert(TranslateExtension.GetValue("message_title_warning", null), TranslateExtension.GetValue("confirm_leave_edit_without_save", null), TranslateExtension.GetValue("yes", null), TranslateExtension.GetValue("no", null));
                if (result)
                {
                    await Navigation.PopAsync();
                }
            });
            // Returning true cancels the default back navigation. The dialog answer only arrives
            // after this method returns, so leaving happens through PopAsync alone.
            return true;
        }
    }
}
