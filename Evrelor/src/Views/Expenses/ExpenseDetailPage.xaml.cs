/*
 * Builds the expense detail page from compiled XAML, then removes each toolbar item whose
 * IsVisible flag is false.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

using Evrelor.ViewModels.Expenses;
using Evrelor.Models;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Essentials;
using Evrelor.Helpers;

namespace Evrelor.Views.Expenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseDetailPage : ContentPage
    {
        public ExpenseDetailPage()
        {
            InitializeComponent();
            // Hidden items are collected first and removed in a second loop, since removing during
            // the foreach would invalidate its enumerator.
            List<ToolbarItem> tobeRemoved = new List<ToolbarItem>();
            foreach (ToolbarItem item in this.ToolbarItems)
            {
                // Every toolbar item must be a HideableToolbarItem, or this cast throws.
                if (!((HideableToolbarItem)item).IsVisible)
                {
                    tobeRemoved.Add(item);
                }
            }
            foreach (ToolbarItem item in tobeRemoved)
            {
                if (!((HideableToolbarItem)item).IsVisible)
                {
                    this.ToolbarItems.Remove( item);
                }
            }
        }
    }
}
