/*
 * Declares the compiled-XAML page NewInterventionPage on top of ExtendContentPage; its constructor
 * only builds the page's markup-defined controls.
 */
using FFImageLoading.Forms;
using Evrelor.Helpers;
using Evrelor.Models.Base;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using TinyMVVM.Xamarin;
using TinyMVVM.Xamarin.Mvvm.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewInterventionPage : ExtendContentPage
    {
        public NewInterventionPage()
        {
            // Builds the controls declared in XAML; any named element fields stay null until this
            // call has run.
            InitializeComponent();
        }
    }
}
