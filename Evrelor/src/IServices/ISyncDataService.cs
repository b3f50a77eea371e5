using System;
using System.Threading.Tasks;
using Evrelor.Common;
using Evrelor.Models;

namespace Evrelor.IServices
{
    /// <summary>
    /// The whole sync: the main data (interventions, customers, addresses, …) then every module.
    /// </summary>
    public interface ISyncDataService : ISyncService
    {
        /// <summary>
        /// Runs the sync in the background; the callbacks run on the main thread.
        /// </summary>
        Task<bool> SyncFromServer(int method, Action onSuccess, Action<string> onError = null, bool showOverlay = false);

        /// <summary>
        /// Incremental sync of one part (the full sync when never synced).
        /// </summary>
        Task<bool> SyncFromServer(SyncType syncType, Action onSyncComplete = null, Action<string> onErrorHandler = null, bool showOverlay = false);

        /// <summary>
        /// Downloads the file of a server media that has none on the device yet.
        /// </summary>
        Task<bool> SyncMediaFromServer(Media media, bool force);
    }
}
