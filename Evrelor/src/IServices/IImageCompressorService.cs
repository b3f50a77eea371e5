namespace Evrelor.IServices
{
    /// <summary>
    /// Platform service (DependencyService): a picked picture made smaller before it is stored.
    /// </summary>
    public interface IImageCompressorService
    {
        byte[] ImageCompressor(byte[] data);
    }
}
