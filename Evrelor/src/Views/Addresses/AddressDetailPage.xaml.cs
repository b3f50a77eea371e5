/*
 * Builds the page from compiled XAML, then removes the toolbar items declared there whose
 * IsVisible is false.
 */
using Evrelor.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Addresses {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressDetailPage : ContentPage {
        public AddressDetailPage() {
            InitializeComponent();

            // Hidden items are collected first and removed in a second loop, because changing
            // ToolbarItems during enumeration throws.
            var toBeDeleted = new List<ToolbarItem>();
            foreach (var item in ToolbarItems) {
                // Each toolbar item must be a HideableToolbarItem, or this cast throws.
                if (!((HideableToolbarItem)item).IsVisible) {
                    toBeDeleted.Add(item);
                }
            }
            foreach (var item in toBeDeleted) {
                if (!((HideableToolbarItem)item).IsVisible) {
                    ToolbarItems.Remove(item);
                }
            }
        }
    }
}
