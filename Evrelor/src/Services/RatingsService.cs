using System;
using System.Threading.Tasks;
using Evrelor.IServices;
using Evrelor.Models;

namespace Evrelor.Services
{
    public class RatingsService : BaseService, IRatingsService
    {
        public Task<Ratings> GetRatingsByIntervention(Guid id)
        {
            // A rating belongs to the intervention by its Guid (made on the device) or by its server id.
            var serverId = App.LocalDb.Table<Intervention>().FirstOrDefault(i => i.Id == id)?.ServerId ?? 0;
            // A Guid.Empty id never matches, and a serverId of 0 turns off the server-id match.
            // The first hit or null is returned.
            var userId = CurrentUser.Id;
            var ratings = App.LocalDb.Table<Ratings>().Where(r => r.UserId == userId && r.IsActif == 1).ToList()
                .Find(i => !id.Equals(Guid.Empty) && (i.FkInterventionAppliId.Equals(id) || (serverId > 0 && i.FkInterventionId == serverId)));

            return Task.FromResult(ratings);
        }
    }
}
