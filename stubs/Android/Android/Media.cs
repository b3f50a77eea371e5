// Stand-in for Android.Provider (MediaStore, DocumentsContract), Android.Database cursors and
// Android.Graphics bitmaps: the device's photo gallery as far as Evrelor reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Database;
using Uri = Android.Net.Uri;

namespace Android.Provider
{
    /// <summary>The media provider: images in the gallery with their file paths.</summary>
    public static class MediaStore
    {
        const string ExternalImages = "content://media/external/images/media";
        const string InternalImages = "content://media/internal/images/media";
        static readonly List<KeyValuePair<long, string>> s_external = new List<KeyValuePair<long, string>>();
        static long s_nextId = 1;

        public static class Images
        {
            public static class Media
            {
                public static Uri ExternalContentUri => Uri.Parse(ExternalImages);
                public static Uri InternalContentUri => Uri.Parse(InternalImages);

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string Data = "_data";
                    public const string DisplayName = "_display_name";
                }

                /// <summary>Adds an image file to the gallery; returns its content URI.</summary>
                public static string InsertImage(Android.Content.ContentResolver resolver, string imagePath, string name, string description)
                {
                    // Unlike Android, which decodes the file and stores a new copy of the image,
                    // this stub ignores the resolver, name and description, neither reads nor
                    // copies the file, and only records its full path under the next id.
                    lock (s_external)
                    {
                        var id = s_nextId++;
                        s_external.Add(new KeyValuePair<long, string>(id, Path.GetFullPath(imagePath)));
                        return ExternalImages + "/" + id;
                    }
                }
            }
        }

        internal static void Reset()
        {
            lock (s_external)
            {
                s_external.Clear();
            }
        }

        /// <summary>Rows for file URIs, media-store URIs (by id or "_id=?") and document URIs.</summary>
        internal static ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs)
        {
            // The projection is ignored and each branch returns its own fixed columns, unlike
            // Android, which returns only the projected ones.
            var text = uri?.ToString() ?? "";
            if (uri?.Scheme == "file")
            {
                var cursor = new MatrixCursor(new[] { Images.Media.InterfaceConsts.Data });
                cursor.AddRow(new object[] { uri.Path });
                return cursor;
            }
            if (uri?.Authority == DocumentsContract.MediaDocumentsAuthority)
            {
                var cursor = new MatrixCursor(new[] { "document_id", Images.Media.InterfaceConsts.DisplayName });
                var id = DocumentsContract.GetDocumentId(uri);
                var path = Find(ExternalImages, id.Substring(id.IndexOf(':') + 1));
                if (path != null)
                {
                    cursor.AddRow(new object[] { id, Path.GetFileName(path) });
                }
                return cursor;
            }
            foreach (var table in new[] { ExternalImages, InternalImages })
            {
                if (!text.StartsWith(table, StringComparison.Ordinal))
                {
                    continue;
                }
                var cursor = new MatrixCursor(new[] { Images.Media.InterfaceConsts.Id, Images.Media.InterfaceConsts.Data, Images.Media.InterfaceConsts.DisplayName });
                string wanted = text.Length > table.Length ? uri.LastPathSegment : null;
                // The only selection understood here is _id=? with one argument; any other
                // selection is ignored and every row is returned, where Android applies it as an
                // SQL where clause.
                if (wanted == null && selection != null && selection.Replace(" ", "") == Images.Media.InterfaceConsts.Id + "=?" && selectionArgs?.Length == 1)
                {
                    wanted = selectionArgs[0];
                }
                lock (s_external)
                {
                    // The internal table never has rows in this stub.
                    var rows = table == ExternalImages ? s_external.ToList() : new List<KeyValuePair<long, string>>();
                    foreach (var row in rows.Where(r => wanted == null || r.Key.ToString() == wanted))
                    {
                        cursor.AddRow(new object[] { row.Key, row.Value, Path.GetFileName(row.Value) });
                    }
                }
                return cursor;
            }
            return null;
        }

        static string Find(string table, string id)
        {
            lock (s_external)
            {
                return table == ExternalImages ? s_external.FirstOrDefault(r => r.Key.ToString() == id).Value : null;
            }
        }
    }

    public static class DocumentsContract
    {
        internal const string MediaDocumentsAuthority = "com.android.providers.media.documents";

        /// <summary>The document id ("image:12") of a document URI.</summary>
        public static string GetDocumentId(Uri documentUri)
        {
            var segments = documentUri.PathSegments;
            if (segments.Count < 2 || segments[0] != "document")
            {
                throw new ArgumentException("Invalid URI: " + documentUri);
            }
            return segments[1];
        }

        public static Uri BuildDocumentUri(string authority, string documentId)
        {
            return Uri.Parse("content://" + authority + "/document/" + System.Uri.EscapeDataString(documentId));
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }

    /// <summary>A cursor over rows held in memory.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] _columns;
        readonly List<object[]> _rows = new List<object[]>();
        int _position = -1;

        public MatrixCursor(string[] columnNames)
        {
            _columns = columnNames;
        }

        public void AddRow(object[] columnValues) => _rows.Add(columnValues);

        public int Count => _rows.Count;

        public bool MoveToFirst()
        {
            _position = 0;
            return _rows.Count > 0;
        }

        public bool MoveToNext()
        {
            _position++;
            return _position < _rows.Count;
        }

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public int GetColumnIndexOrThrow(string columnName)
        {
            var index = GetColumnIndex(columnName);
            return index >= 0 ? index : throw new ArgumentException("column '" + columnName + "' does not exist");
        }

        public string GetString(int columnIndex) => Row()[columnIndex]?.ToString();

        public long GetLong(int columnIndex) => Convert.ToInt64(Row()[columnIndex]);

        object[] Row()
        {
            if (_position < 0 || _position >= _rows.Count)
            {
                throw new InvalidOperationException("Index " + _position + " requested, with a size of " + _rows.Count);
            }
            return _rows[_position];
        }

        /// <summary>
        /// Close does nothing here; on Android it releases the cursor and marks it closed.
        /// </summary>
        public void Close()
        {
        }
    }
}

namespace Android.Graphics
{
    /// <summary>
    /// A decoded image. Without a codec here the bitmap keeps the encoded bytes; Compress writes them
    /// back unchanged (so the format is the source's).
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; }

        /// <summary>
        /// Format and quality are ignored and the source's encoded bytes are written unchanged,
        /// where Android re-encodes the pixels in the given format.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(Data, 0, Data.Length);
            return true;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(string name)
            {
                Name = name;
            }

            public string Name { get; }
            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");
            public static CompressFormat Png { get; } = new CompressFormat("PNG");
            public static CompressFormat Webp { get; } = new CompressFormat("WEBP");
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Returns null when the bytes are not a known image format, as Android does.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null || length < 12)
            {
                return null;
            }
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            bool Starts(params byte[] magic) => magic.Select((b, i) => bytes[i] == b).All(x => x);
            var known = Starts(0xFF, 0xD8, 0xFF) || Starts(0x89, 0x50, 0x4E, 0x47) || Starts(0x47, 0x49, 0x46) || Starts(0x42, 0x4D)
                || (Starts(0x52, 0x49, 0x46, 0x46) && bytes[8] == 0x57 && bytes[9] == 0x45) || (bytes[4] == 0x66 && bytes[5] == 0x74 && bytes[6] == 0x79 && bytes[7] == 0x70);
            return known ? new Bitmap(bytes) : null;
        }
    }
}
