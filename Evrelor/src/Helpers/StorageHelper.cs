using System;
using System.IO;
using System.Threading.Tasks;

namespace Evrelor.Helpers
{
    /// <summary>
    /// Files the app keeps on the device: the device log, media saved for offline use, and copies
    /// saved to the device's own folder.
    /// </summary>
    public static class StorageHelper
    {
        static readonly object logLock = new object();

        static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        static string MediaFolder => Path.Combine(DataFolder, "Medias");

        static string DeviceFolder => Path.Combine(DataFolder, "Downloads");

        /// <summary>
        /// Appends a dated line to device.log, only while "Enable device log" is on.
        /// </summary>
        public static void SaveLogToDevice(string text)
        {
            try
            {
                if (!Settings.SaveDeviceLog)
                {
                    return;
                }
                lock (logLock)
                {
                    Directory.CreateDirectory(DataFolder);
                    File.AppendAllText(Path.Combine(DataFolder, "device.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves the bytes in the app's media folder and gives the file's path.
        /// </summary>
        public static async Task<string> SaveFileToLocalStorage(byte[] data, string fileName)
        {
            Directory.CreateDirectory(MediaFolder);
            var path = Path.Combine(MediaFolder, Path.GetFileName(fileName));
            using (var stream = File.Create(path))
            {
                await stream.WriteAsync(data, 0, data.Length);
            }
            return path;
        }

        /// <summary>
        /// Saves a copy in the device's download folder.
        /// </summary>
        public static async Task SaveFile(byte[] data, string fileName)
        {
            Directory.CreateDirectory(DeviceFolder);
            using (var stream = File.Create(Path.Combine(DeviceFolder, Path.GetFileName(fileName))))
            {
                await stream.WriteAsync(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Deletes the media the app saved; false when something could not be deleted.
        /// </summary>
        public static Task<bool> DeleteAllFile()
        {
            try
            {
                if (Directory.Exists(MediaFolder))
                {
                    Directory.Delete(MediaFolder, true);
                }
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                SaveLogToDevice("CRASH DeleteAllFile:" + ex.StackTrace);
                return Task.FromResult(false);
            }
        }
    }
}
