using System;
using System.Collections.Generic;
using System.Linq;
using Evrelor.IServices;
using Evrelor.Models;

namespace Evrelor.Services
{
    /// <summary>
    /// The user's clock-ins and the tracking categories, from the local database.
    /// </summary>
    public class TrackingService : BaseService, ITrackingService
    {
        /// <summary>
        /// The user's clock-ins that are not deleted, latest first.
        /// </summary>
        public List<Tracking> GetTrackings(int userId)
        {
            return App.LocalDb.Table<Tracking>().Where(t => t.UserId == userId && t.IsActif == 1).OrderByDescending(t => t.Date).ToList();
        }

        public List<TrackingCategory> GetCategories()
        {
            return App.LocalDb.Table<TrackingCategory>().Where(c => c.IsActif == 1).OrderBy(c => c.Sort).ToList();
        }

        /// <summary>
        /// The active category whose Code the scanned text holds, or null: the code is not a
        /// tracking code.
        /// </summary>
        public TrackingCategory FindCategory(string code)
        {
            return int.TryParse(code?.Trim(), out var number) ? GetCategories().FirstOrDefault(c => c.Code == number) : null;
        }

        /// <summary>
        /// A clock-in of now in that category, kept for the next sync.
        /// </summary>
        public Tracking AddTracking(TrackingCategory category, string code, int userId)
        {
            var tracking = new Tracking
            {
                Id = Guid.NewGuid(),
                Nonce = code.Trim(),
                Date = DateTime.Now,
                EditDate = DateTime.Now,
                FkUserServerId = userId,
                FkCategoryServerId = category.ServerId,
                UserId = userId,
                IsToSync = true
            };
            App.LocalDb.Insert(tracking);
            return tracking;
        }

        /// <summary>
        /// A clock-in the server never had goes at once; one it has is kept, off, until the sync
        /// tells the server.
        /// </summary>
        public void DeleteTracking(Tracking tracking)
        {
            if (tracking.ServerId == 0)
            {
                App.LocalDb.Delete(tracking);
                return;
            }
            tracking.IsActif = 0;
            tracking.EditDate = DateTime.Now;
            tracking.IsToSync = true;
            App.LocalDb.Update(tracking);
        }
    }
}
