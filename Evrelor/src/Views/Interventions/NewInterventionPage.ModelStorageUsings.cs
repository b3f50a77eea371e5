using TinyMvvm;
using Evrelor.Helpers;
using Evrelor.Model;
using Evrelor.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;
using XamStorage;
using XamStorage.FileSystem;

namespace Evrelor.Views.Interventions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class NewInterventionPage : ExtendContentPage
	{
	}
}
