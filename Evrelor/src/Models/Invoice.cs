using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Models.Response;
using Evrelor.ViewModels.Issues;
using Newtonsoft.Json;
using SQLite;
using TinyMVVM;
using Xamarin.Forms.Extensions;

namespace Evrelor.Models
{
    /// <summary>
    /// An invoice, or a quote (IsQuote 1), of the signed-in user, with its customer, sites and
    /// lines. A status picked in a list row (OnStatusSelectedCommand) is stored flagged for the
    /// next sync, as Expense does.
    /// </summary>
    [Table("Invoice")]
    public class Invoice : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int CodeId { get; set; }

        private string invoiceNumber;
        public string InvoiceNumber
        {
            get => invoiceNumber;
            set => SetProperty(ref invoiceNumber, value);
        }

        public int IsQuote { get; set; }

        public int FkClientServerId { get; set; }

        public Guid FkClientAppliId { get; set; }

        public int FkAddressServerId { get; set; }

        public Guid FkAddressAppliId { get; set; }

        public int FkInterventionAddressServerId { get; set; }

        public int FkInterventionServerId { get; set; }

        public Guid FkInterventionAppliId { get; set; }

        public int FkUserServerId { get; set; }

        public DateTime? IDate { get; set; }

        /// <summary>
        /// The status id, 1 to the size of ListStatus.
        /// </summary>
        private int statusNumber = 1;
        public int StatusNumber
        {
            get => statusNumber;
            set => SetProperty(ref statusNumber, value, nameof(StatusNumber), nameof(SelectedIndex));
        }

        public decimal CachePtHt { get; set; }

        public decimal CacheAmountOfTax { get; set; }

        public decimal CacheTotalToPay { get; set; }

        public string Comment { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        [Ignore, JsonIgnore]
        public string PropertyIgnore => nameof(IsToSync);

        [Ignore, JsonIgnore]
        public Client Client { get; set; }

        [Ignore, JsonIgnore]
        public Address Address { get; set; }

        [Ignore, JsonIgnore]
        public Address InterventionAddress { get; set; }

        [Ignore, JsonIgnore]
        public List<InvoiceLine> Lines { get; set; } = new List<InvoiceLine>();

        [Ignore, JsonIgnore]
        public List<UniteLink> UniteLinks { get; set; } = new List<UniteLink>();

        [Ignore, JsonIgnore]
        public ObservableCollection<MediaLink> MediaLinks { get; set; } = new ObservableCollection<MediaLink>();

        /// <summary>
        /// Zero-based position of the status for a picker: StatusNumber 3 gives 2.
        /// </summary>
        [Ignore, JsonIgnore]
        public int SelectedIndex => StatusNumber - 1;

        /// <summary>
        /// A quote is a draft, sent, accepted or declined; an invoice a draft, unpaid or paid. The
        /// ids are the values of StatusNumber.
        /// </summary>
        [Ignore, JsonIgnore]
        public ObservableCollection<NewIssueViewModel.Status> ListStatus =>
            (IsQuote == 1
                ? new[] { "title_status_Draft", "title_status_InProgress", "title_status_Accepted", "title_status_Decline" }
                : new[] { "title_status_Draft", "title_status_Unpaid", "title_status_Paid" })
            .Select((key, i) => new NewIssueViewModel.Status(i + 1, TranslateExtension.GetValue(key))).ToObservableCollection();

        private NewIssueViewModel.Status selectedStatus;
        [Ignore, JsonIgnore]
        public NewIssueViewModel.Status SelectedStatus
        {
            get => selectedStatus;
            set => SetProperty(ref selectedStatus, value);
        }

        [Ignore, JsonIgnore]
        public ICommand OnStatusSelectedCommand { get; private set; }

        public Invoice()
        {
            OnStatusSelectedCommand = new AwaitCommand(OnStatusSelected);
        }

        public Invoice(InvoiceResponse response) : this()
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// Keeps Id, the app keys, UserId and IsToSync.
        /// </summary>
        public void UpdateFromResponse(InvoiceResponse response)
        {
            ServerId = response.ServerId;
            CodeId = response.CodeId;
            InvoiceNumber = response.InvoiceNumber;
            IsQuote = response.IsQuote;
            FkClientServerId = response.FkClientServerId;
            FkAddressServerId = response.FkAddressServerId;
            FkInterventionAddressServerId = response.FkInterventionAddressServerId;
            FkInterventionServerId = response.FkInterventionServerId;
            FkUserServerId = response.FkUserServerId;
            IDate = response.IDate;
            StatusNumber = response.StatusNumber;
            CachePtHt = response.CachePtHt;
            CacheAmountOfTax = response.CacheAmountOfTax;
            CacheTotalToPay = response.CacheTotalToPay;
            Comment = response.Comment;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }

        /// <summary>
        /// The totals of the active lines become the cached totals shown in the lists.
        /// </summary>
        public void ComputeTotals(IEnumerable<InvoiceLine> lines)
        {
            var active = lines.Where(l => l.IsActif == 1).ToList();
            CachePtHt = active.Sum(l => l.TotalPrice);
            CacheAmountOfTax = active.Sum(l => l.AmountOfTax);
            CacheTotalToPay = active.Sum(l => l.TotalPriceWithTax);
        }

        /// <summary>
        /// The picker also runs this when the row binds its status: only another status is
        /// stored, flagged with the edit time for the next sync. Completes tcs on every path.
        /// </summary>
        private void OnStatusSelected(object obj, TaskCompletionSource<bool> tcs)
        {
            if (obj is NewIssueViewModel.Status status)
            {
                SelectedStatus = status;
                if (status.Id != StatusNumber)
                {
                    StatusNumber = status.Id;
                    EditDate = DateTime.Now;
                    IsToSync = true;
                    App.LocalDb.Update(this);
                }
            }
            tcs.TrySetResult(true);
        }
    }
}
