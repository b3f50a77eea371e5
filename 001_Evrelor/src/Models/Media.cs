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

        public string FilePathStorage { get; set; }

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
        public bool IsImage => (FileMime ?? "").StartsWith("image/", StringComparison.OrdinalIgnoreCase);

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
