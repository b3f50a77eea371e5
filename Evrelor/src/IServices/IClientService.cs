/*
 * Contract for customers: a paged search where the caller picks the sort direction, one customer
 * by Guid, that customer's interventions, and a save that takes the customer with its addresses in
 * one call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IClientService
    {
        Task<List<Client>> GetClients(string searchKey, bool descending, int offset, int limit);

        Task<Client> GetClient(Guid id);

        Task<List<Intervention>> GetClientInterventions(Client client, int offset, int limit);

        Task<bool> SaveClient(Client client, IList<Address> addresses);
    }
}
