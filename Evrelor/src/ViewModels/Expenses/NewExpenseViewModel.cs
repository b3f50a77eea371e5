using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Common;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Quotes;
using Evrelor.ViewModels.Shared;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Expenses
{
    /// <summary>
    /// The expense form: a new expense (EXPENSE_MODE New), or the one given (SELECTED_EXPENSE,
    /// Modify) read again to edit. Date, category and comment; the lines are added and edited in
    /// AddProductPage (PRODUCT_LINE_SAVED) and removed with their cross, the totals following
    /// them; a file opens in the media page (MEDIA_SAVED stores its change). Save stores the
    /// expense with its lines, flagged for the next sync, tells the list and the detail
    /// (EXPENSE_CHANGED) and goes back.
    /// </summary>
    public class NewExpenseViewModel : BaseViewModel
    {
        private readonly IExpenseService expenseService;

        private Expense expense;
        public Expense Expense
        {
            get => expense;
            set => SetProperty(ref expense, value);
        }

        private DateTime exDate = DateTime.Today;
        public DateTime ExDate
        {
            get => exDate;
            set => SetProperty(ref exDate, value);
        }

        private ObservableCollection<ExpenseCategory> listCategory = new ObservableCollection<ExpenseCategory>();
        public ObservableCollection<ExpenseCategory> ListCategory
        {
            get => listCategory;
            set => SetProperty(ref listCategory, value);
        }

        private ExpenseCategory selectedCategory;
        public ExpenseCategory SelectedCategory
        {
            get => selectedCategory;
            set => SetProperty(ref selectedCategory, value);
        }

        /// <summary>
        /// The active lines in their order. A new collection is set at each change, and the
        /// totals with it.
        /// </summary>
        private ObservableCollection<ExpenseProduct> lines = new ObservableCollection<ExpenseProduct>();
        public ObservableCollection<ExpenseProduct> Lines
        {
            get => lines;
            set => SetProperty(ref lines, value, nameof(Lines), () =>
            {
                OnPropertyChanged(nameof(TotalPrice));
                OnPropertyChanged(nameof(TotalAmountOfTax));
                OnPropertyChanged(nameof(TotalPriceWithTax));
            });
        }

        public decimal TotalPrice => Lines.Sum(l => l.TotalPrice);

        public decimal TotalAmountOfTax => Lines.Sum(l => l.AmountOfTax);

        public decimal TotalPriceWithTax => Lines.Sum(l => l.TotalPriceWithTax);

        public string TextAddProduct => Settings.Terminology.GetTitleAddNewProduct;

        public ICommand AddProductCommand { get; }
        public ICommand EditProductCommand { get; }
        public ICommand DeleteProductCommand { get; }
        public ICommand ViewMediaCommand { get; }
        public ICommand SaveExpenseCommand { get; }

        public NewExpenseViewModel(IExpenseService expenseService)
        {
            this.expenseService = expenseService;
            AddProductCommand = new AwaitCommand(AddProduct);
            EditProductCommand = new AwaitCommand<ExpenseProduct>(EditProduct);
            DeleteProductCommand = new Command<ExpenseProduct>(line => Lines = Lines.Where(l => l != line).ToObservableCollection());
            ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
            SaveExpenseCommand = new AwaitCommand(SaveExpense);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var selected = parameters?.GetValue<Expense>(ContentKey.SELECTED_EXPENSE);
            var isNew = parameters?.GetValue<EditMode>(ContentKey.EXPENSE_MODE) != EditMode.Modify || selected == null;
            Title = (isNew ? "title_add_expense" : "page_title_edit_expense").GetValue();
            // A copy read again is edited, so leaving without saving keeps the expense shown as it was.
            Expense = isNew
                ? new Expense { Id = Guid.NewGuid(), IsActif = 1, FkUserServerId = CurrentUser.Id, MediaLinks = new ObservableCollection<MediaLink>(), LinkExpenseProducts = new ObservableCollection<ExpenseProduct>() }
                : expenseService.GetExpenseDetail(selected.Id).Result;
            ExDate = Expense.ExDate ?? DateTime.Today;
            ListCategory = expenseService.GetCategories().Result.ToObservableCollection();
            SelectedCategory = ListCategory.FirstOrDefault(c => c.ServerId == Expense.FkCategoryServerId);
            Lines = Expense.LinkExpenseProducts.ToObservableCollection();
        }

        public override void OnPushed(NavigationParameters parameters)
        {
            base.OnPushed(parameters);
            MessagingCenter.Subscribe<AddProductViewModel, InvoiceLine>(this, MessageKey.PRODUCT_LINE_SAVED, OnLineSaved);
            MessagingCenter.Subscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, OnMediaSaved);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<AddProductViewModel, InvoiceLine>(this, MessageKey.PRODUCT_LINE_SAVED);
            MessagingCenter.Unsubscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED);
        }

        /// <summary>
        /// A free line (no product look-up, no discount): the line form works on an invoice line.
        /// </summary>
        private async void AddProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<AddProductViewModel>(new NavigationParameters { { ContentKey.SHOW_PRODUCT_EXIT, false } });
            tcs.TrySetResult(true);
        }

        private async void EditProduct(ExpenseProduct line, TaskCompletionSource<bool> tcs)
        {
            var invoiceLine = new InvoiceLine { Id = line.Id, Label = line.Name, Quantity = line.Qty, PriceUnit = line.PriceUnit, RateOfTax = line.RateOfTax };
            invoiceLine.ComputeTotals();
            await CoreMethods.PushViewModel<AddProductViewModel>(new NavigationParameters { { ContentKey.SELECTED_PRODUCT, invoiceLine }, { ContentKey.SHOW_PRODUCT_EXIT, false } });
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// The line form's line becomes an expense line: an edited one takes the place of the one
        /// it copies (keeping its server id), a new one goes last.
        /// </summary>
        private void OnLineSaved(AddProductViewModel sender, InvoiceLine saved)
        {
            var list = Lines.ToList();
            var index = list.FindIndex(l => l.Id == saved.Id);
            var line = index >= 0 ? list[index].DeepCopy() : new ExpenseProduct { Id = saved.Id, IsActif = 1 };
            line.Name = saved.Label;
            line.Qty = saved.Quantity;
            line.PriceUnit = saved.PriceUnit;
            line.RateOfTax = saved.RateOfTax;
            line.PriceUnitWithTax = Math.Round(saved.PriceUnit * (1 + saved.RateOfTax / 100), 2);
            line.TotalPrice = saved.TotalPrice;
            line.AmountOfTax = saved.AmountOfTax;
            line.TotalPriceWithTax = saved.TotalPriceWithTax;
            if (index >= 0)
            {
                list[index] = line;
            }
            else
            {
                list.Add(line);
            }
            Lines = list.ToObservableCollection();
        }

        private async void ViewMedia(MediaLink mediaLink, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<MediaDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_MEDIA, mediaLink } });
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// The media page's legend or deletion is stored; a deleted file leaves the strip.
        /// </summary>
        private void OnMediaSaved(MediaDetailViewModel sender, MediaLink mediaLink)
        {
            MediaHelper.SaveMediaChange(mediaLink);
            var shown = Expense.MediaLinks.FirstOrDefault(m => m.Id == mediaLink.Id);
            if (shown != null && mediaLink.IsDelete)
            {
                Expense.MediaLinks.Remove(shown);
            }
            else if (shown != null)
            {
                Expense.MediaLinks[Expense.MediaLinks.IndexOf(shown)] = mediaLink;
            }
        }

        private async void SaveExpense(object sender, TaskCompletionSource<bool> tcs)
        {
            Expense.ExDate = ExDate;
            Expense.FkCategoryServerId = SelectedCategory?.ServerId ?? 0;
            if (await expenseService.SaveExpense(Expense, Lines.ToList()))
            {
                MessagingCenter.Send(this, MessageKey.EXPENSE_CHANGED);
                await CoreMethods.PopViewModel();
            }
            tcs.TrySetResult(true);
        }
    }
}
