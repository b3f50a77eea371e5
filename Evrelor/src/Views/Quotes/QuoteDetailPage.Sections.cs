using Xamarin.Forms;

namespace Evrelor.Views.Quotes
{
	public partial class QuoteDetailPage : ContentPage
	{
		/// <summary>
		/// One custom field's row for the section's list (QuoteDetailPage.UnitsSection.cs): the row that
		/// CreateUniteTemplate (QuoteDetailPage.UnitRow.cs) builds.
		/// </summary>
		private object CreateUniteLinkItemView()
		{
			return CreateUniteTemplate().CreateContent();
		}
	}
}
