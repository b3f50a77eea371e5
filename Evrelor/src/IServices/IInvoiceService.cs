/*
 * Contract for invoices and quotes, which share one model: a paged search with an isQuote flag,
 * one invoice by Guid, a save together with its lines, and an invoice built from an intervention.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IInvoiceService
    {
        Task<List<Invoice>> GetInvoices(bool isQuote, string searchKey, int offset, int limit);

        Task<Invoice> GetInvoice(Guid id);

        Task<bool> SaveInvoice(Invoice invoice, IList<InvoiceLine> lines);

        Task<Invoice> CreateInvoiceFromIntervention(Intervention intervention);
    }
}
