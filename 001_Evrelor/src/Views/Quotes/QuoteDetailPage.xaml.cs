using System.Collections.Generic;
using Evrelor.Controls;
using Evrelor.Converters;
using Evrelor.Models;
using Evrelor.Properties;
using Evrelor.Web.RestServices;
using TinyMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Quotes
{
	[XamlFilePath("Views\\Quotes\\QuoteDetailPage.xaml")]
	public partial class QuoteDetailPage : ContentPage
	{
		public QuoteDetailPage()
		{
			// The toolbar items come from the XAML, so this must run before filtering.
			InitializeComponent();
			// Hidden items are gathered first because removing from ToolbarItems while enumerating
			// it would throw.
			var itemTodelete = new List<ToolbarItem>();
			foreach (var item in ToolbarItems) {
				// Every toolbar item must be a HideableToolbarItem, or this cast throws.
				if (!((HideableToolbarItem)item).IsVisible) {
					itemTodelete.Add(item);
				}
			}
			foreach (var item in itemTodelete) {
				if (!((HideableToolbarItem)item).IsVisible) {
					ToolbarItems.Remove(item);
				}
			}
        }
	}
}
