/*
 * Synchronous contract for trackings: one user's list, the categories and a category lookup by
 * code, and adding or deleting a single tracking.
 */
using System.Collections.Generic;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface ITrackingService
    {
        List<Tracking> GetTrackings(int userId);

        List<TrackingCategory> GetCategories();

        TrackingCategory FindCategory(string code);

        /// <summary>
        /// Gives back the Tracking built from the category, the code and the user id.
        /// </summary>
        Tracking AddTracking(TrackingCategory category, string code, int userId);

        void DeleteTracking(Tracking tracking);
    }
}
