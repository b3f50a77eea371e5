using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.IServices;
using Evrelor.Models;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    /// <summary>
    /// The signed-in user's invoices and quotes from the local database, with their customer,
    /// sites, lines, custom fields and files; a saved one and its lines are flagged for the next
    /// sync. A customer, site or line belongs to an invoice by its server id, or by its Guid for
    /// one made on the device.
    /// </summary>
    public class InvoiceService : BaseService, IInvoiceService
    {
        /// <summary>
        /// The active quotes (or invoices) whose number, customer, site or comment contains the
        /// key (case and accents ignored; a blank key lists them all), latest first, from offset,
        /// each with its customer and sites. limit 0 = all.
        /// </summary>
        public Task<List<Invoice>> GetInvoices(bool isQuote, string searchKey, int offset, int limit)
        {
            var userId = CurrentUser.Id;
            var quote = isQuote ? 1 : 0;
            var key = searchKey?.Trim();
            var invoices = App.LocalDb.Table<Invoice>().Where(i => i.UserId == userId && i.IsActif == 1 && i.IsQuote == quote).ToList();
            var clients = App.LocalDb.Table<Client>().Where(c => c.UserId == userId).ToList();
            var addresses = App.LocalDb.Table<Address>().Where(a => a.UserId == userId).ToList();
            foreach (var invoice in invoices)
            {
                FillRelations(invoice, clients, addresses);
            }
            IEnumerable<Invoice> found = invoices
                .Where(i => string.IsNullOrEmpty(key)
                    || (i.InvoiceNumber?.UnSignContains(key) ?? false)
                    || (i.Client?.Title?.UnSignContains(key) ?? false)
                    || (i.Address?.FullAddress?.UnSignContains(key) ?? false)
                    || (i.Comment?.UnSignContains(key) ?? false))
                .OrderByDescending(i => i.IDate ?? DateTime.MinValue)
                .ThenByDescending(i => i.CodeId)
                .Skip(offset);
            if (limit > 0)
            {
                found = found.Take(limit);
            }
            return Task.FromResult(found.ToList());
        }

        /// <summary>
        /// One of the user's invoices or quotes with its customer, sites, active lines in order,
        /// custom fields and files; null if none.
        /// </summary>
        public Task<Invoice> GetInvoice(Guid id)
        {
            var userId = CurrentUser.Id;
            var invoice = App.LocalDb.Table<Invoice>().FirstOrDefault(i => i.Id == id && i.UserId == userId);
            if (invoice == null)
            {
                return Task.FromResult<Invoice>(null);
            }
            FillRelations(invoice, App.LocalDb.Table<Client>().Where(c => c.UserId == userId).ToList(),
                App.LocalDb.Table<Address>().Where(a => a.UserId == userId).ToList());
            invoice.Lines = Lines(invoice).Where(l => l.IsActif == 1).OrderBy(l => l.Position).ToList();
            var unites = App.LocalDb.Table<Unite>().Where(u => u.UserId == userId).ToList();
            invoice.UniteLinks = App.LocalDb.Table<UniteLink>().Where(l => l.UserId == userId && l.IsActif == 1 && l.LinkTableName == "invoice").ToList()
                .Where(l => (invoice.ServerId > 0 && l.FkLinkServerId == invoice.ServerId) || l.FkLinkAppliId == invoice.Id)
                .Select(l =>
                {
                    l.Unite = unites.FirstOrDefault(u => u.ServerId == l.FkUniteServerId);
                    return l;
                })
                .OrderBy(l => l.Unite?.Position ?? int.MaxValue)
                .ToList();
            var medias = App.LocalDb.Table<Media>().Where(m => m.UserId == userId && m.IsActif == 1).ToList();
            invoice.MediaLinks = App.LocalDb.Table<MediaLink>().Where(l => l.UserId == userId && l.IsActif == 1 && !l.IsDelete).ToList()
                .Where(l => (l.LinkTable == "invoice" || l.LinkTable == "quote")
                    && ((invoice.ServerId > 0 && l.FkColumnServerId == invoice.ServerId) || l.FkColumnAppliId == invoice.Id))
                .Select(l =>
                {
                    l.Media = medias.FirstOrDefault(m => l.FkMediaServerId > 0 ? m.ServerId == l.FkMediaServerId : m.Id == l.FkMediaAppliId);
                    return l;
                })
                .Where(l => l.Media != null)
                .ToObservableCollection();
            return Task.FromResult(invoice);
        }

        /// <summary>
        /// Stores the invoice (new or edited) with its lines in the order given (Position from 1)
        /// and its totals; lines no longer given are made inactive; every row written is flagged
        /// for the next sync. False when nothing could be written.
        /// </summary>
        public Task<bool> SaveInvoice(Invoice invoice, IList<InvoiceLine> lines)
        {
            var userId = CurrentUser.Id;
            var now = DateTime.Now;
            var saved = false;
            App.LocalDb.RunInTransaction(() =>
            {
                foreach (var removed in Lines(invoice).Where(l => l.IsActif == 1 && !lines.Any(k => k.Id == l.Id)))
                {
                    removed.IsActif = 0;
                    removed.EditDate = now;
                    removed.IsToSync = true;
                    App.LocalDb.Update(removed);
                }
                for (var i = 0; i < lines.Count; i++)
                {
                    var line = lines[i];
                    line.Id = line.Id == Guid.Empty ? Guid.NewGuid() : line.Id;
                    line.UserId = userId;
                    line.FkInvoiceAppliId = invoice.Id;
                    line.FkInvoiceServerId = invoice.ServerId;
                    line.Position = i + 1;
                    line.EditDate = now;
                    line.IsToSync = true;
                    App.LocalDb.InsertOrReplace(line);
                }
                invoice.UserId = userId;
                invoice.FkUserServerId = invoice.FkUserServerId > 0 ? invoice.FkUserServerId : userId;
                invoice.ComputeTotals(lines);
                invoice.EditDate = now;
                invoice.IsToSync = true;
                saved = App.LocalDb.InsertOrReplace(invoice) > 0;
            });
            return Task.FromResult(saved);
        }

        /// <summary>
        /// A new invoice of today for the intervention's customer and site, whose lines are the
        /// intervention's products (named as the catalogue names them, else by their note),
        /// stored for the next sync.
        /// </summary>
        public async Task<Invoice> CreateInvoiceFromIntervention(Intervention intervention)
        {
            var userId = CurrentUser.Id;
            var products = App.LocalDb.Table<Product>().Where(p => p.UserId == userId).ToList();
            var invoice = new Invoice
            {
                Id = Guid.NewGuid(),
                IsQuote = 0,
                IDate = DateTime.Today,
                FkClientServerId = intervention.FkClientServerId,
                FkClientAppliId = intervention.FkClientAppId,
                FkAddressServerId = intervention.FkAddressServerId,
                FkAddressAppliId = intervention.FkAddressAppId,
                FkInterventionAddressServerId = intervention.FkAddressServerId,
                FkInterventionServerId = intervention.ServerId,
                FkInterventionAppliId = intervention.Id,
            };
            var lines = (intervention.LinkInterventionProducts ?? new List<LinkInterventionProduct>()).Select(link =>
            {
                var line = new InvoiceLine
                {
                    Id = Guid.NewGuid(),
                    FkProductServerId = link.FkProductServerId,
                    Label = products.FirstOrDefault(p => p.ServerId > 0 && p.ServerId == link.FkProductServerId)?.Nom ?? link.MoreInfo,
                    Quantity = link.Quantity,
                    PriceUnit = link.PriceUnit,
                    RateOfTax = link.RateOfTax,
                };
                line.ComputeTotals();
                return line;
            }).ToList();
            await SaveInvoice(invoice, lines);
            return await GetInvoice(invoice.Id);
        }

        private static void FillRelations(Invoice invoice, List<Client> clients, List<Address> addresses)
        {
            invoice.Client = clients.FirstOrDefault(c => invoice.FkClientServerId > 0 ? c.ServerId == invoice.FkClientServerId : invoice.FkClientAppliId != Guid.Empty && c.Id == invoice.FkClientAppliId);
            invoice.Address = addresses.FirstOrDefault(a => invoice.FkAddressServerId > 0 ? a.ServerId == invoice.FkAddressServerId : invoice.FkAddressAppliId != Guid.Empty && a.Id == invoice.FkAddressAppliId);
            invoice.InterventionAddress = invoice.FkInterventionAddressServerId > 0 ? addresses.FirstOrDefault(a => a.ServerId == invoice.FkInterventionAddressServerId) : null;
        }

        /// <summary>
        /// Every stored line of the invoice, active or not.
        /// </summary>
        private List<InvoiceLine> Lines(Invoice invoice)
        {
            var userId = CurrentUser.Id;
            return App.LocalDb.Table<InvoiceLine>().Where(l => l.UserId == userId).ToList()
                .Where(l => (invoice.ServerId > 0 && l.FkInvoiceServerId == invoice.ServerId) || l.FkInvoiceAppliId == invoice.Id)
                .ToList();
        }
    }
}
