/*
 * Expense model kept in the local SQLite "Expense" table and exchanged as JSON under short "ex…"
 * keys; the attributes on each member decide whether it reaches either side. An instance is built
 * from an ExpenseResponse, or refreshed in place by UpdateFromResponse, which copies the same
 * fields but keeps the local Guid key. Status is held three ways: StatusIndex (stored and
 * serialized), StatusNumber (not stored) and SelectedStatus (the entry picked from ListStatus).
 * The status command updates these together and, on the expense pages, flags the row for sync and
 * saves it.
 */
using Newtonsoft.Json;
using Evrelor.Constants;
using Evrelor.Models.Response;
using Evrelor.ViewModels.Issues;
using Evrelor.Views.Expenses;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Models
{
    [Table("Expense")]
    public class Expense : BaseModel
    {
        /// <summary>
        /// Local Guid key. The response constructor takes it from response.K when that parses and
        /// generates one otherwise; UpdateFromResponse never changes it.
        /// </summary>
        [JsonProperty("exId"), PrimaryKey]
        public Guid Id { get; set; }

        [JsonProperty("exIdServer")]
        public int ServerId { get; set; }

        [JsonProperty("exFkUserServerId")]
        public int FkUserServerId { get; set; }

        [JsonProperty("exFkUserUUID")]
        public Guid FkUserUUID { get; set; }

        [JsonProperty("exUserId")]
        public int UserId { get; set; }

        [JsonProperty("exDate")]
        public DateTime? ExDate { get; set; }

        [JsonProperty("exFkCategoryServerId")]
        public int FkCategoryServerId { get; set; }

        [JsonProperty("exCachePrice")]
        public decimal CachePrice { get; set; }

        [JsonProperty("exCacheAmountOfTax")]
        public decimal CacheAmountOfTax { get; set; }

        [JsonProperty("exCachePriceWithTax")]
        public decimal CachePriceWithTax { get; set; }

        string exNumber;
        [JsonProperty("exCode")]
        public string ExNumber
        {
            get => exNumber;
            set => SetProperty(ref exNumber, value);
        }

        [JsonProperty("exComment")]
        public string Comment { get; set; }

        [JsonProperty("exOn")]
        public int IsActif { get; set; }

        [JsonProperty("exModifOn")]
        public DateTime? EditDate { get; set; }


        /// <summary>
        /// Not stored in SQLite, but still serialized. It starts at 1, and the status command
        /// copies StatusIndex into it.
        /// </summary>
        int statusNumber = 1;
        [Ignore]
        public int StatusNumber
        {
            get => statusNumber;
            set => SetProperty(ref statusNumber, value);
        }

        /// <summary>
        /// One-based status id, stored and serialized as "exType". It matches the Status ids 1 to 4
        /// built in ListStatus and defaults to 1.
        /// </summary>
        [JsonProperty("exType")]
        public int StatusIndex { get; set; } = 1;

        /// <summary>
        /// Zero-based position in ListStatus. For example, StatusIndex 3 gives 2, the third entry,
        /// which uses the "title_status_Paid" key. A StatusIndex of 0 gives -1.
        /// </summary>
        [Ignore, JsonIgnore]
        public int SelectedIndex => StatusIndex - 1;

        User user;
        [Ignore]
        public User User
        {
            get => user;
            set => SetProperty(ref user, value);
        }

        [Ignore, JsonIgnore]
        public string CodeDisplay
        {
            // A null or empty ExNumber gives an empty string; otherwise the value gets a "#"
            // prefix, so "A17" becomes "#A17".
            get => string.IsNullOrEmpty(ExNumber) ? "" : "#" + ExNumber;
        }

        ExpenseCategory expenseCategory;
        [Ignore]
        public ExpenseCategory ExpenseCategory
        {
            get => expenseCategory;
            set => SetProperty(ref expenseCategory, value);
        }

        [JsonIgnore]
        public ObservableCollection<NewIssueViewModel.Status> ListStatus
        {
            get
            {
                // A new collection with freshly translated titles is built on every read. Repeated
                // gets therefore return different instances, always ordered by ids 1, 2, 3, 4.
                var statusList = new ObservableCollection<NewIssueViewModel.Status>();
                statusList.Add(new NewIssueViewModel.Status(1, TranslateExtension.GetValue("title_status_InProgress")));
                statusList.Add(new NewIssueViewModel.Status(2, TranslateExtension.GetValue("title_status_Accepted_Payer")));
                statusList.Add(new NewIssueViewModel.Status(3, TranslateExtension.GetValue("title_status_Paid")));
                statusList.Add(new NewIssueViewModel.Status(4, TranslateExtension.GetValue("title_status_Rejected")));
                return statusList;
            }
        }

        NewIssueViewModel.Status selectedStatus;
        [Ignore]
        public NewIssueViewModel.Status SelectedStatus
        {
            get => selectedStatus; set => SetProperty(ref selectedStatus, value);
        }

        ObservableCollection<ExpenseProduct> linkExpenseProducts;
        [Ignore]
        public ObservableCollection<ExpenseProduct> LinkExpenseProducts
        {
            get => linkExpenseProducts; set => SetProperty(ref linkExpenseProducts, value);
        }

        [Ignore]
        public ObservableCollection<MediaLink> MediaLinks
        {
            get; set;
        }


        #region Commands

        [Ignore, JsonIgnore]
        public ICommand OnStatusSelectedCommand
        {
            get;
            private set;
        }

        #endregion

        public Expense()
        {
            OnStatusSelectedCommand = new AwaitCommand(OnStatusSelected);
        }

        private void OnStatusSelected(object obj, System.Threading.Tasks.TaskCompletionSource<bool> tcs)
        {
            // A null parameter skips every change, and only the task is completed.
            if (obj != null)
            {
                SelectedStatus = obj as NewIssueViewModel.Status;
                // StatusNumber is first re-synced to the current, unchanged StatusIndex. It takes
                // the new id below only when the selection differs.
                StatusNumber = StatusIndex;
                if (SelectedStatus.Id != StatusIndex)
                {
                    // MainPage is the module's navigation page. Only the expenses list and detail
                    // pages persist the change. Any other page only updates the in-memory status.
                    if ((App.Current.MainPage as NavigationPage).CurrentPage is ExpensesPage
                       || (App.Current.MainPage as NavigationPage).CurrentPage is ExpenseDetailPage)
                    {
                        // Index and number are set first, then EditDate in UTC and IsToSync.
                        // App.LocalDb.Update therefore writes the row with the new status already
                        // flagged for sync.
                        StatusIndex = SelectedStatus.Id;
                        StatusNumber = StatusIndex;
                        EditDate = DateTime.UtcNow;
                        IsToSync = true;
                        App.LocalDb.Update(this);
                        if ((App.Current.MainPage as NavigationPage).CurrentPage is ExpenseDetailPage)
                        {
                            // Only the detail page broadcasts EXPENSE_CHANGED, with this expense
                            // as sender; the list page only persists.
                            MessagingCenter.Send(this, MessageKey.EXPENSE_CHANGED);
                        }
                    }
                    else
                    {
                        // EditDate and IsToSync keep their previous values here, and nothing is
                        // written to the local database.
                        StatusIndex = SelectedStatus.Id;
                        StatusNumber = StatusIndex;
                    }
                }
            }
            // Completes the command's task with true on every path, including a null parameter.
            tcs.TrySetResult(true);
        }



        /// <summary>
        /// Stored in SQLite and, since it carries no JsonIgnore here, also serialized. It is set
        /// true when a status change is saved from an expense page, and the response constructor
        /// leaves it false.
        /// </summary>
        public bool IsToSync { get; set; }
        /// <summary>
        /// Comma-separated names of properties to leave out, built with nameof; it currently yields
        /// just "IsToSync".
        /// </summary>
        public string PropertyIgnore
        {
            get => String.Join
            (",", new string[] {
                   nameof(IsToSync),
            });
        }

        /// <summary>
        /// FKUserId from the response feeds both UserId and FkUserServerId. FkUserUUID, the
        /// navigation properties and IsToSync keep their defaults.
        /// </summary>
        public Expense(ExpenseResponse response)
        {
            Guid guid;
            // A blank or malformed K falls back to a fresh Guid, so each call for such a response
            // yields a different local key.
            if (!string.IsNullOrWhiteSpace(response.K) && Guid.TryParse(response.K, out guid))
            {
                Id = guid;
            }
            else
            {
                Id = Guid.NewGuid();
            }
            ServerId = response.ServerId;
            UserId = response.FKUserId;
            StatusIndex = response.StatusIndex;
            FkCategoryServerId = response.FkCategoryServerId;
            CachePrice = response.CachePrice;
            CacheAmountOfTax = response.CacheAmountOfTax;
            CachePriceWithTax = response.CachePriceWithTax;
            Comment = response.Comment;
            EditDate = response.EditDate;
            IsActif = response.IsActif;
            ExNumber = response.Code;
            FkUserServerId = response.FKUserId;
            ExDate = response.ExDate;
        }

        public void UpdateFromResponse(ExpenseResponse response)
        {
            // Same mapping as the response constructor minus Id, so the SQLite primary key of an
            // existing row stays the same across refreshes.
            ServerId = response.ServerId;
            UserId = response.FKUserId;
            StatusIndex = response.StatusIndex;
            FkCategoryServerId = response.FkCategoryServerId;
            CachePrice = response.CachePrice;
            CacheAmountOfTax = response.CacheAmountOfTax;
            CachePriceWithTax = response.CachePriceWithTax;
            Comment = response.Comment;
            EditDate = response.EditDate;
            IsActif = response.IsActif;
            ExNumber = response.Code;
            FkUserServerId = response.FKUserId;
            ExDate = response.ExDate;
        }

    }
}
