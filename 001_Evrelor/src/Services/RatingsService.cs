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
            var ratings = App.LocalDb.Table<Ratings>().ToList().Find(i => !i.Id.Equals(Guid.Empty) && !id.Equals(Guid.Empty) && i.Id.Equals(id));

            return ratings != null ? Task.FromResult(ratings) : null;
        }
    }
}
