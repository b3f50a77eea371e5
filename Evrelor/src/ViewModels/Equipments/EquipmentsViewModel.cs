using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.ViewModels.Equipments
{
    /// <summary>
    /// The signed-in user's equipment from the local database, page by page as the list scrolls;
    /// pull to refresh reads it again, the sync button fetches the server's changes through the
    /// equipment sync. A row opens its detail, the search button the equipment search, the
    /// floating button a new equipment.
    /// </summary>
    public class EquipmentsViewModel : BaseViewModel
    {
        /// <summary>
        /// Rows read at a time.
        /// </summary>
        private const int PageSize = 10;

        private readonly IEquipmentService equipmentService;
        private readonly ISyncEquipmentService syncEquipmentService;

        /// <summary>
        /// The last page read was full, so another may follow.
        /// </summary>
        private bool hasMore;
        private bool isLoadingMore;

        /// <summary>
        /// Counts the reloads; a page read before the latest one is dropped.
        /// </summary>
        private int generation;

        private string titleEquipment;
        public string TitleEquipment
        {
            get => titleEquipment;
            set => SetProperty(ref titleEquipment, value);
        }

        private ObservableCollection<Equipment> listEquipment = new ObservableCollection<Equipment>();
        public ObservableCollection<Equipment> ListEquipment
        {
            get => listEquipment;
            set => SetProperty(ref listEquipment, value);
        }

        public ICommand GetEquipmentsCommand { get; set; }
        public ICommand LoadMoreEquipmentCommand { get; set; }
        public ICommand GetSyncCommand { get; set; }
        public ICommand SearchEquipmentCommand { get; set; }
        public ICommand ViewEquipmentCommand { get; set; }
        public ICommand AddEquipmentCommand { get; set; }

        public EquipmentsViewModel(IEquipmentService equipmentService, ISyncEquipmentService syncEquipmentService)
        {
            this.equipmentService = equipmentService;
            this.syncEquipmentService = syncEquipmentService;
            GetEquipmentsCommand = new Command(GetEquipments);
            LoadMoreEquipmentCommand = new Command(LoadMoreEquipments);
            GetSyncCommand = new Command(GetSync);
            SearchEquipmentCommand = new AwaitCommand(SearchEquipment);
            ViewEquipmentCommand = new AwaitCommand<Equipment>(ViewEquipment);
            AddEquipmentCommand = new AwaitCommand(AddEquipment);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            SetTitle();
            RegisterMessagingCenter<Services.SyncDataService>(this, SETTINGS_CHANGED, sender => SetTitle());
            RegisterMessagingCenter<NewEquipmentViewModel>(this, EQUIPMENT_CHANGED, sender => GetEquipments(null));
            GetEquipments(null);
        }

        /// <summary>
        /// The workspace's name for equipment.
        /// </summary>
        private void SetTitle()
        {
            TitleEquipment = Settings.Terminology.GetEquipmentName;
        }

        /// <summary>
        /// The equipment sync (sent first, then fetched), with its overlay and toast; the list is
        /// read again once it is done.
        /// </summary>
        private void GetSync(object sender)
        {
            syncEquipmentService.SyncFromServer(Settings.LastSyncEquipment == "0" ? 1 : 2,
                onSuccess: () => GetEquipments(null),
                onError: null,
                showOverlay: true);
        }

        private async void SearchEquipment(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<SearchEquipmentViewModel>();
            tcs.SetResult(true);
        }

        private async void ViewEquipment(Equipment sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<EquipmentDetailViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_EQUIPMENT, sender } });
            tcs.SetResult(true);
        }

        private async void AddEquipment(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewEquipmentViewModel>();
            tcs.SetResult(true);
        }

        /// <summary>
        /// The first page again (pull to refresh, a sync, a saved equipment).
        /// </summary>
        private void GetEquipments(object sender)
        {
            IsBusy = true;
            ReadPage(0, ++generation, page => ListEquipment = page.ToObservableCollection());
        }

        /// <summary>
        /// The next page, after the rows shown, while the last page read was full.
        /// </summary>
        private void LoadMoreEquipments(object sender)
        {
            if (!hasMore || isLoadingMore)
            {
                return;
            }
            isLoadingMore = true;
            ReadPage(ListEquipment.Count, generation, page =>
            {
                foreach (var equipment in page)
                {
                    ListEquipment.Add(equipment);
                }
            });
        }

        /// <summary>
        /// Reads a page in the background and shows it on the main thread, unless a reload came
        /// since; a failed read keeps the rows shown and stops the paging.
        /// </summary>
        private void ReadPage(int offset, int current, Action<List<Equipment>> show)
        {
            Task.Run(() => equipmentService.SearchEquipments(null, offset: offset, limit: PageSize)).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (current != generation)
                    {
                        return;
                    }
                    var ok = task.Status == TaskStatus.RanToCompletion && task.Result != null;
                    hasMore = ok && task.Result.Count == PageSize;
                    if (ok)
                    {
                        show(task.Result);
                    }
                    isLoadingMore = false;
                    IsBusy = false;
                });
            });
        }
    }
}
