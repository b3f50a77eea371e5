/*
 * Builds the page for drafting a new quote on a building for a client. The constructor creates the
 * view model and fills the button and label texts. Incoming messages then update the selected
 * client, reload the last unit, or refresh the title and texts. Going back asks for confirmation
 * when the quote already holds units, and the units are deleted through the view model only if the
 * user agrees.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using Evrelor.Messages;
using Evrelor.Models;
using Evrelor.ViewModels.Devis;
using Evrelor.Views.Buildings;
using Evrelor.Views.Interventions;
using TinyMessenger;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using XamStorage;

namespace Evrelor.Views.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewQuotePage : ExtendContentPage
    {
        public NewQuotePage(BuildingItem building, Client currentClient)
        {
            // InitializeComponent must come first, because the controls that ReloadLabels writes
            // to exist only once the XAML is loaded.
            InitializeComponent();
            ViewModel = new NewQuoteViewModel(building, currentClient);

            ReloadLabels();
        }

        public override void AfterOnSuccess(MyMessage msg)
        {
            // Each message type is tested with its own if, so a message matching several tests
            // runs every matching branch.
            if (msg is UserAddedMessage)
            {
                ViewModel.SelectedClient = UsersViewModel.CurrentUser;
                UserDialogs.Instance.Toast("Nouveau client créé");
            }

            if (msg is UnitAddedMessage)
            {
                ViewModel.LoadLastUnit();
            }

            if (msg is CurrencyRateReadyMessage)
            {
                Title = ViewModel.CurrentTitle;
                ReloadLabels();
            }
        }

        public override void ReloadLabels()
        {
            LblBtnPreview.Text = UserDialogs.Instance.AndroidStuff("devis.template.preview");
            BtnSave.Text = UserDialogs.Instance.AndroidStuff("base.save");
            BtnConfirm.Text = UserDialogs.Instance.AndroidStuff("base.confirm");
            LblCurrency.Text = UserDialogs.Instance.AndroidStuff("base.currency");
            LblBtnSave.Text = UserDialogs.Instance.AndroidStuff("base.save");
            LblBtnConfirm.Text = UserDialogs.Instance.AndroidStuff("base.confirm");
            LblBtnPreview.Text = UserDialogs.Instance.AndroidStuff("base.preview");
        }

        public override void OnBack()
        {
            // The null test lets a quote with no unit list go straight back, the same as a quote
            // with an empty list.
            if (ViewModel.Quote.Units != null && ViewModel.Quote.Units.Any())
            {
                UserDialogs.Instance.Confirm(new ConfirmConfig
                {
                    Message = "Vous avez des unités en attente pour ce devis. Les abandonner ?",
                    OkText = "Oui",
                    CancelText = "Non",
                    OnAction = async confirm =>
                    {
                        // If the user declines, the page and its pending units stay as they are.
                        if (confirm)
                        {
                            await ViewModel.DeleteAllAndBack();
                        }
                    }
                });
            }
            else
            {
                BackOnClickIcon();
            }
        }

        private static DataTemplate CreateUniteTemplate()
        {
            return new DataTemplate(() =>
            {
                // A new renderer is made for each item. Its visibility binds to the item's
                // IsVisible, and the "." path binds its unit to the whole item.
                var renderer = new UniteRenderer();
                renderer.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                renderer.SetBinding(UniteRenderer.UniteProperty, ".");
                return renderer;
            });
        }
    }
}
