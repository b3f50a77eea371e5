/*
 * Toolbar item that can be hidden through a binding on IsVisible. A change adds the item to its
 * parent page's ToolbarItems, or removes it from them, on the main thread.
 */
using System;

namespace Xamarin.Forms.Controls
{
    public class HideableToolbarItem:ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(
                               propertyName: "IsVisible",
                               returnType: typeof(bool),
                               declaringType: typeof(HideableToolbarItem),
                               defaultValue: true, defaultBindingMode: BindingMode.TwoWay,
                               propertyChanged: OnIsVisibleChanged
                               );

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        private static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
			 var item = bindable as HideableToolbarItem;
			 // With no parent there is no toolbar list to change, so a value set before the item
			 // is attached to a page has no effect at that time.
			 if (item == null || item.Parent == null) return;

			// The parent is cast directly, so an item whose parent is not a ContentPage throws
			// InvalidCastException here.
			var toolbarItems = ((ContentPage)item.Parent).ToolbarItems;

			if ((bool)newvalue)
				Device.BeginInvokeOnMainThread(() => { if (item.IsVisible && !toolbarItems.Contains(item)) toolbarItems.Add(item); });
			else
				Device.BeginInvokeOnMainThread(() => { if (!item.IsVisible && toolbarItems.Contains(item)) toolbarItems.Remove(item); });          
        }
    }
}
