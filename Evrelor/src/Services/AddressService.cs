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
    /// The signed-in user's addresses (sites) from the local database: the list and its search a
    /// page at a time, one address with its customer and its interventions, and the customers the
    /// look-up offers. A relation is found by server id, or by Guid for rows made on the device.
    /// </summary>
    public class AddressService : BaseService, IAddressService
    {
        public AddressService()
        {
        }

        /// <summary>
        /// The user's active addresses whose number, company, street, postal code, town, building
        /// code, names, e-mail or phone contains the key (case and accents ignored; a blank key
        /// gives them all), only the customer's when one is given; by company then street, from
        /// offset. limit 0 = all.
        /// </summary>
        public Task<List<Address>> SearchAddresses(string searchKey, Client client, int offset, int limit)
        {
            var userId = CurrentUser.Id;
            var key = searchKey?.Trim();
            var list = App.LocalDb.Table<Address>()
                .Where(a => a.UserId == userId && a.IsActif == 1)
                .ToList()
                .Where(a => client == null || BelongsTo(a, client))
                .Where(a => string.IsNullOrEmpty(key) || Matches(key, a.Code, a.Societe, a.Adresse, a.CodePostal, a.Ville, a.Instructions, a.Nom, a.Prenom, a.Email, a.Phone))
                .OrderBy(a => a.Societe, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(a => a.Adresse, StringComparer.CurrentCultureIgnoreCase)
                .Skip(offset);
            return Task.FromResult((limit > 0 ? list.Take(limit) : list).ToList());
        }

        /// <summary>
        /// One of the user's addresses as stored; null if none.
        /// </summary>
        public Task<Address> GetAddress(Guid id)
        {
            var userId = CurrentUser.Id;
            return Task.FromResult(App.LocalDb.Table<Address>().FirstOrDefault(a => a.Id == id && a.UserId == userId));
        }

        /// <summary>
        /// The address's customer; null if it has none on the device.
        /// </summary>
        public Task<Client> GetClient(Address address)
        {
            var userId = CurrentUser.Id;
            var client = App.LocalDb.Table<Client>().Where(c => c.UserId == userId).ToList()
                .FirstOrDefault(c => BelongsTo(address, c));
            return Task.FromResult(client);
        }

        /// <summary>
        /// The user's active interventions at the address, latest planned first, from offset,
        /// each with this address. limit 0 = all.
        /// </summary>
        public Task<List<Intervention>> GetInterventions(Address address, int offset, int limit)
        {
            var userId = CurrentUser.Id;
            var list = App.LocalDb.Table<Intervention>()
                .Where(i => i.UserId == userId && i.IsActif == 1)
                .ToList()
                .Where(i => i.FkAddressServerId > 0 ? i.FkAddressServerId == address.ServerId : i.FkAddressAppId != Guid.Empty && i.FkAddressAppId == address.Id)
                .OrderByDescending(i => i.PlanningDateStart ?? DateTime.MinValue)
                .ThenByDescending(i => i.Code)
                .Skip(offset);
            var page = (limit > 0 ? list.Take(limit) : list).ToList();
            foreach (var intervention in page)
            {
                intervention.Address = address;
            }
            return Task.FromResult(page);
        }

        /// <summary>
        /// The user's active customers whose number, title, company, names or e-mail contains the
        /// key (case and accents ignored; a blank key gives them all), by title, from offset.
        /// limit 0 = all.
        /// </summary>
        public Task<List<Client>> SearchClients(string searchKey, int offset, int limit)
        {
            var userId = CurrentUser.Id;
            var key = searchKey?.Trim();
            var list = App.LocalDb.Table<Client>()
                .Where(c => c.UserId == userId && c.IsActif == 1)
                .ToList()
                .Where(c => string.IsNullOrEmpty(key) || Matches(key, c.Code, c.Title, c.Societe, c.Nom, c.Prenom, c.Email))
                .OrderBy(c => c.Title, StringComparer.CurrentCultureIgnoreCase)
                .Skip(offset);
            return Task.FromResult((limit > 0 ? list.Take(limit) : list).ToList());
        }

        /// <summary>
        /// The address points at the customer by server id or by the customer's Guid (an empty id
        /// never matches).
        /// </summary>
        static bool BelongsTo(Address address, Client client)
        {
            return (address.FkClientServerId > 0 && address.FkClientServerId == client.ServerId)
                || (address.FkClientAppliId != Guid.Empty && address.FkClientAppliId == client.Id);
        }

        static bool Matches(string key, params string[] values)
        {
            return values.Any(v => v?.UnSignContains(key) ?? false);
        }
    }
}
