using System.Threading.Tasks;

namespace Evrelor.ImagePickers
{
    /// <summary>
    /// The iOS gallery (GMImagePicker), whose pictures come back as "ImagesSelectediOS". The iOS
    /// head sets Current; this build has no iOS head.
    /// </summary>
    public static class GMMultiImagePicker
    {
        public static IMultiImagePicker Current { get; set; }
    }

    public interface IMultiImagePicker
    {
        Task PickMultiImage(bool multiple);
    }
}
