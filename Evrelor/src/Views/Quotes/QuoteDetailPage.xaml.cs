/*
 * Sets up the quote page after its XAML loads, attaching code-built templates and dropping toolbar
 * items whose IsVisible is false.
 */
using System.Collections.Generic;
using Evrelor.Models;
using TinyMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Quotes
{
	public partial class QuoteDetailPage : ContentPage
	{
		public QuoteDetailPage()
		{
			InitializeComponent();
			// The pieces build the custom fields' section and the file tiles (XAML cannot call them).
			unitesView.HeaderTemplate = CreateUnitesHeaderTemplate();
			unitesView.ContentTemplate = CreateUnitesContentTemplate();
			mediaView.ItemTemplate = CreateMediaTemplate();
			// Hidden items are collected first and removed in a second loop, because removing from
			// ToolbarItems while enumerating it would throw.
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
