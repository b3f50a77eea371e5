/*
 * Reads the ratings attached to one intervention, looked up by the intervention's Guid.
 */
using System;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IRatingsService
    {
        Task<Ratings> GetRatingsByIntervention(Guid id);
    }
}
