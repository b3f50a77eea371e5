/*
 * Sets up the page with a localized title and sends the hardware back button through PopButton
 * instead of the default navigation pop.
 */
using Evrelor.Views.Comments;
using Evrelor.Views.HistoricEntries;
using Evrelor.Views.PartsOrOperations;
using Evrelor.Views.PartsOrOperations.NewOrEdit;
using Evrelor.Views.Photos;
using Plugin.Messaging;
using TinyMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewInterventionPage
    {
        public NewInterventionPage()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so this translated title replaces any title the
            // XAML markup sets.
            Title = (string)TranslateExtension.GetValueFromKey("text_new");
        }

        protected override bool OnBackButtonPressed()
        {
            PopButton();
            // Returning true marks the back press as handled, so Xamarin.Forms skips its own pop
            // and only PopButton acts.
            return true;
        }
    }
}
