// Stand-in for Xamarin.Essentials Share (the served netstandard build throws): only the members
// Evrelor calls. What the app shares goes to the device's share sheet, recorded with the opened URIs
// as "share <file>" so the launcher's screen can show it.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        /// <summary>
        /// Offers a file of the device to the other apps.
        /// </summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (!System.IO.File.Exists(request.File.FullPath))
            {
                throw new FileNotFoundException("No file to share.", request.File.FullPath);
            }
            return Record(request.File.FullPath);
        }

        static Task Record(string shared)
        {
            lock (Launcher.Opened)
            {
                Launcher.Opened.Add("share " + shared);
            }
            return Task.CompletedTask;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
        }

        public string FullPath { get; }
    }
}
