/*
 * Fills an equipment form, checks it and writes it to the local database. InitAsync loads the
 * active categories, then, depending on whether an equipment was passed, starts a new one or a
 * deep copy and resolves its customer, site, category, dates and files. Next it builds one
 * custom-field link per field, saving each starting value in storedValues. While the page is on
 * the stack, look-up and media messages update the form. SaveEquipment checks title and customer,
 * copies the picked values onto the equipment, then inserts or updates it. After that,
 * SaveUniteLinks writes only the custom fields whose value differs from storedValues.
 */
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

namespace Evrelor.ViewModels.Equipments
{
    /// <summary>
    /// The equipment form: a new equipment, or a copy of the one given (SELECTED_EQUIPMENT) to
    /// edit. Title, code, category, customer and site (picked in their look-ups), installation
    /// and purchase dates, comment, the equipment's custom fields and its files. Save stores the
    /// equipment and its changed custom fields, flagged for the next sync (SyncEquipmentService
    /// sends them), tells the screens (EQUIPMENT_CHANGED) and goes back.
    /// </summary>
    public class NewEquipmentViewModel : BaseViewModel
    {
        /// <summary>
        /// The table name of the equipment's custom fields and files.
        /// </summary>
        private const string LinkTable = "equipement";

        /// <summary>
        /// Set once in InitAsync when no equipment was passed. It chooses Insert over Update at
        /// save, and skips reading stored custom values and files.
        /// </summary>
        private bool isNew;

        /// <summary>
        /// The custom fields' values as read, by link id: only a changed one is stored.
        /// </summary>
        private readonly Dictionary<Guid, string> storedValues = new Dictionary<Guid, string>();

        private Equipment equipment;
        public Equipment Equipment
        {
            get => equipment;
            set => SetProperty(ref equipment, value);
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

        private List<EquipmentCategory> categories = new List<EquipmentCategory>();
        public List<EquipmentCategory> Categories
        {
            get => categories;
            set => SetProperty(ref categories, value);
        }

        private EquipmentCategory category;
        public EquipmentCategory Category
        {
            get => category;
            set => SetProperty(ref category, value);
        }

        private bool hasDateInstall;
        public bool HasDateInstall
        {
            get => hasDateInstall;
            set => SetProperty(ref hasDateInstall, value);
        }

        private DateTime dateInstall = DateTime.Today;
        public DateTime DateInstall
        {
            get => dateInstall;
            set => SetProperty(ref dateInstall, value);
        }

        private bool hasDateBuy;
        public bool HasDateBuy
        {
            get => hasDateBuy;
            set => SetProperty(ref hasDateBuy, value);
        }

        private DateTime dateBuy = DateTime.Today;
        public DateTime DateBuy
        {
            get => dateBuy;
            set => SetProperty(ref dateBuy, value);
        }

        /// <summary>
        /// One value per custom field of the equipment (photo and table fields are not edited
        /// here); the entry edits UniteDisplay.
        /// </summary>
        private ObservableCollection<UniteLink> uniteLinks = new ObservableCollection<UniteLink>();
        public ObservableCollection<UniteLink> UniteLinks
        {
            get => uniteLinks;
            set => SetProperty(ref uniteLinks, value);
        }

        private ObservableCollection<MediaLink> mediaLinks = new ObservableCollection<MediaLink>();
        public ObservableCollection<MediaLink> MediaLinks
        {
            get => mediaLinks;
            set => SetProperty(ref mediaLinks, value);
        }

        public string LabelClient => Settings.Terminology.GetClientSingularName;

        public string LabelAddress => Settings.Terminology.GetAddressSingularName;

        public ICommand OnClientFocusedCommand { get; private set; }
        public ICommand OnAddressFocusedCommand { get; private set; }
        public ICommand ViewMediaCommand { get; private set; }
        public ICommand SaveEquipmentCommand { get; private set; }

        public NewEquipmentViewModel()
        {
            OnClientFocusedCommand = new AwaitCommand(OnClientFocused);
            OnAddressFocusedCommand = new AwaitCommand(OnAddressFocused);
            ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
            SaveEquipmentCommand = new AwaitCommand(SaveEquipment);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var userId = CurrentUser.Id;
            // The user's active categories, sorted by name, feed the picker and the category match
            // for an edited equipment.
            Categories = App.LocalDb.Table<EquipmentCategory>().Where(c => c.UserId == userId && c.IsActif == 1).ToList().OrderBy(c => c.Nom).ToList();

            var selected = parameters?.GetValue<Equipment>(ContentKey.SELECTED_EQUIPMENT);
            isNew = selected == null;
            if (isNew)
            {
                Title = Settings.Terminology.GetTitleAddNewEquipment;
                // A fresh Guid is the equipment's local id; custom-field links written at save
                // point to it through FkLinkAppliId.
                Equipment = new Equipment { Id = Guid.NewGuid(), UserId = userId, AccountId = CurrentUser.FkAccountId };
            }
            else
            {
                // A copy is edited, so leaving without saving keeps the equipment shown as it was.
                Equipment = selected.DeepCopy();
                Title = Settings.Terminology.GetEquipmentSingularName + " #" + Equipment.CodeId;
                // A customer matches on server id when the equipment has one above zero, or on the
                // local Guid when that is not empty. With both at 0 and Guid.Empty nothing
                // matches, Client stays null, and save asks for a customer.
                Client = App.LocalDb.Table<Client>().Where(c => c.UserId == userId).ToList()
                    .FirstOrDefault(c => (Equipment.FkClientServerId > 0 && c.ServerId == Equipment.FkClientServerId) || (Equipment.FkClientAppliId != Guid.Empty && c.Id == Equipment.FkClientAppliId));
                Address = App.LocalDb.Table<Address>().Where(a => a.UserId == userId).ToList()
                    .FirstOrDefault(a => (Equipment.FkAddressServerId > 0 && a.ServerId == Equipment.FkAddressServerId) || (Equipment.FkAddressAppliId != Guid.Empty && a.Id == Equipment.FkAddressAppliId));
                // Matched on server id only. A category no longer active leaves Category null, so
                // save writes 0 and the equipment loses its category.
                Category = Categories.FirstOrDefault(c => c.ServerId == Equipment.FkCategoryServerId);
                // The switches follow whether a date is stored. The pickers show today when none
                // is, and save writes null while a switch is off.
                HasDateInstall = Equipment.DateInstall.HasValue;
                DateInstall = Equipment.DateInstall ?? DateTime.Today;
                HasDateBuy = Equipment.DateBuy.HasValue;
                DateBuy = Equipment.DateBuy ?? DateTime.Today;
                // Files are read only for an existing equipment. A new one keeps an empty list, so
                // OnMediaSaved finds no match and ignores every message.
                MediaLinks = ReadMediaLinks();
            }
            // Must run after Equipment and isNew are set: it filters stored links by the
            // equipment's ids and records the starting values that save compares against.
            UniteLinks = ReadUniteLinks();
        }

        public override void OnPushed(NavigationParameters parameters)
        {
            base.OnPushed(parameters);
            // Subscribed on push and removed on pop so only this form reacts to its look-ups.
            MessagingCenter.Subscribe<ClientLookUpViewModel, Client>(this, MessageKey.CLIENT_SELECTED, OnClientSelected);
            // The site picked replaces Address as is; only a change of customer checks that the
            // site belongs to it.
            MessagingCenter.Subscribe<AddressLookUpViewModel, Address>(this, MessageKey.ADDRESS_SELECTED, (sender, value) => Address = value);
            MessagingCenter.Subscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, OnMediaSaved);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<ClientLookUpViewModel, Client>(this, MessageKey.CLIENT_SELECTED);
            MessagingCenter.Unsubscribe<AddressLookUpViewModel, Address>(this, MessageKey.ADDRESS_SELECTED);
            MessagingCenter.Unsubscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED);
        }

        /// <summary>
        /// The equipment's custom fields in order, each with its stored value or an empty one.
        /// </summary>
        private ObservableCollection<UniteLink> ReadUniteLinks()
        {
            var userId = CurrentUser.Id;
            // Active fields of the equipment table, except field types 12 and 13, sorted by
            // Position once in memory.
            var unites = App.LocalDb.Table<Unite>().Where(u => u.UserId == userId && u.IsActif == 1 && u.LinkTableName == LinkTable && u.FieldType != 12 && u.FieldType != 13).ToList().OrderBy(u => u.Position);
            // Stored values match the equipment by server id when it has one above zero, or by its
            // local Guid.
            var stored = isNew ? new List<UniteLink>() : App.LocalDb.Table<UniteLink>().Where(l => l.UserId == userId && l.IsActif == 1 && l.LinkTableName == LinkTable).ToList()
                .FindAll(l => (Equipment.ServerId > 0 && l.FkLinkServerId == Equipment.ServerId) || (l.FkLinkAppliId != Guid.Empty && l.FkLinkAppliId == Equipment.Id));
            var links = new ObservableCollection<UniteLink>();
            foreach (var unite in unites)
            {
                // One link per field, matched on the field's server id; when two stored links
                // share a field, the first found wins. A missing one becomes a new empty link with
                // its own Guid.
                var link = stored.FirstOrDefault(l => l.FkUniteServerId == unite.ServerId)
                    ?? new UniteLink { Id = Guid.NewGuid(), UserId = userId, FkUniteServerId = unite.ServerId, LinkTableName = LinkTable };
                link.Unite = unite;
                // The baseline maps null to "", as SaveUniteLinks does, so an untouched empty
                // field compares equal and is not written.
                storedValues[link.Id] = link.UniteDisplay ?? "";
                links.Add(link);
            }
            return links;
        }

        /// <summary>
        /// The equipment's files with their media.
        /// </summary>
        private ObservableCollection<MediaLink> ReadMediaLinks()
        {
            var links = App.LocalDb.Table<MediaLink>().Where(l => l.UserId == CurrentUser.Id && l.IsActif == 1 && !l.IsDelete && l.LinkTable == LinkTable).ToList()
                .FindAll(l => (Equipment.ServerId > 0 && l.FkColumnServerId == Equipment.ServerId) || (l.FkColumnAppliId != Guid.Empty && l.FkColumnAppliId == Equipment.Id));
            var medias = App.LocalDb.Table<Media>().Where(m => m.IsActif == 1).ToList();
            foreach (var link in links)
            {
                // A media matches on server id when the link has one above zero, otherwise on the
                // link's local media Guid.
                link.Media = medias.FirstOrDefault(m => (link.FkMediaServerId > 0 && m.ServerId == link.FkMediaServerId) || m.Id == link.FkMediaAppliId);
            }
            // Links whose media is not in the local database are left out, so every tile shown has
            // a Media.
            return links.Where(l => l.Media != null).ToObservableCollection();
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
            // The site stays when its customer ids match the new customer by server id or by local
            // Guid. Example: site FkClientServerId 42 and customer ServerId 42 keeps it; customer
            // ServerId 0 with a different Guid drops it. A null customer keeps the site.
            if (Address != null && value != null
                && !((value.ServerId > 0 && Address.FkClientServerId == value.ServerId) || (value.Id != Guid.Empty && Address.FkClientAppliId == value.Id)))
            {
                Address = null;
            }
        }

        private async void ViewMedia(MediaLink link, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<MediaDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_MEDIA, link } });
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// A file of this equipment saved or deleted in the media page: stored for the next sync,
        /// and its tile shows the change.
        /// </summary>
        private void OnMediaSaved(MediaDetailViewModel sender, MediaLink mediaLink)
        {
            // Only files shown in this form are handled; messages about other files are ignored.
            var match = MediaLinks.FirstOrDefault(m => m.Id == mediaLink.Id);
            if (match == null)
            {
                return;
            }
            MediaHelper.SaveMediaChange(mediaLink);
            if (mediaLink.IsDelete)
            {
                MediaLinks.Remove(match);
            }
            else
            {
                // Replacing at the same index keeps the tile's position while showing the saved
                // copy.
                MediaLinks[MediaLinks.IndexOf(match)] = mediaLink;
            }
            OnPropertyChanged(nameof(MediaLinks));
        }

        private async void SaveEquipment(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // Title is checked before customer, so only the first missing field is reported.
                // Each return still passes through finally, which completes the command.
                if (string.IsNullOrWhiteSpace(Equipment.Title))
                {
                    await CoreMethods.DisplayAlert("", string.Format("alert_message_field_required".GetValue(), "entry_hint_title".GetValue()), "ok".GetValue());
                    return;
                }
                if (Client == null)
                {
                    await CoreMethods.DisplayAlert("", string.Format("alert_message_field_required".GetValue(), LabelClient), "ok".GetValue());
                    return;
                }

                // Both the local Guid and the server id are kept, so the links hold before and
                // after the customer's or site's own sync.
                Equipment.Title = Equipment.Title.Trim();
                Equipment.FkClientAppliId = Client.Id;
                Equipment.FkClientServerId = Client.ServerId;
                Equipment.FkAddressAppliId = Address?.Id ?? Guid.Empty;
                Equipment.FkAddressServerId = Address?.ServerId ?? 0;
                Equipment.FkCategoryServerId = Category?.ServerId ?? 0;
                Equipment.DateInstall = HasDateInstall ? DateInstall.Date : (DateTime?)null;
                Equipment.DateBuy = HasDateBuy ? DateBuy.Date : (DateTime?)null;
                Equipment.EditDate = DateTime.Now;
                Equipment.IsToSync = true;

                // Insert and Update return the rows written. A result of 0 stops before the custom
                // fields and messages, leaving the form open.
                if ((isNew ? App.LocalDb.Insert(Equipment) : App.LocalDb.Update(Equipment)) == 0)
                {
                    return;
                }
                // Runs after the equipment row exists, because each written link takes the
                // equipment's local id and server id.
                SaveUniteLinks();

                // MessagingCenter delivers by sender and argument types. The first send reaches
                // subscribers expecting an Equipment argument; the second reaches those without
                // one, such as the equipment list and detail.
                MessagingCenter.Send(this, MessageKey.EQUIPMENT_CHANGED, Equipment);
                MessagingCenter.Send(this, MessageKey.EQUIPMENT_CHANGED);
                await CoreMethods.PopViewModel();
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("error".GetValue(), ex.Message, "ok".GetValue());
                StorageHelper.SaveLogToDevice($"CRASH App:{ex.StackTrace}");
            }
            finally
            {
                // TrySetResult does not throw if the task is already complete, so the command is
                // released on success, on a failed check or after an error.
                tcs.TrySetResult(true);
            }
        }

        /// <summary>
        /// The changed custom-field values, linked to the equipment and flagged for the sync.
        /// </summary>
        private void SaveUniteLinks()
        {
            foreach (var link in UniteLinks)
            {
                // Trimmed and null mapped to "". Example: a stored "12 " left untouched compares
                // as "12" against the baseline "12 " and is written back as "12".
                var value = (link.UniteDisplay ?? "").Trim();
                if (value == storedValues[link.Id])
                {
                    continue;
                }
                link.UniteValue = value;
                link.UniteDisplay = value;
                // Both ids are set on every written link, so it stays tied to the equipment before
                // and after the equipment's own sync.
                link.FkLinkAppliId = Equipment.Id;
                link.FkLinkServerId = Equipment.ServerId;
                link.EditDate = DateTime.Now;
                link.IsToSync = true;
                // Replaces the row with the same primary key or inserts it, covering both stored
                // links and links created in ReadUniteLinks.
                App.LocalDb.InsertOrReplace(link);
                // Moves the baseline to the value written, so a repeated save writes only values
                // changed since.
                storedValues[link.Id] = value;
            }
        }
    }
}
