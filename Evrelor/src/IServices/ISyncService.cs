using System.Threading.Tasks;

namespace Evrelor.IServices
{
    /// <summary>
    /// One sync engine; also the sender type of the sync progress messages (DOWNLOAD_UPDATED,
    /// TOTAL_DOWNLOAD).
    /// </summary>
    public interface ISyncService
    {
        /// <summary>
        /// Sends what is flagged, then fetches the server's rows; method 1 = full, 2 = incremental.
        /// </summary>
        Task<bool> SyncFromServer(int method);
    }
}
