using System.IO;
using Android.Graphics;
using Evrelor.Droid.Services;
using Evrelor.IServices;

[assembly: Xamarin.Forms.Dependency(typeof(ImageCompressorService))]
namespace Evrelor.Droid.Services
{
    /// <summary>
    /// A picture the phone can decode, written again as a JPEG of quality 80; other bytes stay as
    /// they are.
    /// </summary>
    public class ImageCompressorService : IImageCompressorService
    {
        public byte[] ImageCompressor(byte[] data)
        {
            var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            if (bitmap == null)
            {
                return data;
            }
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, stream);
                return stream.ToArray();
            }
        }
    }
}
