using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Equipments;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Shared
{
    /// <summary>
    /// Picks an equipment for another screen: the user's equipment (the given customer's only,
    /// SELECTED_CUSTOMER) narrowed by the search key or a scanned QR code, a hundred at a time; a
    /// tapped one is sent as EQUIPMENT_SELECTED (sender EquipmentLookUpViewModel) and the page
    /// closes. The list is read again each time the page shows, so an equipment just added is
    /// there.
    /// </summary>
    public class EquipmentLookUpViewModel : BaseViewModel
    {
        private const int PageSize = 100;

        private readonly IEquipmentService equipmentService;

        private Client client;

        /// <summary>
        /// Counts the searches; an answer to an earlier one is dropped.
        /// </summary>
        private int generation;

        public string TitleSearchEquipment => Settings.Terminology.GetTitleSearchEquipment;

        private string searchKey;
        public string SearchKey
        {
            get => searchKey;
            set => SetProperty(ref searchKey, value, onChanged: Search);
        }

        private ObservableCollection<Equipment> listEquipment = new ObservableCollection<Equipment>();
        public ObservableCollection<Equipment> ListEquipment
        {
            get => listEquipment;
            set => SetProperty(ref listEquipment, value);
        }

        public bool CanChanged => AppSettings.UserCanCreateEquipment;

        public ICommand EquipmentSelectedCommand { get; }
        public ICommand LoadMoreEquipmentCommand { get; }
        public ICommand ScanQRCommand { get; }
        public ICommand AddEquipmentCommand { get; }
        public ICommand CancelSearchCommand { get; }

        public EquipmentLookUpViewModel(IEquipmentService equipmentService)
        {
            this.equipmentService = equipmentService;
            EquipmentSelectedCommand = new AwaitCommand<Equipment>(EquipmentSelected);
            LoadMoreEquipmentCommand = new Command(LoadMore);
            ScanQRCommand = new AwaitCommand(ScanQR);
            AddEquipmentCommand = new AwaitCommand(AddEquipment);
            CancelSearchCommand = new AwaitCommand(CancelSearch);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            client = parameters?.GetValue<Client>(ContentKey.SELECTED_CUSTOMER);
        }

        protected override void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            Search();
        }

        /// <summary>
        /// Reads the first page of matching equipment in the background (all for a blank key).
        /// </summary>
        private void Search()
        {
            var current = ++generation;
            Read(0).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (current == generation && task.Status == TaskStatus.RanToCompletion)
                    {
                        ListEquipment = task.Result.ToObservableCollection();
                    }
                });
            });
        }

        /// <summary>
        /// The next page, as the list reaches its end.
        /// </summary>
        private void LoadMore()
        {
            var current = generation;
            Read(ListEquipment.Count).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (current == generation && task.Status == TaskStatus.RanToCompletion)
                    {
                        ListEquipment.AddRange(task.Result);
                    }
                });
            });
        }

        private Task<List<Equipment>> Read(int offset)
        {
            var key = SearchKey;
            var clientId = client?.ServerId ?? 0;
            return Task.Run(async () => await equipmentService.SearchEquipments(key, clientId: clientId, offset: offset, limit: PageSize) ?? new List<Equipment>());
        }

        /// <summary>
        /// A QR code "type=equipement&amp;id=N" searches equipment number N; any other code is
        /// searched as text.
        /// </summary>
        private async void ScanQR(object sender, TaskCompletionSource<bool> tcs)
        {
            tcs.TrySetResult(true);
            if (!await CameraHelper.CheckCameraPermission())
            {
                return;
            }
            var barcode = await BarcodeHelper.Instance.ScanGeneralBarcode();
            if (string.IsNullOrEmpty(barcode))
            {
                return;
            }
            var id = Regex.Match(barcode, "type=equipement&id=(\\d+)", RegexOptions.IgnoreCase);
            SearchKey = id.Success ? id.Groups[1].Value : barcode;
        }

        private async void EquipmentSelected(Equipment equipment, TaskCompletionSource<bool> tcs)
        {
            if (equipment != null)
            {
                MessagingCenter.Send(this, MessageKey.EQUIPMENT_SELECTED, equipment);
                await CoreMethods.PopViewModel();
            }
            tcs.TrySetResult(true);
        }

        private async void AddEquipment(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewEquipmentViewModel>();
            tcs.TrySetResult(true);
        }

        private async void CancelSearch(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PopViewModel();
            tcs.TrySetResult(true);
        }
    }
}
