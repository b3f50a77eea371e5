/*
 * Stores one message as a local SQLite row that is also filled from a MessageResponse. Properties
 * marked Ignore and JsonIgnore are neither stored nor serialised and only drive display. IsMine
 * compares the sender's server id with Settings.CurrentUser, and the alignment and colours follow
 * from it. Building from a response first picks the Id from K, then copies the server fields
 * through UpdateFromResponse. Later refreshes call UpdateFromResponse alone, which leaves Id,
 * UserId, IsToSync, UserFrom and MediaLinks as they were.
 */
using System;
using System.Collections.ObjectModel;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace Evrelor.Models
{
    /// <summary>
    /// A message between two users of the workspace ("msg"), by their server ids. IsToSync: written
    /// here and not sent yet (with its files, the MediaLinks of LinkTable "message").
    /// </summary>
    [Table("Message")]
    public class Message : BaseModel
    {
        /// <summary>
        /// Local identity of the row. It is taken from the response's K when K parses as a Guid,
        /// otherwise it is a fresh random Guid.
        /// </summary>
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        /// <summary>
        /// Not set by UpdateFromResponse, so whoever creates the row has to fill it.
        /// </summary>
        public int UserId { get; set; }

        public int FkUserFromServerId { get; set; }

        public int FkUserToServerId { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public DateTime? AddDate { get; set; }

        public int IsRead { get; set; }

        /// <summary>
        /// Rows made with the parameterless constructor start active. A row built from a response
        /// gets response.IsActif instead, which is 0 if the server left that key out.
        /// </summary>
        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        /// <summary>
        /// UpdateFromResponse never touches this flag, so a pending local change stays marked after
        /// a refresh from the server.
        /// </summary>
        public bool IsToSync { get; set; }

        /// <summary>
        /// Not stored and not set here; it stays null until some caller attaches the sender.
        /// </summary>
        [Ignore, JsonIgnore]
        public User UserFrom { get; set; }

        /// <summary>
        /// Initialised so bindings never meet null. Rows loaded from SQLite also get an empty
        /// collection, because the initialiser runs in the parameterless constructor.
        /// </summary>
        [Ignore, JsonIgnore]
        public ObservableCollection<MediaLink> MediaLinks { get; set; } = new ObservableCollection<MediaLink>();

        /// <summary>
        /// Written by the signed-in user: shown on the right, in the bar's colour.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsMine => FkUserFromServerId == Settings.CurrentUser?.Id;

        /// <summary>
        /// With no one signed in, CurrentUser?.Id is null and the int comparison in IsMine is
        /// false. The message then sits at Start with the grey background and black text.
        /// </summary>
        [Ignore, JsonIgnore]
        public LayoutOptions HorizontalOption => IsMine ? LayoutOptions.End : LayoutOptions.Start;

        [Ignore, JsonIgnore]
        public Color BackgroundColor => IsMine ? Color.FromHex("#3a66c5") : Color.FromHex("#EEEEEE");

        [Ignore, JsonIgnore]
        public Color TextColor => IsMine ? Color.White : Color.Black;

        /// <summary>
        /// sqlite-net materialises rows through a parameterless constructor, so this one must stay.
        /// </summary>
        public Message()
        {
        }

        public Message(MessageResponse response)
        {
            // A K such as "3f2504e0-4f89-11d3-9a0c-0305e82c3301" becomes the Id. A null, empty or
            // malformed K gets a new random Guid each time this constructor runs.
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// Overwrites every copied field, including with null or 0 when the response lacked a key.
        /// </summary>
        public void UpdateFromResponse(MessageResponse response)
        {
            ServerId = response.ServerId;
            FkUserFromServerId = response.FkUserFromServerId;
            FkUserToServerId = response.FkUserToServerId;
            Content = response.Content;
            AddDate = response.AddDate;
            IsRead = response.IsRead;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
            Title = response.Title;
        }
    }
}
