using System.Windows.Input;
using Evrelor.IServices;
using Evrelor.ViewModels.Quotes;

namespace Evrelor.ViewModels.Invoices
{
    /// <summary>
    /// The invoices list (menu id 6): the quotes' list for the user's invoices, whose rows also
    /// show the intervention's site.
    /// </summary>
    public class InvoicesViewModel : QuotesViewModel
    {
        public ICommand RefreshInvoiceCommand => RefreshQuotesCommand;
        public ICommand LoadMoreInvoiceCommand => LoadMoreQuoteCommand;
        public ICommand SearchInvoiceCommand => SearchQuoteCommand;
        public ICommand AddInvoiceCommand => AddQuoteCommand;

        public InvoicesViewModel(IInvoiceService invoiceService) : base(invoiceService, false)
        {
        }
    }
}
