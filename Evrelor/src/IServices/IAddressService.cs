/*
 * Read-only contract for addresses: a paged search that can be narrowed to one customer, one
 * address by Guid, and the customer and interventions linked to a given address.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IAddressService
    {
        Task<List<Address>> SearchAddresses(string searchKey, Client client, int offset, int limit);

        Task<Address> GetAddress(Guid id);

        Task<Client> GetClient(Address address);

        Task<List<Intervention>> GetInterventions(Address address, int offset, int limit);

        /// <summary>
        /// Customers are searched here too, paged with the same offset and limit pair as
        /// SearchAddresses.
        /// </summary>
        Task<List<Client>> SearchClients(string searchKey, int offset, int limit);
    }
}
