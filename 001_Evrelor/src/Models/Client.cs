using System;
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

        public string Title { get; set; }

        public string Societe { get; set; }

        public string Nom { get; set; }

        public string Prenom { get; set; }

        public string Email { get; set; }

        public string PhoneFixe { get; set; }

        public string PhoneMobile { get; set; }

        public string PhonePro { get; set; }

        public string Fax { get; set; }

        public string Comment { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? AddDate { get; set; }

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        /// <summary>
        /// First name then last name, e.g. "Marc Dupont".
        /// </summary>
        [Ignore, JsonIgnore]
        public string FullName => string.Join(" ", new[] { Prenom, Nom }).Trim();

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
            IsActif = response.IsActif;
            AddDate = response.AddDate;
            EditDate = response.EditDate;
        }
    }
}
