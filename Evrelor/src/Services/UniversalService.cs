/*
 * Reads universal records from the local database for display. GetAllUniversals collects the
 * active UniversalMi rows belonging to each active UniversalMg module. GetUniversalRelation
 * attaches the related Client, Address, User and Filiale rows to one record. Both run
 * synchronously and return completed tasks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.IServices;
using Evrelor.Models;

namespace Evrelor.Services
{
    public class UniversalService : BaseService, IUniversalService
    {

        public Task<List<UniversalMi>> GetAllUniversals()
        {
            var universals = new List<UniversalMi>();
            // Only modules with a positive ServerId and IsActif above zero count; results are
            // grouped in module order, each group being the items whose FkModuleId equals that
            // module's ServerId.
            var listUniversalMg = App.LocalDb.Table<UniversalMg>().ToList().FindAll(u => u.ServerId > 0 && u.IsActif > 0);
            if (listUniversalMg != null)
            {
                foreach (var mg in listUniversalMg)
                {
                    // The whole UniversalMi table is loaded for each module before filtering.
                    var mis = App.LocalDb.Table<UniversalMi>().ToList().FindAll(u => u.FkModuleId == mg.ServerId && u.ServerId > 0 && u.IsActif > 0);
                    universals.AddRange(mis);
                }
            }


            return Task.FromResult(universals);
        }

        /// <summary>
        /// Each relation is looked up among the current user's active rows by matching the record's
        /// foreign key to ServerId; the passed object is changed and returned. Client, Site and
        /// Employee stay null when nothing matches.
        /// </summary>
        public Task<UniversalMi> GetUniversalRelation(UniversalMi universal)
        {
            universal.Client = App.LocalDb.Table<Client>().FirstOrDefault(c => c.UserId == CurrentUser.Id && c.ServerId > 0 && c.ServerId == universal.FkClientId && c.IsActif == 1);
            universal.Site = App.LocalDb.Table<Address>().FirstOrDefault(a => a.UserId == CurrentUser.Id && a.ServerId > 0 && a.ServerId == universal.FkAdresseId && a.IsActif == 1);
            universal.Employee = App.LocalDb.Table<User>().ToList().FirstOrDefault(user => user.UserId == CurrentUser.Id && universal.FkUserId > 0 && universal.FkUserId == user.ServerId && user.IsActif == 1);
            universal.Filiale = App.LocalDb.Table<Filiale>().ToList().FirstOrDefault(f => f.UserId == CurrentUser.Id && f.ServerId > 0 && universal.FkFilialeId == f.ServerId && f.IsActif == 1 );
            // A missing Filiale becomes a placeholder named "None".
            if (universal.Filiale == null)
            {
                universal.Filiale = new Filiale() { Nom = "None" };
            }

            return Task.FromResult(universal);
        }
    }
}
