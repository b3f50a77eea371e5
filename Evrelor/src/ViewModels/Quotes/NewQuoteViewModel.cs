using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Shared;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Quotes
{
    /// <summary>
    /// The quote (or invoice) form: a new one, or a copy of the one given (SELECTED_INVOICE) to
    /// edit. The customer and site come from their look-ups; lines are added and edited in
    /// AddProductPage (PRODUCT_LINE_SAVED), removed with their cross, and reordered by dragging.
    /// Save stores it with its lines, flagged for the next sync (which gives a new one its
    /// number), tells the list and the quote's page (INVOICE_CHANGED) and goes back.
    /// </summary>
    public class NewQuoteViewModel : BaseViewModel
    {
        private readonly IInvoiceService invoiceService;

        private Invoice quote;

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

        private DateTime quoteDate = DateTime.Today;
        public DateTime QuoteDate
        {
            get => quoteDate;
            set => SetProperty(ref quoteDate, value);
        }

        /// <summary>
        /// The active lines in their order. A new collection is set at each change, as the
        /// sortable list copies the rows it is given.
        /// </summary>
        private ObservableCollection<InvoiceLine> lines = new ObservableCollection<InvoiceLine>();
        public ObservableCollection<InvoiceLine> Lines
        {
            get => lines;
            set => SetProperty(ref lines, value, nameof(Lines), () => OnPropertyChanged(nameof(Total)));
        }

        public decimal Total => Lines.Sum(l => l.TotalPriceWithTax);

        public string LabelClient => Settings.Terminology.GetClientSingularName;

        public string LabelAddress => Settings.Terminology.GetAddressSingularName;

        public string TextAddProduct => Settings.Terminology.GetTitleAddNewProduct;

        public ICommand OnClientFocusedCommand { get; }
        public ICommand OnAddressFocusedCommand { get; }
        public ICommand AddProductCommand { get; }
        public ICommand EditProductCommand { get; }
        public ICommand DeleteProductCommand { get; }
        public ICommand SaveQuoteCommand { get; }

        public NewQuoteViewModel(IInvoiceService invoiceService)
        {
            this.invoiceService = invoiceService;
            OnClientFocusedCommand = new AwaitCommand(OnClientFocused);
            OnAddressFocusedCommand = new AwaitCommand(OnAddressFocused);
            AddProductCommand = new AwaitCommand(AddProduct);
            EditProductCommand = new AwaitCommand<InvoiceLine>(EditProduct);
            DeleteProductCommand = new Command<InvoiceLine>(line => Lines = Lines.Where(l => l != line).ToObservableCollection());
            SaveQuoteCommand = new AwaitCommand(SaveQuote);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var selected = parameters?.GetValue<Invoice>(ContentKey.SELECTED_INVOICE) ?? new Invoice { IsQuote = 1 };
            var isNew = selected.Id == Guid.Empty;
            Title = (selected.IsQuote == 1 ? (isNew ? "page_title_new_quote" : "page_title_edit_quote") : (isNew ? "page_title_new_invoice" : "text_edit_title")).GetValue();
            // A copy read again is edited, so leaving without saving keeps the quote shown as it was.
            quote = isNew ? new Invoice { Id = Guid.NewGuid(), IsQuote = selected.IsQuote } : invoiceService.GetInvoice(selected.Id).Result;
            Client = quote.Client;
            Address = quote.Address;
            QuoteDate = quote.IDate ?? DateTime.Today;
            Lines = quote.Lines.ToObservableCollection();
        }

        public override void OnPushed(NavigationParameters parameters)
        {
            base.OnPushed(parameters);
            MessagingCenter.Subscribe<ClientLookUpViewModel, Client>(this, MessageKey.CLIENT_SELECTED, (sender, picked) =>
            {
                Client = picked;
                Address = null;
            });
            MessagingCenter.Subscribe<AddressLookUpViewModel, Address>(this, MessageKey.ADDRESS_SELECTED, (sender, picked) => Address = picked);
            MessagingCenter.Subscribe<AddProductViewModel, InvoiceLine>(this, MessageKey.PRODUCT_LINE_SAVED, OnLineSaved);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<ClientLookUpViewModel, Client>(this, MessageKey.CLIENT_SELECTED);
            MessagingCenter.Unsubscribe<AddressLookUpViewModel, Address>(this, MessageKey.ADDRESS_SELECTED);
            MessagingCenter.Unsubscribe<AddProductViewModel, InvoiceLine>(this, MessageKey.PRODUCT_LINE_SAVED);
        }

        private async void OnClientFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<ClientLookUpViewModel>();
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// The sites of the customer chosen (all of the user's without one).
        /// </summary>
        private async void OnAddressFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<AddressLookUpViewModel>(new NavigationParameters { { ContentKey.SELECTED_CUSTOMER, Client } });
            tcs.TrySetResult(true);
        }

        private async void AddProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<AddProductViewModel>(new NavigationParameters { { ContentKey.SHOW_PRODUCT_EXIT, true } });
            tcs.TrySetResult(true);
        }

        private async void EditProduct(InvoiceLine line, TaskCompletionSource<bool> tcs)
        {
            if (line.IsProductLine)
            {
                await CoreMethods.PushViewModel<AddProductViewModel>(new NavigationParameters { { ContentKey.SELECTED_PRODUCT, line }, { ContentKey.SHOW_PRODUCT_EXIT, true } });
            }
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// An edited line takes the place of the one it copies; a new one goes last.
        /// </summary>
        private void OnLineSaved(AddProductViewModel sender, InvoiceLine line)
        {
            var list = Lines.ToList();
            var index = list.FindIndex(l => l.Id == line.Id);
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

        /// <summary>
        /// A line dragged from one place to another.
        /// </summary>
        public void MoveLine(int oldIndex, int newIndex)
        {
            var line = Lines[oldIndex];
            Lines.RemoveAt(oldIndex);
            Lines.Insert(newIndex, line);
        }

        private async void SaveQuote(object sender, TaskCompletionSource<bool> tcs)
        {
            quote.FkClientServerId = Client?.ServerId ?? 0;
            quote.FkClientAppliId = Client?.Id ?? Guid.Empty;
            quote.FkAddressServerId = Address?.ServerId ?? 0;
            quote.FkAddressAppliId = Address?.Id ?? Guid.Empty;
            quote.IDate = QuoteDate;
            if (await invoiceService.SaveInvoice(quote, Lines.ToList()))
            {
                MessagingCenter.Send(this, MessageKey.INVOICE_CHANGED);
                await CoreMethods.PopViewModel();
            }
            tcs.SetResult(true);
        }
    }
}
