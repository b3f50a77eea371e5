using Newtonsoft.Json;
using Evrelor.Models;
using Evrelor.Popup;
using Evrelor.Popup.fastPopup;
using Evrelor.Services;
using Evrelor.ViewModels;
using Plugin.Messaging;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamStorage;
using Plugin.Geolocator;
using FFImageLoading.Transformations;
using Syncfusion.XForms.ImageEditor;
using Xamarin.Forms.Maps;
using Plugin.SimpleAudioPlayer;
using Plugin.Permissions;
using Plugin.LocalNotification;
using Syncfusion.DataSource;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfBarcode.XForms;
using Syncfusion.SfPdfViewer.XForms;
using Evrelor.Popup.demandPopup;


namespace Evrelor.Views.Interventions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
	{
        
    }
}
