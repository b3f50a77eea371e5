using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Gammes;
using Evrelor.ViewModels.Interventions;
using Evrelor.ViewModels.Shared;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Equipments
{
    /// <summary>
    /// One equipment read from the local database: its customer, its address ("open map" once it
    /// has coordinates), its ranges (gammes), custom field values, files and the interventions on
    /// it. A range opens its page, a file the media page, an intervention its detail; the toolbar's
    /// edit button opens the equipment form.
    /// </summary>
    public class EquipmentDetailViewModel : BaseViewModel
    {
        private readonly IEquipmentService equipmentService;
        private readonly IInterventionService interventionService;

        private Equipment equipment;
        public Equipment Equipment
        {
            get => equipment;
            set => SetProperty(ref equipment, value);
        }

        private ObservableCollection<Gamme> listGamme = new ObservableCollection<Gamme>();
        public ObservableCollection<Gamme> ListGamme
        {
            get => listGamme;
            set => SetProperty(ref listGamme, value);
        }

        private ObservableCollection<MediaLink> mediaLinks = new ObservableCollection<MediaLink>();
        public ObservableCollection<MediaLink> MediaLinks
        {
            get => mediaLinks;
            set => SetProperty(ref mediaLinks, value);
        }

        private ObservableCollection<Intervention> listIntervention = new ObservableCollection<Intervention>();
        public ObservableCollection<Intervention> ListIntervention
        {
            get => listIntervention;
            set => SetProperty(ref listIntervention, value);
        }

        public string LabelClient => Settings.Terminology.GetClientSingularName;

        public string LabelAddress => Settings.Terminology.GetAddressSingularName;

        public string LabelTextInterventions => Settings.Terminology.GetInterventionName;

        public string TextMedia => Settings.Terminology.GetMediaName;

        public string AddressSocieteName => AppSettings.AddressSocieteName;

        public string ButtonTextAddIntervention => Settings.Terminology.GetTitleAddNewIntervention;

        public bool IsVisibleButtonAddIntervention => Settings.HasPermission(MODULE_ROLE.Intervention, USER_PERMISSION.Create);

        /// <summary>
        /// The equipment may be changed (the toolbar's edit button).
        /// </summary>
        public bool AllowEditEquipment => Settings.HasPermission(MODULE_ROLE.Equipment, USER_PERMISSION.Edit_All);

        public ICommand OpenMapCommand { get; set; }
        public ICommand ViewGammeCommand { get; set; }
        public ICommand ViewMediaCommand { get; set; }
        public ICommand ViewInterventionCommand { get; set; }
        public ICommand AddInterventionCommand { get; set; }
        public ICommand EditEquipmentCommand { get; set; }

        public EquipmentDetailViewModel(IEquipmentService equipmentService, IInterventionService interventionService)
        {
            this.equipmentService = equipmentService;
            this.interventionService = interventionService;
            OpenMapCommand = new AwaitCommand(OpenMap);
            ViewGammeCommand = new AwaitCommand<Gamme>(ViewGamme);
            ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
            ViewInterventionCommand = new AwaitCommand<Intervention>(ViewIntervention);
            AddInterventionCommand = new AwaitCommand(AddIntervention);
            EditEquipmentCommand = new AwaitCommand(EditEquipment);
        }

        /// <summary>
        /// The equipment given (from the list, the search or an intervention) is read again with
        /// its relations.
        /// </summary>
        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var given = parameters?.GetValue<Equipment>(ContentKey.SELECTED_EQUIPMENT);
            Show(given == null ? null : equipmentService.GetEquipmentDetail(given.Id).Result ?? given);
            RegisterMessagingCenter<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, OnMediaSaved);
            RegisterMessagingCenter<NewEquipmentViewModel>(this, MessageKey.EQUIPMENT_CHANGED, sender => Reload());
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED);
            MessagingCenter.Unsubscribe<NewEquipmentViewModel>(this, MessageKey.EQUIPMENT_CHANGED);
        }

        /// <summary>
        /// Shows the equipment with its ranges, files and interventions (none for no equipment).
        /// </summary>
        private void Show(Equipment item)
        {
            Equipment = item ?? new Equipment();
            Title = Equipment.Title;
            ListGamme = (item == null ? null : equipmentService.GetGammes(item).Result).ToObservableCollection();
            MediaLinks = (item == null ? null : equipmentService.GetMediaLinks(item).Result).ToObservableCollection();
            // A file not on the device yet is fetched as the expense detail does; its tile shows
            // the picture once stored.
            foreach (var link in MediaLinks.Where(l => l.Media != null && string.IsNullOrEmpty(l.Media.FilePathStorage) && !string.IsNullOrEmpty(l.Media.FileName)))
            {
                syncService.SyncMediaFromServer(link.Media, false);
            }
            ListIntervention = (item == null ? null : equipmentService.GetInterventions(item).Result).ToObservableCollection();
        }

        /// <summary>
        /// Reads the equipment again after the form saved it.
        /// </summary>
        private void Reload()
        {
            var id = Equipment.Id;
            Task.Run(() => equipmentService.GetEquipmentDetail(id)).ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion && task.Result != null)
                {
                    Device.BeginInvokeOnMainThread(() => Show(task.Result));
                }
            });
        }

        /// <summary>
        /// The device's maps app at the address's coordinates, named after its company.
        /// </summary>
        private async void OpenMap(object sender, TaskCompletionSource<bool> tcs)
        {
            var address = Equipment.Address;
            try
            {
                if (address != null)
                {
                    await Xamarin.Essentials.Map.OpenAsync(address.Latitude, address.Longitude,
                        new Xamarin.Essentials.MapLaunchOptions { Name = string.IsNullOrWhiteSpace(address.Societe) ? address.FullAddress : address.Societe });
                }
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
            tcs.SetResult(true);
        }

        private async void ViewGamme(Gamme gamme, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<GammeViewModel>(new NavigationParameters { { ContentKey.SELECTED_GAMME, gamme } });
            tcs.SetResult(true);
        }

        private async void ViewMedia(MediaLink link, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<MediaDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_MEDIA, link } });
            tcs.SetResult(true);
        }

        /// <summary>
        /// A file of this equipment saved or deleted in the media page: stored for the next sync,
        /// and its tile shows the change.
        /// </summary>
        private void OnMediaSaved(MediaDetailViewModel sender, MediaLink mediaLink)
        {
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
                MediaLinks[MediaLinks.IndexOf(match)] = mediaLink;
            }
            OnPropertyChanged(nameof(MediaLinks));
            MessagingCenter.Send(this, MessageKey.EQUIPMENT_CHANGED);
        }

        /// <summary>
        /// A tapped intervention opens its detail, read again with all its relations.
        /// </summary>
        private async void ViewIntervention(Intervention sender, TaskCompletionSource<bool> tcs)
        {
            var intervention = await interventionService.GetIntervention(sender.Id);
            if (intervention != null)
            {
                await CoreMethods.PushViewModel<InterventionDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_INTERVENTION, intervention } });
            }
            tcs.SetResult(true);
        }

        /// <summary>
        /// The intervention form for a new intervention on this equipment, at its customer's
        /// address.
        /// </summary>
        private async void AddIntervention(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewInterventionViewModel>(new NavigationParameters
            {
                { ContentKey.SELECTED_EQUIPMENT, Equipment },
                { ContentKey.SELECTED_CUSTOMER, Equipment.Client },
                { ContentKey.SELECTED_ADDRESS, Equipment.Address }
            });
            tcs.SetResult(true);
        }

        /// <summary>
        /// The equipment form with this equipment.
        /// </summary>
        private async void EditEquipment(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewEquipmentViewModel>(new NavigationParameters { { ContentKey.SELECTED_EQUIPMENT, Equipment } });
            tcs.SetResult(true);
        }
    }
}
