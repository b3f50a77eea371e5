using Evrelor.Controls;
using Evrelor.Converters;
using Evrelor.Helpers;
using Evrelor.Helpers.Http;
using Evrelor.Helpers.Http.Methods;
using Evrelor.Localization;
using Evrelor.Models;
using Evrelor.Services;
using Evrelor.ViewModels.Interventions;
using Plugin.Messaging;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.SfPdfViewer.XForms;
using TinyMVVM.Command;
using TinyMVVM.Exceptions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
    }
}
