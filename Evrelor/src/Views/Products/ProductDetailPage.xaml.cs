/*
 * Builds the product detail page, then removes each toolbar item whose IsVisible is false; every
 * toolbar item must be a HideableToolbarItem, or the cast throws.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Controls;

using TinyMvvm;

namespace Evrelor.Views.Products
{
    public partial class ProductDetailPage : ContentPage
    {
        public ProductDetailPage()
        {

            InitializeComponent();

            // Hidden items are collected first because removing from ToolbarItems while
            // enumerating it would break the loop.
            var toolbarItemsToHide = new List<ToolbarItem>();
            foreach (var item in ToolbarItems)
                if (((HideableToolbarItem)item).IsVisible == false)
                    toolbarItemsToHide.Add(item);

            foreach (var item in toolbarItemsToHide)
                if (((HideableToolbarItem)item).IsVisible == false)
                    ToolbarItems.Remove(item);
        }
    }
}
