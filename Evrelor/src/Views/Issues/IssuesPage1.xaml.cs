/*
 * Tabbed page whose tabs and layout come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IssuesPage1 : TabbedPage
	{
		public IssuesPage1 ()
		{
			InitializeComponent ();
		}
	}
}
