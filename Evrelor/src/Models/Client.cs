using System;
using System.Collections.ObjectModel;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A customer. The JSON names are the server's field names, so a row posted to set-data
    /// needs no mapping.
    /// </summary>
    [Table("Client")]
    public class Client : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        /// <summary>
        /// Owner of the local row: the signed-in user's id.
        /// </summary>
        public int UserId { get; set; }

        public string Code { get; set; }

        private string title;
        /// <summary>
        /// The customer's name; a change also tells the form's red star and Save button.
        /// </summary>
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value, nameof(Title), nameof(RequiredClientName), nameof(EnableSaveButton));
        }

        public string Societe { get; set; }

        public string Nom { get; set; }

        public string Prenom { get; set; }

        public string Email { get; set; }

        public string PhoneFixe { get; set; }

        public string PhoneMobile { get; set; }

        public string PhonePro { get; set; }

        public string Fax { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Server ids of the users who work for the customer, and of its managers: "11,12".
        /// </summary>
        public string IntervenantIds { get; set; }

        public string ManagerIds { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? AddDate { get; set; }

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        /// <summary>
        /// First name then last name, e.g. "Marc Dupont".
        /// </summary>
        [Ignore, JsonIgnore]
        public string FullName => string.Join(" ", new[] { Prenom, Nom }).Trim();

        /// <summary>
        /// The customer's active addresses, filled by the client service.
        /// </summary>
        [Ignore, JsonIgnore]
        public ObservableCollection<Address> Addresses { get; set; }

        /// <summary>
        /// The addresses the customer form edits (copies), saved with the customer.
        /// </summary>
        [Ignore, JsonIgnore]
        public ObservableCollection<Address> Addressesclone { get; set; }

        /// <summary>
        /// "(2 Sites)" after the name in the list; empty until the addresses are filled.
        /// </summary>
        [Ignore, JsonIgnore]
        public string AddressesCountTitle => Addresses == null ? "" : "(" + Addresses.Count + " " + (Addresses.Count == 1 ? Settings.Terminology.GetAddressSingularName : Settings.Terminology.GetAddressName) + ")";

        /// <summary>
        /// The name is required: the form's red star shows while it is blank.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool RequiredClientName => string.IsNullOrWhiteSpace(Title);

        /// <summary>
        /// The form saves only a customer with a name.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool EnableSaveButton => !RequiredClientName;

        public Client()
        {
        }

        /// <summary>
        /// K becomes the local key when it is a Guid, otherwise a new Guid is made.
        /// </summary>
        public Client(ClientResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// Copies the server's fields; Id, UserId and IsToSync are kept.
        /// </summary>
        public void UpdateFromResponse(ClientResponse response)
        {
            ServerId = response.ServerId;
            Code = response.Code;
            Title = response.Title;
            Societe = response.Societe;
            Nom = response.Nom;
            Prenom = response.Prenom;
            Email = response.Email;
            PhoneFixe = response.PhoneFixe;
            PhoneMobile = response.PhoneMobile;
            PhonePro = response.PhonePro;
            Fax = response.Fax;
            Comment = response.Comment;
            IntervenantIds = response.IntervenantIds;
            ManagerIds = response.ManagerIds;
            IsActif = response.IsActif;
            AddDate = response.AddDate;
            EditDate = response.EditDate;
        }
    }
}
