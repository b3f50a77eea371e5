namespace Evrelor.Views.Interventions {
    using System.Runtime.CompilerServices;
    using Microsoft.AppCenter.Crashes;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using Acr.UserDialogs;
    using Models;
    using Rg.Plugins.Popup.Contracts;
    using Rg.Plugins.Popup.Services;
    using Syncfusion.SfListView.XForms;
    using Syncfusion.SfSchedule.XForms;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Essentials;
    using Interfaces;
    using ZXing.Rendering;
    
    
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\Interventions\\NewInterventionPage.xaml")]
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage {
        
    }
}
