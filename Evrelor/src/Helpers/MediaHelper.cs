using System;
using Evrelor.Models;

namespace Evrelor.Helpers
{
    /// <summary>
    /// Stores for the callers of the media page what it sent back (MEDIA_SAVED).
    /// </summary>
    public static class MediaHelper
    {
        /// <summary>
        /// A deleted link and its media are retired: kept with IsActif 0 and flagged for the sync
        /// when the server has them, else removed. Otherwise the media (its legend) is stored and
        /// flagged, so the next sync sends it.
        /// </summary>
        public static void SaveMediaChange(MediaLink mediaLink)
        {
            var media = mediaLink.Media;
            media.EditDate = DateTime.Now;
            media.IsToSync = true;
            if (!mediaLink.IsDelete)
            {
                App.LocalDb.Update(media);
                return;
            }
            mediaLink.EditDate = media.EditDate;
            mediaLink.IsActif = 0;
            mediaLink.IsToSync = true;
            media.IsActif = 0;
            if (mediaLink.ServerId > 0)
            {
                App.LocalDb.Update(mediaLink);
            }
            else
            {
                App.LocalDb.Delete(mediaLink);
            }
            if (media.ServerId > 0)
            {
                App.LocalDb.Update(media);
            }
            else
            {
                App.LocalDb.Delete(media);
            }
        }
    }
}
