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
    /// The signed-in user's customers from the local database, with their addresses and
    /// interventions; a saved customer and its addresses are flagged for the next sync.
    /// An address or intervention belongs to a customer by its server id, or by its Guid for a
    /// customer made on the device.
    /// </summary>
    public class ClientService : BaseService, IClientService
    {
        /// <summary>
        /// The active customers whose number, name, company, contact or e-mail contains the key
        /// (case and accents ignored; a blank key lists them all), by name, from offset, each
        /// with its addresses. limit 0 = all.
        /// </summary>
        public Task<List<Client>> GetClients(string searchKey, bool descending, int offset, int limit)
        {
            var userId = CurrentUser.Id;
            var key = searchKey?.Trim();
            IEnumerable<Client> clients = App.LocalDb.Table<Client>().Where(c => c.UserId == userId && c.IsActif == 1).ToList()
                .Where(c => string.IsNullOrEmpty(key)
                    || (c.Code?.Contains(key) ?? false)
                    || (c.Title?.UnSignContains(key) ?? false)
                    || (c.Societe?.UnSignContains(key) ?? false)
                    || c.FullName.UnSignContains(key)
                    || (c.Email?.UnSignContains(key) ?? false));
            clients = descending
                ? clients.OrderByDescending(c => c.Title, StringComparer.CurrentCultureIgnoreCase)
                : clients.OrderBy(c => c.Title, StringComparer.CurrentCultureIgnoreCase);
            clients = clients.Skip(offset);
            if (limit > 0)
            {
                clients = clients.Take(limit);
            }
            var list = clients.ToList();
            if (list.Count > 0)
            {
                var addresses = ActiveAddresses();
                foreach (var client in list)
                {
                    client.Addresses = addresses.Where(a => Owns(client, a)).ToObservableCollection();
                }
            }
            return Task.FromResult(list);
        }

        /// <summary>
        /// One of the user's customers with its active addresses; null if none.
        /// </summary>
        public Task<Client> GetClient(Guid id)
        {
            var userId = CurrentUser.Id;
            var client = App.LocalDb.Table<Client>().FirstOrDefault(c => c.Id == id && c.UserId == userId);
            if (client != null)
            {
                client.Addresses = ActiveAddresses().Where(a => Owns(client, a)).ToObservableCollection();
            }
            return Task.FromResult(client);
        }

        /// <summary>
        /// The customer's active interventions on the device, latest first, each with its address,
        /// from offset. limit 0 = all.
        /// </summary>
        public Task<List<Intervention>> GetClientInterventions(Client client, int offset, int limit)
        {
            var userId = CurrentUser.Id;
            IEnumerable<Intervention> interventions = App.LocalDb.Table<Intervention>().Where(i => i.UserId == userId && i.IsActif == 1).ToList()
                .Where(i => i.FkClientServerId > 0 ? client.ServerId > 0 && i.FkClientServerId == client.ServerId : i.FkClientAppId == client.Id)
                .OrderByDescending(i => i.DoneDateStart ?? i.PlanningDateStart ?? DateTime.MinValue)
                .ThenByDescending(i => i.Code)
                .Skip(offset);
            if (limit > 0)
            {
                interventions = interventions.Take(limit);
            }
            var list = interventions.ToList();
            if (list.Count > 0)
            {
                var addresses = App.LocalDb.Table<Address>().Where(a => a.UserId == userId).ToList();
                foreach (var i in list)
                {
                    i.Client = client;
                    i.Address = addresses.FirstOrDefault(a => i.FkAddressServerId > 0 ? a.ServerId == i.FkAddressServerId : i.FkAddressAppId != Guid.Empty && a.Id == i.FkAddressAppId);
                }
            }
            return Task.FromResult(list);
        }

        /// <summary>
        /// Stores the customer (new or edited) and its addresses as the form left them: new
        /// addresses are added to it, those removed from the form are made inactive; every row
        /// written is flagged for the next sync. False when nothing could be written.
        /// </summary>
        public Task<bool> SaveClient(Client client, IList<Address> addresses)
        {
            var userId = CurrentUser.Id;
            var now = DateTime.Now;
            var saved = false;
            App.LocalDb.RunInTransaction(() =>
            {
                client.UserId = userId;
                client.IsActif = 1;
                client.EditDate = now;
                client.IsToSync = true;
                if (App.LocalDb.Find<Client>(client.Id) == null)
                {
                    client.AddDate = now;
                    saved = App.LocalDb.Insert(client) > 0;
                }
                else
                {
                    saved = App.LocalDb.Update(client) > 0;
                }
                if (!saved)
                {
                    return;
                }

                var kept = (addresses ?? new List<Address>()).ToList();
                foreach (var removed in ActiveAddresses().Where(a => Owns(client, a) && !kept.Any(k => k.Id == a.Id)))
                {
                    removed.IsActif = 0;
                    removed.EditDate = now;
                    removed.IsToSync = true;
                    App.LocalDb.Update(removed);
                }
                foreach (var address in kept.Where(a => a.Id == Guid.Empty || App.LocalDb.Find<Address>(a.Id) == null))
                {
                    address.Id = address.Id == Guid.Empty ? Guid.NewGuid() : address.Id;
                    address.UserId = userId;
                    address.FkClientAppliId = client.Id;
                    address.FkClientServerId = client.ServerId;
                    address.IsActif = 1;
                    address.AddDate = now;
                    address.EditDate = now;
                    address.IsToSync = true;
                    App.LocalDb.Insert(address);
                }
            });
            return Task.FromResult(saved);
        }

        /// <summary>
        /// The user's active addresses, by street.
        /// </summary>
        List<Address> ActiveAddresses()
        {
            var userId = CurrentUser.Id;
            return App.LocalDb.Table<Address>().Where(a => a.UserId == userId && a.IsActif == 1).ToList()
                .OrderBy(a => a.Adresse, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }

        static bool Owns(Client client, Address address)
        {
            return address.FkClientServerId > 0
                ? client.ServerId > 0 && address.FkClientServerId == client.ServerId
                : address.FkClientAppliId == client.Id;
        }
    }
}
