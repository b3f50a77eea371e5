/*
 * Builds the app's side menu from feature flags and role permissions, applies the user's saved
 * ordering, and keeps a count badge on the unassigned-interventions entry. The constructor builds
 * the menu once. It then subscribes to messages so that settings changes, a saved menu order or a
 * sync rebuild the menu, and intervention changes refresh the badge. InitMenu replaces both the
 * menuItems field and the ListView's source. OnInterventionChanged reads the entries back from
 * that source, so it only has something to update after InitMenu has set it. Tapping an entry
 * hands its numeric id to MenuUtils for navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.Models.Response;
using Evrelor.Services;
using Evrelor.ViewModels.Interventions;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuNewPage : ContentPage
    {
        /// <summary>
        /// The menu last built by InitMenu; the sync handler reads it to check whether the page
        /// last shown still has an entry.
        /// </summary>
        List<HomeMenuItem> menuItems;
        /// <summary>
        /// Read from Settings once, when the page is created; the badge query filters interventions
        /// by this user's Id, so a later change to Settings.CurrentUser is not seen here.
        /// </summary>
        readonly LoginResponse CurrentUser = Settings.CurrentUser;

        public MenuNewPage()
        {
            InitializeComponent();

            lblUserAccount.Text = Settings.CurrentAccount;

            lblUserName.Text = Settings.CurrentUser?.FullName;

            // A failure while building the menu is written to the device log instead of escaping
            // the constructor, so creating the page does not fail.
            try
            {
                InitMenu();
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH MenuNewPage:" + ex.StackTrace);
            }

            // Sets the initial badge; the sender argument is unused, so null is passed.
            OnInterventionChanged(null);

            ListViewMenu.ItemTapped += async (sender, e) =>
            {
                // Taps that carry no item are ignored.
                if (e.Item == null)
                    return;

                // The MenuItemType id is passed on as an int, the form MenuUtils.NavigateFromMenu
                // takes.
                var id = (int)((HomeMenuItem)e.Item).Id;

                MenuUtils.NavigateFromMenu(id);
            };

            // Unsubscribing before subscribing keeps at most one handler per sender type and
            // message for this page. Without it, building the page again could rebuild the menu
            // once per stale subscription.
            // A changed setting and a saved menu order both rebuild the menu.
            Action<object> rebuildMenu = (sender) =>
            {
                try
                {
                    InitMenu();
                }
                catch (Exception ex)
                {
                    StorageHelper.SaveLogToDevice("CRASH MenuNewPage:" + ex.StackTrace);
                }

                OnInterventionChanged(null);
            };
            MessagingCenter.Unsubscribe<ViewModels.SystemSettings.SettingDetailViewModel>(this, MessageKey.SETTINGS_CHANGED);
            MessagingCenter.Subscribe<ViewModels.SystemSettings.SettingDetailViewModel>(this, MessageKey.SETTINGS_CHANGED, rebuildMenu);

            MessagingCenter.Unsubscribe<Views.SystemSettings.MenuOrderingPage>(this, MessageKey.SETTINGS_CHANGED);
            MessagingCenter.Subscribe<Views.SystemSettings.MenuOrderingPage>(this, MessageKey.SETTINGS_CHANGED, rebuildMenu);

            MessagingCenter.Unsubscribe<SyncDataService>(this, MessageKey.SETTINGS_CHANGED);
            MessagingCenter.Subscribe<SyncDataService>(this, MessageKey.SETTINGS_CHANGED, async (sender) =>
            {
                // Unlike the two handlers above, this one runs its work on the UI thread, since it
                // replaces ListViewMenu.ItemsSource and may navigate.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        InitMenu();
                    }
                    catch (Exception ex)
                    {
                        StorageHelper.SaveLogToDevice("CRASH MenuNewPage:" + ex.StackTrace);
                    }

                    OnInterventionChanged(null);

                    // After a sync the page last shown may no longer have an entry, for example
                    // when a module was turned off. If its id is still in the rebuilt menu nothing
                    // more happens; otherwise the user is sent to the first entry. An empty menu
                    // leads to no navigation.
                    if (menuItems != null)
                    {
                        foreach (var item in menuItems)
                        {
                            if ((int)item.Id == MenuUtils.lastPageId)
                            {
                                return;
                            }
                        }

                        if (menuItems.Count > 0)
                        {
                            MenuUtils.NavigateFromMenu((int)menuItems[0].Id);
                        }
                    }
                });
            });

            MessagingCenter.Unsubscribe<SyncDataService>(this, MessageKey.INTERVENTION_CHANGED);
            // Both the sync service and the intervention detail screen can change which
            // interventions are unassigned, so a message from either recounts the badge without
            // rebuilding the menu.
            MessagingCenter.Subscribe<SyncDataService>(this, MessageKey.INTERVENTION_CHANGED, OnInterventionChanged);

            MessagingCenter.Unsubscribe<InterventionDetailViewModel>(this, MessageKey.INTERVENTION_CHANGED);
            MessagingCenter.Subscribe<InterventionDetailViewModel>(this, MessageKey.INTERVENTION_CHANGED, OnInterventionChanged);
        }

        void ImageButton_Clicked(object sender, EventArgs e)
        {
            // Returns to the page that was showing, without choosing a new menu entry.
            MenuUtils.BackToCurrentPage();
        }

        /// <summary>
        /// Rebuilds the menu from scratch on each call. Entries are added in a fixed default order,
        /// gated by AppSettings flags and, for custom roles, by per-module permissions; the saved
        /// order is then applied. Each call replaces both menuItems and the ListView's source.
        /// </summary>
        public void InitMenu()
        {
            menuItems = new List<HomeMenuItem>();

            // In pointage mode this whole block is skipped, so only expense, tracking, about and
            // log-out can appear.
            if (!AppSettings.IsPointage)
            {
                // The !IsCustomRole || permission pattern recurs below: built-in roles pass, while
                // a custom role needs the matching permission.
                if (!AppSettings.IsCustomRole || AppSettings.UserHasPermissionOnIntervention)
                {
                    // This if has no braces and is followed by a blank line; its body is just the
                    // Add that follows.
                    if (AppSettings.InterventionIsActive)

                        menuItems.Add(new HomeMenuItem
                        {
                            Id = MenuItemType.Interventions,
                            Title = Settings.Terminology.GetInterventionName,
                            Icon = "menu_interventions.png"
                        });
                }

                // Unassigned interventions show for admins and moderators, or for anyone when
                // MenuShowNonAssignedIntervention is set. OnInterventionChanged later finds this
                // entry by its id to set its badge.
                if (AppSettings.IsAdmin || AppSettings.IsModerator || AppSettings.MenuShowNonAssignedIntervention)
                {
                    if (AppSettings.InterventionIsActive)

                        menuItems.Add(new HomeMenuItem
                        {
                            Id = MenuItemType.InterventionsNotAssigned,
                            Title = String.Format(TranslateExtension.GetValue("home_menu_title_interventions_not_assigned", null), Settings.Terminology.GetInterventionName),
                            Icon = "menu_non_assignee.png"
                        });
                }

                if (!AppSettings.IsCustomRole || AppSettings.UserHasPermissionOnIntervention)
                {
                    if (AppSettings.InterventionIsActive)

                        menuItems.Add(new HomeMenuItem
                        {
                            Id = MenuItemType.Calendar,
                            Title = TranslateExtension.GetValue("home_menu_title_calendar", null),
                            Icon = "menu_calendar.png"
                        });
                }

                if (AppSettings.IssueIsActive)
                {
                    if (!AppSettings.IsCustomRole || AppSettings.UserHasPermissionOnIssue)
                    {
                        menuItems.Add(new HomeMenuItem
                        {
                            Id = MenuItemType.Issue,
                            Title = Settings.Terminology.GetIssueName,
                            Icon = "menu_tickets.png"
                        });
                    }
                }

                // Quote and invoice are limited to admin, moderator and custom roles, so a plain
                // user never sees them.
                if (AppSettings.IsAdmin || AppSettings.IsModerator || AppSettings.IsCustomRole)
                {
                    if (AppSettings.InvoiceIsActive)
                    {
                        if (!AppSettings.IsCustomRole || AppSettings.UserHasPermissionOnQuote)
                        {
                            menuItems.Add(new HomeMenuItem
                            {
                                Id = MenuItemType.Quote,
                                Title = TranslateExtension.GetValue("home_menu_title_quote", null),
                                Icon = "menu_devis.png",
                                IsLabo = true
                            });
                        }

                        if (!AppSettings.IsCustomRole || AppSettings.UserHasPermissionOnInvoice)
                        {
                            menuItems.Add(new HomeMenuItem
                            {
                                Id = MenuItemType.Invoice,
                                Title = TranslateExtension.GetValue("home_menu_title_invoice", null),
                                Icon = "menu_facture.png",
                                IsLabo = true
                            });
                        }
                    }
                }

                if (AppSettings.UserHasPermissionOnClient)
                {
                    // A plain user sees clients only when MenuShowClientAddress is on; the client
                    // and address entries are always added as a pair.
                    if (AppSettings.IsAdmin || AppSettings.IsModerator || AppSettings.IsCustomRole || (AppSettings.IsUser && AppSettings.MenuShowClientAddress))
                    {
                        menuItems.Add(new HomeMenuItem
                        {
                            Id = MenuItemType.Customers,
                            Title = Settings.Terminology.GetClientName,
                            Icon = "menu_client.png"
                        });

                        menuItems.Add(new HomeMenuItem
                        {
                            Id = MenuItemType.Addresses,
                            Title = Settings.Terminology.GetAddressName,
                            Icon = "menu_address.png"
                        });
                    }
                }

                if (AppSettings.IsAdmin || AppSettings.IsModerator || AppSettings.IsCustomRole)
                {
                    if (AppSettings.EquipementIsActive)
                    {
                        if (!AppSettings.IsCustomRole || AppSettings.UserHasPermissionOnEquipment)
                        {
                            menuItems.Add(new HomeMenuItem
                            {
                                Id = MenuItemType.Equipment,
                                Title = Settings.Terminology.GetEquipmentSingularName,
                                Icon = "menu_material.png",
                                IsLabo = true
                            });
                        }
                    }

                    if (AppSettings.ProductIsActive)
                    {
                        if (!AppSettings.IsCustomRole || AppSettings.UserHasPermissionOnProduct)
                        {
                            menuItems.Add(new HomeMenuItem
                            {
                                Id = MenuItemType.Products,
                                Title = Settings.Terminology.GetProductName,
                                Icon = "menu_product.png",
                                IsLabo = true
                            });
                        }
                    }
                }

                // Absence requests have no flag and appear whenever pointage mode is off.
                menuItems.Add(new HomeMenuItem
                {
                    Id = MenuItemType.AbsenceRequest,
                    Title = TranslateExtension.GetValue("page_title_absences", null),
                    Icon = "menu_absence.png"
                });

                if (AppSettings.MessagerieIsActive)
                {
                    menuItems.Add(new HomeMenuItem
                    {
                        Id = MenuItemType.Messages,
                        Title = TranslateExtension.GetValue("home_menu_title_messages", null),
                        Icon = "menu_message.png"
                    });
                }

                menuItems.Add(new HomeMenuItem
                {
                    Id = MenuItemType.Settings,
                    Title = TranslateExtension.GetValue("home_menu_title_settings", null),
                    Icon = "menu_settings.png"
                });
            }

            // Expense and tracking sit outside the pointage check, so they can show in either
            // mode.
            if (AppSettings.ExpenseIsActive)
            {
                menuItems.Add(new HomeMenuItem
                {
                    Id = MenuItemType.Expense,
                    Title = TranslateExtension.GetValue("page_title_expense", null),
                    Icon = "menu_note.png"
                });
            }

            if (AppSettings.TrackingQrcodeIsActive)
            {
                if (!AppSettings.IsCustomRole || AppSettings.UserHasPermissionOnTracking)
                {
                    menuItems.Add(new HomeMenuItem
                    {
                        Id = MenuItemType.Tracking,
                        Title = TranslateExtension.GetValue("home_menu_title_tracking", null),
                        Icon = "menu_pointages.png"
                    });
                }
            }

            // About and log-out are always added, last in the default order.
            menuItems.Add(new HomeMenuItem
            {
                Id = MenuItemType.About,
                Title = TranslateExtension.GetValue("home_menu_title_about", null),
                Icon = "menu_about.png"
            });

            menuItems.Add(new HomeMenuItem
            {
                Id = MenuItemType.LogOut,
                Title = TranslateExtension.GetValue("home_menu_title_log_out", null),
                Icon = "menu_logout.png"
            });

            // The order saved by MenuOrderingPage; entries it does not know (a module turned on
            // since) go last. The list is kept for that page with each entry's place.
            var saved = Settings.MenuItems;
            // OrderBy is stable, so entries with equal keys, including all unsaved ones at
            // int.MaxValue, keep their build order. Example: saved orders Settings=0 and Issue=1
            // with a built list Interventions, Issue, Settings give Settings, Issue,
            // Interventions.
            menuItems = menuItems.OrderBy(m => saved.Find(s => s.Id == m.Id)?.Order ?? int.MaxValue).ToList();
            // Orders are renumbered 0 to n-1 so the stored list has no gaps left by entries that
            // are now hidden.
            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Order = i;
            }
            Settings.MenuItems = new List<HomeMenuItem>(menuItems);

            // The source is cleared first so the ListView lets go of the old list before taking
            // the new one.
            ListViewMenu.ItemsSource = null;
            ListViewMenu.ItemsSource = menuItems;
        }

        /// <summary>
        /// Updates only the badge of the unassigned-interventions entry. It has the shape of a
        /// MessagingCenter callback, which is why it takes an unused sender. If the source is not a
        /// HomeMenuItem list, or it lacks that entry, nothing happens.
        /// </summary>
        public void OnInterventionChanged(object sender)
        {
            if (ListViewMenu.ItemsSource is List<HomeMenuItem> items)
            {
                var intervention = items.Find(m => m.Id == MenuItemType.InterventionsNotAssigned);

                if (intervention != null)
                {
                    // Counts the current user's active interventions in the local database that
                    // have no assigned user, meaning neither an app id nor a server id, but do
                    // have a client by either id. The query is materialised with ToList before
                    // counting.
                    var _lstCount = App.LocalDb.Table<Intervention>().Where(i =>
                          i.UserId == CurrentUser.Id &&
                          i.FkUserAppId.Equals(Guid.Empty) && i.FkUserServerlId == 0 &&
                          (!i.FkClientAppId.Equals(Guid.Empty) || i.FkClientServerId != 0) &&
                          i.IsActif == (int)EnumActiveState.Actf
                    ).ToList().Count;

                    // Example: a count of 0, or the visibility setting turned off, gives no badge;
                    // 37 gives "37", 100 gives "100" and 101 gives "100+".
                    if (_lstCount == 0 || !AppSettings.IsvisibleUnassignIntervention)
                        intervention.Badge = null;
                    else
                        intervention.Badge = _lstCount > 100 ? "100+" : _lstCount.ToString();

                    // Raised by hand so the bound cell redraws the badge; the list itself is not
                    // rebound.
                    intervention.OnPropertyChanged("Badge");
                }
            }
        }
    }
}
