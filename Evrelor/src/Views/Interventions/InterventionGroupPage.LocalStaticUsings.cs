using System.Runtime.CompilerServices;
using TinyMvvm;
using Evrelor.Model;
using Evrelor.Model.DAL;
using Evrelor.Constants;
using Evrelor.Localization;
using Evrelor.Util;
using Evrelor.ViewModels.Interventions;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LocalStatic = Evrelor.Model.DAL.LocalStatic;
using static Evrelor.Model.DAL.LocalStatic;
using Lang = Evrelor.Localization.Resources;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionGroupPage : ContentPage
    {
    }
}
