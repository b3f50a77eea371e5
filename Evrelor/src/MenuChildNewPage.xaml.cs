/*
 * Shows a submenu page that lists the child items of one parent menu entry, navigates when a child
 * is tapped, and keeps a count badge of unassigned interventions up to date. The constructor binds
 * the child list and then subscribes to MessagingCenter messages. Settings changes rebind the
 * list. A settings change sent by the sync service can also move the root page to the first child.
 * Intervention changes recompute the badge from the local SQLite table.
 */
using System;
using System.Collections.Generic;
using Evrelor.Utils;
using Evrelor.Constants;
using Evrelor.Effects;
using Evrelor.Environment;
using Evrelor.ViewModels.SystemSettings;
using Evrelor.ViewModels.Interventions;
using Rg.Plugins.Popup.Services;
using Evrelor.Models;
using Evrelor.Models.Response;
using Evrelor.Popups;
using Evrelor.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;

namespace Evrelor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuNewChildPage : ContentPage
    {

        /// <summary>
        /// Keeps the parent's child list, so every rebind reuses the same list instance.
        /// </summary>
        List<HomeMenuItem> menuItems;

        MainPage RootPage => Application.Current.MainPage as MainPage;
        /// <summary>
        /// Read once when the page is built, so badge counts keep filtering by this user.
        /// </summary>
        readonly LoginResponse CurrentUser = Settings.CurrentUser;

        public MenuNewChildPage(ParentMenuItem parentItem)
        {
            InitializeComponent();

            menuItems = parentItem.ChildMenuItems;

            title_label.Text = parentItem.Title; 

            title_image.Source = parentItem.Icon;

            try
            {
                InitMenu();
            }
            catch (Exception ex)
            {
            }

            // Fills the badge at once instead of waiting for a change message; the sender argument
            // is not used.
            OnInterventionChanged(null);

            ListViewMenu.ItemTapped += async (sender, e) =>
            {
                if (e.Item == null)
                    return;
                var id = (int)((HomeMenuItem)e.Item).Id;
                MenuUtils.NavigateFromMenu(id);
            }; 
             
            // Removing any earlier subscription by this page first means the handler is registered
            // at most once for this sender type and key.
            MessagingCenter.Unsubscribe<SettingDetailViewModel>(this, MessageKey.SETTINGS_CHANGED);
            MessagingCenter.Subscribe<SettingDetailViewModel>(this, MessageKey.SETTINGS_CHANGED, (sender) =>
            {  
                try
                {
                    InitMenu();
                } 
                catch (Exception ex)
                {
                }

                OnInterventionChanged(null);
            }); 

            MessagingCenter.Unsubscribe<SyncDataService>(this, MessageKey.SETTINGS_CHANGED);
            MessagingCenter.Subscribe<SyncDataService>(this, MessageKey.SETTINGS_CHANGED, (sender) =>
            {
                // Runs on the main thread because it changes the list view and calls navigation.
                Device.BeginInvokeOnMainThread(async () =>
                {  
                    try
                    {
                        InitMenu();
                    }
                    catch (Exception ex)
                    {
                    }


                    // If the page last shown is one of these children, it stays. Otherwise the
                    // first child opens. For example, children with ids 5 and 6 and a lastPage of
                    // 2 lead to navigation to 5.
                    if (menuItems != null && RootPage != null)
                    {
                        foreach (var menu in menuItems)
                        {
                            if ((int)menu.Id == RootPage.lastPage) 
                            { 
                                return;
                            } 
                        }

                        if (menuItems.Count > 0)
                        {
                            await RootPage.NavigateFromMenu((int)menuItems[0].Id);
                        }
                    }
                }); 
            });

            MessagingCenter.Unsubscribe<SyncDataService>(this, MessageKey.INTERVENTION_CHANGED);
            MessagingCenter.Subscribe<SyncDataService>(this, MessageKey.INTERVENTION_CHANGED, OnInterventionChanged);


            MessagingCenter.Unsubscribe<InterventionDetailViewModel>(this, MessageKey.INTERVENTION_CHANGED);
            MessagingCenter.Subscribe<InterventionDetailViewModel>(this, MessageKey.INTERVENTION_CHANGED, OnInterventionChanged);

        }

        void ImageButton_Clicked(object sender, System.EventArgs e)
        {
            MenuUtils.BackToCurrentPage();
        }
         
        public void InitMenu()
        {
            // Setting null first makes the list view reload even though the same list instance is
            // assigned again.
            ListViewMenu.ItemsSource = null;
            ListViewMenu.ItemsSource = menuItems;
        }

        public void OnInterventionChanged(object sender)
        {
            // Uses the bound source, so nothing happens if the list has not been bound.
            var _menu = ListViewMenu.ItemsSource as List<HomeMenuItem>;
            if (_menu != null)
            {
                var item = _menu.Find(m => m.Id == Models.MenuItemType.InterventionsNotAssigned);
                if (item != null)
                {
                    // Counts the user's interventions that are active, never viewed, assigned to
                    // no user (empty app id and server id 0), and linked to a client by either id.
                    var count = App.LocalDb
                                            .Table<Models.Intervention>()
                                            .Count(
                                            i =>
                                            i.UserId == this.CurrentUser.Id
                                            && (i.FkUserAppId.Equals(Guid.Empty) && i.FkUserServerlId == 0)
                                            && (!i.FkClientAppId.Equals(Guid.Empty) || i.FkClientServerId != 0)
                                            && i.IsActif == 1
                                            && i.LastViewDate == null
                                            );

                    if (count > 0 && AppSettings.IsvisibleUnassignIntervention)
                    {
                        // For example, 7 shows "7", 100 shows "100", and 150 shows "100+".
                        item.Badge = count > 100 ? "100+" : count.ToString();
                    }
                    else
                    {
                        item.Badge = null;
                    }
                    // Raised by hand so that the bound cell redraws its badge.
                    item.OnPropertyChanged(nameof(item.Badge));
                }
            }

        }


        void MenuTitleClicked(object sender, System.EventArgs e)
        {
            // Pops the top page of the main page's navigation stack.
            Application.Current.MainPage.Navigation.PopAsync();
        }

    }
}
