using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.ViewModels.Shared;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Issues
{
    /// <summary>
    /// The new issue form: title, description, customer and site (picked in their look-ups), type
    /// of activity (branch), linked equipment (added from the equipment look-up, removed with
    /// their cross), custom fields and the issue's files. Save stores the issue with its links and
    /// filled custom fields, flagged for the next sync (SyncIssueService sends them), and goes
    /// back; leaving otherwise asks first (the page).
    /// </summary>
    public partial class NewIssueViewModel : BaseViewModel
    {
        /// <summary>
        /// The table name of the issue's custom fields.
        /// </summary>
        private const string LinkTable = "issue";

        private Issue issue;
        public Issue Issue
        {
            get => issue;
            set => SetProperty(ref issue, value);
        }

        private Client client;
        public Client Client
        {
            get => client;
            set => SetProperty(ref client, value);
        }

        private Address address;
        public Address Address
        {
            get => address;
            set => SetProperty(ref address, value);
        }

        private List<Filiale> listFiliale = new List<Filiale>();
        public List<Filiale> ListFiliale
        {
            get => listFiliale;
            set => SetProperty(ref listFiliale, value);
        }

        /// <summary>
        /// The picked branch's position in ListFiliale; -1 for none.
        /// </summary>
        private int selectedFiliale = -1;
        public int SelectedFiliale
        {
            get => selectedFiliale;
            set => SetProperty(ref selectedFiliale, value);
        }

        /// <summary>
        /// One value per custom field of the issues (photo and table fields are not edited here).
        /// </summary>
        private ObservableCollection<UniteLink> uniteLinks = new ObservableCollection<UniteLink>();
        public ObservableCollection<UniteLink> UniteLinks
        {
            get => uniteLinks;
            set => SetProperty(ref uniteLinks, value);
        }

        public bool IsShowTypeOfActivity => ListFiliale.Count > 0;

        public bool IsCanEditTypeOfActivity => true;

        public bool IsShowEquipment => AppSettings.EquipementIsActive;

        public string TextFiliale => Settings.Terminology.GetFilialeName;

        public string TextEquipment => Settings.Terminology.GetEquipmentName;

        public string LabelTextAddEquipment => "button_text_add_equipment".GetValue();

        public string LabelClient => Settings.Terminology.GetClientSingularName;

        public string LabelAddress => Settings.Terminology.GetAddressSingularName;

        public ICommand OnClientFocusedCommand { get; }
        public ICommand OnAddressFocusedCommand { get; }
        public ICommand FilialeSelectedCommand { get; }
        public ICommand AddEquipmentCommand { get; }
        public ICommand DeleteEquipmentCommand { get; }
        public ICommand ViewMediaCommand { get; }
        public ICommand SaveIssueCommand { get; }

        public NewIssueViewModel()
        {
            OnClientFocusedCommand = new AwaitCommand(OnClientFocused);
            OnAddressFocusedCommand = new AwaitCommand(OnAddressFocused);
            FilialeSelectedCommand = new Command<Filiale>(filiale => Issue.FkFilialeServerId = filiale?.ServerId ?? 0);
            AddEquipmentCommand = new AwaitCommand(OnAddEquipment);
            DeleteEquipmentCommand = new Command<LinkIssueEquipment>(link => Issue.LinkIssueEquipments.Remove(link));
            ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
            SaveIssueCommand = new AwaitCommand(SaveIssue);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var userId = CurrentUser.Id;
            Title = Settings.Terminology.GetTitleAddNewIssue;
            Issue = new Issue { Id = Guid.NewGuid(), UserId = userId, FkUserServerId = userId };
            ListFiliale = App.LocalDb.Table<Filiale>().Where(f => f.UserId == userId && f.IsActif == 1).ToList().OrderBy(f => f.Nom).ToList();
            UniteLinks = App.LocalDb.Table<Unite>().Where(u => u.UserId == userId && u.IsActif == 1 && u.LinkTableName == LinkTable && u.FieldType != 12 && u.FieldType != 13).ToList()
                .OrderBy(u => u.Position)
                .Select(u => new UniteLink { Id = Guid.NewGuid(), UserId = userId, FkUniteServerId = u.ServerId, LinkTableName = LinkTable, Unite = u })
                .ToObservableCollection();
        }

        public override void OnPushed(NavigationParameters parameters)
        {
            base.OnPushed(parameters);
            // Subscribed on push and removed on pop so only this form reacts to its look-ups.
            MessagingCenter.Subscribe<ClientLookUpViewModel, Client>(this, MessageKey.CLIENT_SELECTED, OnClientSelected);
            MessagingCenter.Subscribe<AddressLookUpViewModel, Address>(this, MessageKey.ADDRESS_SELECTED, (sender, value) => Address = value);
            MessagingCenter.Subscribe<EquipmentLookUpViewModel, Equipment>(this, MessageKey.EQUIPMENT_SELECTED, (sender, value) => AddEquipment(value));
            MessagingCenter.Subscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, OnMediaSaved);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<ClientLookUpViewModel, Client>(this, MessageKey.CLIENT_SELECTED);
            MessagingCenter.Unsubscribe<AddressLookUpViewModel, Address>(this, MessageKey.ADDRESS_SELECTED);
            MessagingCenter.Unsubscribe<EquipmentLookUpViewModel, Equipment>(this, MessageKey.EQUIPMENT_SELECTED);
            MessagingCenter.Unsubscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED);
        }

        private async void OnClientFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<ClientLookUpViewModel>();
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// The site look-up lists the chosen customer's sites only (all without a customer).
        /// </summary>
        private async void OnAddressFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<AddressLookUpViewModel>(new NavigationParameters { { ContentKey.SELECTED_CUSTOMER, Client } });
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// Another customer drops a site that is not one of theirs.
        /// </summary>
        private void OnClientSelected(ClientLookUpViewModel sender, Client value)
        {
            Client = value;
            if (Address != null && value != null
                && !((value.ServerId > 0 && Address.FkClientServerId == value.ServerId) || (value.Id != Guid.Empty && Address.FkClientAppliId == value.Id)))
            {
                Address = null;
            }
        }

        /// <summary>
        /// The equipment look-up, of the chosen customer's equipment; its choice comes back as
        /// EQUIPMENT_SELECTED.
        /// </summary>
        private async void OnAddEquipment(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<EquipmentLookUpViewModel>(new NavigationParameters { { ContentKey.SELECTED_CUSTOMER, Client } });
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// Links the equipment to the issue, once.
        /// </summary>
        public void AddEquipment(Equipment equipment)
        {
            if (equipment == null || Issue.LinkIssueEquipments.Any(l => l.FkEquipmentAppliId == equipment.Id))
            {
                return;
            }
            Issue.LinkIssueEquipments.Add(new LinkIssueEquipment
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                FkEquipmentAppliId = equipment.Id,
                FkEquipmentServerId = equipment.ServerId,
                FkIssueAppliId = Issue.Id,
                IsActif = 1,
                Equipment = equipment,
                EquipmentName = equipment.Title
            });
        }

        private async void ViewMedia(MediaLink link, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<MediaDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_MEDIA, link } });
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// A file of this issue saved or deleted in the media page: stored for the next sync, and
        /// its tile shows the change.
        /// </summary>
        private void OnMediaSaved(MediaDetailViewModel sender, MediaLink mediaLink)
        {
            var match = Issue.MediaLinks.FirstOrDefault(m => m.Id == mediaLink.Id);
            if (match == null)
            {
                return;
            }
            MediaHelper.SaveMediaChange(mediaLink);
            if (mediaLink.IsDelete)
            {
                Issue.MediaLinks.Remove(match);
            }
            else
            {
                Issue.MediaLinks[Issue.MediaLinks.IndexOf(match)] = mediaLink;
            }
        }

        private async void SaveIssue(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // Both the local Guid and the server id are kept, so the links hold before and
                // after the customer's or site's own sync.
                Issue.FkClientAppliId = Client?.Id ?? Guid.Empty;
                Issue.FkClientServerId = Client?.ServerId ?? 0;
                Issue.FkAddressAppliId = Address?.Id ?? Guid.Empty;
                Issue.FkAddressServerId = Address?.ServerId ?? 0;
                Issue.DateStart = DateTime.Now;
                Issue.EditDate = DateTime.Now;
                Issue.IsToSync = true;
                App.LocalDb.RunInTransaction(() =>
                {
                    App.LocalDb.Insert(Issue);
                    foreach (var link in Issue.LinkIssueEquipments)
                    {
                        link.AddDate = link.EditDate = DateTime.Now;
                        link.IsToSync = true;
                        App.LocalDb.Insert(link);
                    }
                    foreach (var link in UniteLinks.Where(l => !string.IsNullOrWhiteSpace(l.UniteDisplay)))
                    {
                        link.FkLinkAppliId = Issue.Id;
                        link.EditDate = DateTime.Now;
                        link.IsToSync = true;
                        App.LocalDb.Insert(link);
                    }
                });
                await CoreMethods.PopViewModel();
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("error".GetValue(), ex.Message, "ok".GetValue());
                StorageHelper.SaveLogToDevice($"CRASH App:{ex.StackTrace}");
            }
            finally
            {
                tcs.TrySetResult(true);
            }
        }
    }
}
