namespace Evrelor.IServices
{
    /// <summary>
    /// Payload of MessageKey.TOTAL_DOWNLOAD: how many rows the sync is about to fetch.
    /// </summary>
    public class TotalDownload
    {
        public int TotalIntervention { get; set; }

        public int TotalMedia { get; set; }

        public int TotalOther { get; set; }
    }
}
