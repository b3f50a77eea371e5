/*
 * Reads category rows from the local database for a user id given by the caller, keeping active
 * rows ordered by Title. Each method loads the whole table into memory and filters it there. The
 * listing method takes optional paging. The two search methods match titles with UnSignContains
 * when a key is given, and the second can also filter by client and leave out closed rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.IServices;
using Evrelor.Models;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    public class GroupService : BaseService, IGroupService
    {
        /// <summary>
        /// An offset or limit of zero or less is ignored, and paging is applied after the sort by
        /// Title.
        /// </summary>
        public Task<List<Category>> GetGroups(int userId, int offset = 0, int limit = 0)
        {
            IEnumerable<Category> groups = App.LocalDb.Table<Category>().ToList().FindAll(a => a.UserId == userId && (a.IsActif == 1)).OrderBy(c => c.Title);
            
            if (offset > 0)
                groups = groups.Skip(offset);
            if (limit > 0)
                groups = groups.Take(limit);

            return Task.FromResult(groups.ToList());
        }

        /// <summary>
        /// A blank key returns all active rows. Both branches leave out rows with a blank Title,
        /// which GetGroups keeps.
        /// </summary>
        public Task<List<Category>> SearchGroup(int userId, string searchKey, int limit = 0)
        {
            IEnumerable<Category> result;
            if (string.IsNullOrWhiteSpace(searchKey))
                result = App.LocalDb.Table<Category>().ToList().FindAll(con => (con.UserId == userId && !string.IsNullOrWhiteSpace(con.Title) && (con.IsActif == 1))).OrderBy(c => c.Title);
            else
                result = App.LocalDb.Table<Category>().ToList().FindAll(con => (con.UserId == userId && !string.IsNullOrWhiteSpace(con.Title) && con.Title.UnSignContains(searchKey) && (con.IsActif == 1))).OrderBy(c => c.Title);

            if (limit > 0)
                result = result.Take(limit);
            return Task.FromResult(result.ToList());
        }

        /// <summary>
        /// A null client means no client filter; otherwise ClientId must equal the client's
        /// ServerId. Rows with IsClosed other than 0 are always left out.
        /// </summary>
        public Task<List<Category>> SearchGroupByClient(Client client, int userId, string searchKey, int limit = 0)
        {
            IEnumerable<Category> result;

            if (string.IsNullOrWhiteSpace(searchKey))
                result = App.LocalDb.Table<Category>().ToList().FindAll(con => (con.UserId == userId && (client == null || con.ClientId == client.ServerId) && !string.IsNullOrWhiteSpace(con.Title) && (con.IsActif == 1)) && (con.IsClosed == 0)).OrderBy(c => c.Title);
            else
                result = App.LocalDb.Table<Category>().ToList().FindAll(con => (con.UserId == userId && (client == null || con.ClientId == client.ServerId) && !string.IsNullOrWhiteSpace(con.Title) && con.Title.UnSignContains(searchKey) && (con.IsActif == 1)) && (con.IsClosed == 0)).OrderBy(c => c.Title);

            // The limit cuts the list sorted by Title, so the first titles in order are returned.
            if (limit > 0)
                result = result.Take(limit);
            return Task.FromResult(result.ToList());
        }
    }
}
