/*
 * Read-only contract for one user's groups, returned as Category lists: a paged list, a capped
 * search, and a search narrowed to one customer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IGroupService
    {
        Task<List<Category>> GetGroups(int userId, int offset = 0, int limit = 0);

        Task<List<Category>> SearchGroup(int userId, string searchKey, int limit = 0);

        Task<List<Category>> SearchGroupByClient(Client client, int userId, string searchKey, int limit = 0);
    }
}
