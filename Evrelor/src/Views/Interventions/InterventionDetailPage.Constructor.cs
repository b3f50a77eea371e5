/*
 * Fills the intervention detail page's sections once its XAML has loaded, giving each section view
 * its header and content templates. Some templates come from builder methods and others from
 * template objects that are handed this page, and the Edit button passes the click on to the view
 * model.
 */
using System;
using Evrelor.ViewModels.Interventions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InterventionDetailPage : ContentPage
	{
		/// <summary>
		/// Loads the XAML, then gives each section the templates its pieces build (XAML cannot
		/// call them); the HasDataConverter resource comes from App.xaml.
		/// </summary>
		public InterventionDetailPage()
		{
			// This must run first, because the named section fields stay null until the XAML
			// creates them.
			InitializeComponent();
			categoryView.HeaderTemplate = new DataTemplate(CreateCategoryHeaderView);
			categoryView.ContentTemplate = new DataTemplate(LoadCategoryTemplate);
			// This section takes one built view as its Content rather than a template, so
			// CreateContent runs a single time, here.
			interventionCategoryView.Content = (View)CreateInterventionCategoryTemplate().CreateContent();
			unitesView.HeaderTemplate = CreateFurtherInformationsHeaderTemplate();
			vehicleView.HeaderTemplate = CreateVehicleHeaderTemplate();
			vehicleView.ContentTemplate = CreateVehicleLinksTemplate();
			equipmentsView.HeaderTemplate = CreateEquipmentsHeaderTemplate();
			equipmentsView.ContentTemplate = new DataTemplate(LoadLinkedEquipmentsTemplate);
			productsView.ContentTemplate = CreateLinkProductsTemplate();
			issueView.HeaderTemplate = IssueHeaderTemplate;
			issueView.ContentTemplate = CreateIssuesTemplate();
			// Each template object gets this page in parentValues before its LoadDataTemplate
			// method is used as the template's factory.
			cerfaView.HeaderTemplate = new DataTemplate(new CerfaHeaderTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
			cerfaView.ContentTemplate = CreateCerfa15497Template();
			cerfa1301View.HeaderTemplate = CreateCerfa1301HeaderTemplate();
			// Unlike the other template objects, this one also gets the page as root.
			cerfa1301View.ContentTemplate = new DataTemplate(new Cerfa1301Template { parentValues = new object[] { this }, root = this }.LoadDataTemplate);
			historyView.ContentTemplate = new DataTemplate(new ActionsTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
		}

		/// <summary>
		/// Nothing happens when the BindingContext is null or is not an
		/// InterventionDetailViewModel.
		/// </summary>
		void Edit_Clicked(object sender, EventArgs e)
		{
			(BindingContext as InterventionDetailViewModel)?.Edit();
		}
	}
}
