// Stand-in for small Android APIs Evrelor calls: Android.Manifest, Android.Resource, Android.Net.Uri,
// Android.Views.IMenuItem, Android.Widget.Toast and the AndroidX.AppCompat.Widget namespace.
using System;
using System.Collections.Generic;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }

    /// <summary>Framework resource ids.</summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            /// <summary>The toolbar's up arrow.</summary>
            public const int Home = 16908332;
        }
    }
}

namespace Android.Net
{
    /// <summary>An immutable URI reference (scheme:scheme-specific-part).</summary>
    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string text) => new Uri(text ?? "");

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Scheme
        {
            get
            {
                var colon = _text.IndexOf(':');
                // An opaque URI such as mailto:x gives null here, while Android's Uri reports its
                // scheme.
                return colon > 0 && _text.IndexOf('/') > colon ? _text.Substring(0, colon) : null;
            }
        }

        /// <summary>Authority (host) of a hierarchical URI.</summary>
        public string Authority
        {
            get
            {
                var start = _text.IndexOf("://", StringComparison.Ordinal);
                if (start < 0)
                {
                    return null;
                }
                var end = _text.IndexOf('/', start + 3);
                return end < 0 ? _text.Substring(start + 3) : _text.Substring(start + 3, end - start - 3);
            }
        }

        /// <summary>Decoded path.</summary>
        public string Path
        {
            get
            {
                var start = _text.IndexOf("://", StringComparison.Ordinal);
                // Without :// the whole text is taken as the path here, while Android gives null
                // for an opaque URI's path.
                string path = start < 0 ? _text : _text.IndexOf('/', start + 3) is int i && i >= 0 ? _text.Substring(i) : "";
                var q = path.IndexOfAny(new[] { '?', '#' });
                return System.Uri.UnescapeDataString(q >= 0 ? path.Substring(0, q) : path);
            }
        }

        public IList<string> PathSegments => Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        public string LastPathSegment
        {
            get
            {
                var segments = PathSegments;
                return segments.Count == 0 ? null : segments[segments.Count - 1];
            }
        }

        public override string ToString() => _text;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
        /// <summary>
        /// Path gives the absolute path here, while java.io.File.getPath keeps the path as it was
        /// given.
        /// </summary>
        public string Path => AbsolutePath;
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
    }
}

namespace Android.Views
{
    public interface IMenuItem
    {
        int ItemId { get; }
    }

    /// <summary>A menu item the launcher hands to OnOptionsItemSelected.</summary>
    internal sealed class MenuItem : IMenuItem
    {
        public MenuItem(int itemId)
        {
            ItemId = itemId;
        }

        public int ItemId { get; }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A short message; shown as a TOAST line on the launcher's screen.</summary>
    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text)
        {
            _text = text;
        }

        /// <summary>
        /// The context and duration are ignored.
        /// </summary>
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Xamarin.Forms.Platform.Android.Screen.AddNotice("TOAST: " + _text);
    }
}

namespace AndroidX.AppCompat.Widget
{
    // Namespace named by MainApplication's usings; nothing in it is called.
    internal static class NamespaceAnchor
    {
    }
}
