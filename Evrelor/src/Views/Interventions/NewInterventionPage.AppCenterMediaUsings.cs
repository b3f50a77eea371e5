using Microsoft.AppCenter.Analytics;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Messaging;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.Resources;
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;
using Syncfusion.SfSchedule.XForms;
using Rg.Plugins.Popup.Extensions;
using Evrelor.Components.Assets;
using Evrelor.LocalDataSource;
using Evrelor.Services;
using System.Net.Http;
using Xamarin.Essentials;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewInterventionPage : ExtendContentPage
    {
    }
}
