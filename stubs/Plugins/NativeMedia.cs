// Stand-in for NativeMedia, shared part (not served here): only the members Evrelor calls. The gallery
// returns the files queued with MediaGallery.Queue (the user's choice); with none queued the pick is
// cancelled. NativeMedia.Platform (Android) lives in the Android stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NativeMedia
{
    public enum MediaFileType
    {
        Image,
        Video
    }

    public interface IMediaFile
    {
        string NameWithoutExtension { get; }

        Task<Stream> OpenReadAsync();
    }

    public class MediaPickResult
    {
        public MediaPickResult(IEnumerable<IMediaFile> files)
        {
            Files = files;
        }

        /// <summary>
        /// The picked files; null when the user cancelled.
        /// </summary>
        public IEnumerable<IMediaFile> Files { get; }
    }

    public static class MediaGallery
    {
        static readonly List<string> queued = new List<string>();

        static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic", ".heif" };
        static readonly string[] VideoExtensions = { ".mp4", ".mov", ".3gp", ".mkv", ".webm" };

        /// <summary>
        /// Files the user will choose in the next gallery pick.
        /// </summary>
        public static void Queue(params string[] paths)
        {
            lock (queued)
            {
                queued.AddRange(paths);
            }
        }

        /// <summary>
        /// Picks up to <paramref name="selectionLimit"/> queued files of the given types; the rest of
        /// the queue is dropped with the gallery.
        /// </summary>
        public static Task<MediaPickResult> PickAsync(int selectionLimit = 1, params MediaFileType[] types)
        {
            string[] chosen;
            lock (queued)
            {
                chosen = queued.ToArray();
                queued.Clear();
            }
            var files = chosen
                .Where(path => types == null || types.Length == 0 || types.Any(type => IsOfType(path, type)))
                .Take(Math.Max(1, selectionLimit))
                .Select(path => (IMediaFile)new GalleryFile(path))
                .ToList();
            return Task.FromResult(new MediaPickResult(files.Count == 0 ? null : files));
        }

        static bool IsOfType(string path, MediaFileType type)
        {
            var extension = Path.GetExtension(path).ToLowerInvariant();
            return (type == MediaFileType.Image ? ImageExtensions : VideoExtensions).Contains(extension);
        }

        sealed class GalleryFile : IMediaFile
        {
            readonly string path;

            public GalleryFile(string path)
            {
                this.path = path;
            }

            public string NameWithoutExtension => Path.GetFileNameWithoutExtension(path);

            public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(path));
        }
    }
}
