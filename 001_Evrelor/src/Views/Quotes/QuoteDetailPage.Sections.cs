using Xamarin.Forms;

namespace Evrelor.Views.Quotes
{
	public partial class QuoteDetailPage : ContentPage
	{
		/// <summary>
		/// One custom field's row for the section's list (.2): the row that CreateUniteTemplate
		/// (.3) builds.
		/// </summary>
		private object CreateUniteLinkItemView()
		{
			return CreateUniteTemplate().CreateContent();
		}
	}
}
