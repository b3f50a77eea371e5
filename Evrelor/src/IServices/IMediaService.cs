namespace Evrelor.IServices
{
    /// <summary>
    /// Platform service (DependencyService): the gallery of Android before 13, whose pictures come
    /// back as "ImagesSelectedAndroid", and a file's shareable address.
    /// </summary>
    public interface IMediaService
    {
        void OpenGallery();

        string GetUriForFile(string filePath);
    }
}
