using System;
using System.IO;
using Evrelor.Constants;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace Evrelor.Models
{
    /// <summary>
    /// A file (photo, PDF, …). FilePath is the server's path, FilePathStorage the copy on the
    /// device. IsToSync on a row with a local copy means "to upload"; on a server row without
    /// one it means "to download".
    /// </summary>
    [Table("Media")]
    public class Media : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int AccountId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        private string filePathStorage;
        /// <summary>
        /// Set when the file is downloaded: the tiles bound to ImageDisplay show the picture.
        /// </summary>
        public string FilePathStorage
        {
            get => filePathStorage;
            set => SetProperty(ref filePathStorage, value, nameof(FilePathStorage), nameof(ImageDisplay));
        }

        public string FileMime { get; set; }

        public string Legend { get; set; }

        public string Type { get; set; }

        public string Year { get; set; }

        public string Month { get; set; }

        public DateTime? AddDate { get; set; }

        public DateTime? EditDate { get; set; }

        public int IsActif { get; set; } = 1;

        public bool IsToSync { get; set; }

        /// <summary>
        /// Base64 content sent with an upload; not stored.
        /// </summary>
        [Ignore]
        public string FileData { get; set; }

        /// <summary>
        /// Address of the file on the server (empty until the media has a server id).
        /// </summary>
        [Ignore, JsonIgnore]
        public string ImageUri => ServerId > 0
            ? ApiURI.URL_BASE(Settings.CurrentAccount) + ApiURI.URL_GET_MEDIA_FILE(Settings.CurrentUserName, Settings.CurrentPassword, ServerId)
            : null;

        [Ignore, JsonIgnore]
        public bool IsImage => (FileMime ?? "").StartsWith("image/", StringComparison.OrdinalIgnoreCase)
            || (!(FileMime ?? "").Contains("/") && IsLocalPicture());

        [Ignore, JsonIgnore]
        public bool IsNotImage => !IsImage;

        [Ignore, JsonIgnore]
        public bool isPDF => string.Equals(FileMime, "application/pdf", StringComparison.OrdinalIgnoreCase)
            || (FileName ?? "").EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Documents open in another app; images open in the app's media page.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool FileCanOpen => !IsImage;

        /// <summary>
        /// The device copy of an image, else nothing.
        /// </summary>
        [Ignore, JsonIgnore]
        public ImageSource ImageDisplay => IsImage && !string.IsNullOrEmpty(FilePathStorage) && File.Exists(FilePathStorage)
            ? ImageSource.FromFile(FilePathStorage)
            : null;

        /// <summary>
        /// IsImage under the name the media page binds.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool isImage => IsImage;

        /// <summary>
        /// A PDF whose file is on the device opens in the media page's PDF viewer.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool isOpenPDFOfline => isPDF && HasLocalFile;

        /// <summary>
        /// Any other file shows from the server in the media page's web view.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool FileOpenOnline => !IsImage && !isOpenPDFOfline && ImageUri != null;

        /// <summary>
        /// Size of the device copy ("12.5 KB"), else nothing.
        /// </summary>
        [Ignore, JsonIgnore]
        public string FileSize
        {
            get
            {
                if (!HasLocalFile)
                {
                    return null;
                }
                double size = new FileInfo(FilePathStorage).Length;
                return size < 1024 ? size + " B" : size < 1024 * 1024 ? (size / 1024).ToString("0.#") + " KB" : (size / 1024 / 1024).ToString("0.#") + " MB";
            }
        }

        /// <summary>
        /// Pixel height of the device copy of a PNG or JPEG image, else nothing.
        /// </summary>
        [Ignore, JsonIgnore]
        public int? ImageHeight => ImageSize()?.Height;

        /// <summary>
        /// Pixel width of the device copy of a PNG or JPEG image, else nothing.
        /// </summary>
        [Ignore, JsonIgnore]
        public int? ImageWidth => ImageSize()?.Width;

        /// <summary>
        /// A server file that is not on the device yet.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsToDownload => ServerId > 0 && !HasLocalFile;

        /// <summary>
        /// Set on the files the user adds, whose whole content is on the device.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsDownloadFull { get; set; }

        /// <summary>
        /// A file added on the device has no MIME type (the app sets none, or its name): it is a
        /// picture when its content starts as a PNG, JPEG or GIF does.
        /// </summary>
        bool IsLocalPicture()
        {
            if (!HasLocalFile)
            {
                return false;
            }
            var head = new byte[4];
            using (var file = File.OpenRead(FilePathStorage))
            {
                if (file.Read(head, 0, 4) < 4)
                {
                    return false;
                }
            }
            return (head[0] == 0x89 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
                || (head[0] == 0xFF && head[1] == 0xD8)
                || (head[0] == 'G' && head[1] == 'I' && head[2] == 'F');
        }

        bool HasLocalFile => !string.IsNullOrEmpty(FilePathStorage) && File.Exists(FilePathStorage);

        /// <summary>
        /// Reads the size from the file's header: PNG's IHDR, or a JPEG's start-of-frame segment.
        /// </summary>
        (int Width, int Height)? ImageSize()
        {
            if (!IsImage || !HasLocalFile)
            {
                return null;
            }
            var data = File.ReadAllBytes(FilePathStorage);
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                return (BigEndian(data, 16, 4), BigEndian(data, 20, 4));
            }
            // JPEG: segments FF xx with a 2-byte length, up to a SOFn (C0-CF but C4, C8 and CC).
            for (var i = 2; data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
            {
                var marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    return (BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
                }
            }
            return null;
        }

        static int BigEndian(byte[] data, int start, int length)
        {
            var value = 0;
            for (var i = start; i < start + length; i++)
            {
                value = (value << 8) | data[i];
            }
            return value;
        }

        /// <summary>
        /// The file name cut to 20 characters.
        /// </summary>
        [Ignore, JsonIgnore]
        public string TruncateName => FileName == null || FileName.Length <= 20 ? FileName : FileName.Substring(0, 17) + "...";

        public Media()
        {
        }

        public Media(MediaResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// Copies the server's fields; the device copy and the flags are kept.
        /// </summary>
        public void UpdateFromResponse(MediaResponse response)
        {
            ServerId = response.ServerId;
            FileName = response.FileName;
            FilePath = response.FilePath;
            FileMime = response.FileMime;
            Legend = response.Legend;
            Type = response.Type;
            Year = response.Year;
            Month = response.Month;
            AddDate = response.AddDate;
            EditDate = response.EditDate;
            IsActif = response.IsActif;
        }
    }
}
