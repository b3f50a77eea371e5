// Stand-in for Xamarin.Essentials Launcher, PhoneDialer, Clipboard and FilePicker (the served
// netstandard build throws): only the members Evrelor calls. What the app opens or dials is recorded
// so the launcher's screen can show it; the clipboard lives in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>
        /// Every URI the app has opened, oldest first (lock the list to read it from another thread).
        /// </summary>
        public static readonly List<string> Opened = new List<string>();

        /// <summary>
        /// The device has a handler for every absolute URI (browser, mail, maps, dialer).
        /// </summary>
        public static Task<bool> CanOpenAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            return Task.FromResult(uri.IsAbsoluteUri);
        }

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            lock (Opened)
            {
                Opened.Add(uri.ToString());
            }
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// Every number handed to the dialer, oldest first; each also shows among the opened URIs
        /// as "tel:number".
        /// </summary>
        public static readonly List<string> Dialed = new List<string>();

        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            lock (Dialed)
            {
                Dialed.Add(number);
            }
            lock (Launcher.Opened)
            {
                Launcher.Opened.Add("tel:" + number);
            }
        }
    }

    public static class Clipboard
    {
        static string text;

        public static bool HasText => !string.IsNullOrEmpty(text);

        public static Task SetTextAsync(string value)
        {
            text = value;
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(text);
    }

    public static class FilePicker
    {
        /// <summary>
        /// Path of the file the user picks next; null means the user cancels. Used once.
        /// </summary>
        public static string NextFile { get; set; }

        public static Task<FileResult> PickAsync()
        {
            var path = NextFile;
            NextFile = null;
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(path));
        }
    }

    /// <summary>
    /// A picked file: its name (which the app may rename) and its content.
    /// </summary>
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }
}
