using Microsoft.AppCenter.Analytics;
using Evrelor.Classes;
using Evrelor.Database.RelationsDAO;
using Evrelor.Extensions;
using Evrelor.Localization;
using Evrelor.Managers;
using Evrelor.Models;
using Evrelor.Utilities;
using Evrelor.Views.Equipments.Components;
using Evrelor.Views.Interventions;
using Evrelor.Views.Interventions.Components;
using Plugin.Geolocator.Abstractions;
using Plugin.Messaging;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
    public partial class EquipmentDetailPage : ContentPage
    {
    }
}
