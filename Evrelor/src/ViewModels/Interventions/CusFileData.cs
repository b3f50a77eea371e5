namespace Evrelor.ViewModels.Interventions
{
    /// <summary>
    /// A picked file handed from the platform's gallery to the shared code.
    /// </summary>
    public class CusFileData
    {
        public byte[] DataArray { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
