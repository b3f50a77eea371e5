/*
 * Lets the user reorder home menu items by dragging them in a list view, and mirrors each drop
 * into the backing list. Saving numbers each item's Order by its position, stores the list in
 * Settings.MenuItems, broadcasts a settings-changed message and shows a translated confirmation.
 */
using Evrelor.Models;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using Evrelor.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.SystemSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuOrderingPage : ContentPage
    {
        /// <summary>
        /// Read once when the page is created, and the list view is bound to this instance.
        /// </summary>
        List<HomeMenuItem> list= Settings.MenuItems;
        public MenuOrderingPage()
        {
            InitializeComponent();
            listView.ItemsSource = list;
            listView.ItemDragging += ListView_ItemDragging;
        }

        void OnSaveClicked(object sender, EventArgs e)
        {
            for(int i=0;i<list.Count;i++)
            {
                // Order is the zero-based position, so the third item gets 2.
                list[i].Order = i;
            }
            Settings.MenuItems = list;
            MessagingCenter.Send(this, MessageKey.SETTINGS_CHANGED);
            Application.Current.MainPage.DisplayAlert(Xamarin.Forms.Extensions.TranslateExtension.GetValue("alert_title_messages"),
                Xamarin.Forms.Extensions.TranslateExtension.GetValue("body_change_menu_order_success_messages"),
                Xamarin.Forms.Extensions.TranslateExtension.GetValue("alert_message_ok"));
        }
        #region ListView
        private void ListView_ItemDragging(object sender, ItemDraggingEventArgs e)
        {
            if (e.Action == DragAction.Drop)
            {
                if (e.NewIndex == e.OldIndex)
                    return;

                // Removing at OldIndex and then inserting at NewIndex moves the dropped item
                // within the bound list.
                list.RemoveAt(e.OldIndex);
                list.Insert(e.NewIndex, e.ItemData as HomeMenuItem);
            }
        }
        #endregion
    }
}
