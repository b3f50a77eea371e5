using System;
using System.Linq;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// An address (site) of a customer; FkClientAppliId points at a customer made on the device.
    /// </summary>
    [Table("Address")]
    public class Address : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public Guid FkClientAppliId { get; set; }

        public int FkClientServerId { get; set; }

        public string Code { get; set; }

        public string Societe { get; set; }

        public string Nom { get; set; }

        public string Prenom { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Adresse { get; set; }

        public string CodePostal { get; set; }

        public string Ville { get; set; }

        public string Instructions { get; set; }

        public string Comment { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? AddDate { get; set; }

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        [Ignore, JsonIgnore]
        public string FullName => string.Join(" ", new[] { Prenom, Nom }).Trim();

        /// <summary>
        /// "12 rue de la Paix, 75002 Paris"; empty parts are left out.
        /// </summary>
        [Ignore, JsonIgnore]
        public string FullAddress => Join(Adresse, Join(CodePostal, Ville, " "), ", ");

        /// <summary>
        /// The address without the postal code: "12 rue de la Paix, Paris".
        /// </summary>
        [Ignore, JsonIgnore]
        public string FullAddressNoCode => Join(Adresse, Ville, ", ");

        /// <summary>
        /// Street, postal code and town with spaces, as a geocoder takes them: "12 rue de la Paix
        /// 75002 Paris".
        /// </summary>
        [Ignore, JsonIgnore]
        public string AddressWithPostalAndVille => Join(Adresse, Join(CodePostal, Ville, " "), " ");

        /// <summary>
        /// Both coordinates are known (0 means none, as the geocoding rule of the form has it).
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsLocationSet => Latitude != 0 && Longitude != 0;

        /// <summary>
        /// The street is a required field of the form, marked with a red star.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool RequiredAddressName => true;

        public Address()
        {
        }

        public Address(AddressResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// Copies the server's fields; Id, UserId, FkClientAppliId and IsToSync are kept.
        /// </summary>
        public void UpdateFromResponse(AddressResponse response)
        {
            ServerId = response.ServerId;
            FkClientServerId = response.FkClientServerId;
            Code = response.Code;
            Societe = response.Societe;
            Nom = response.Nom;
            Prenom = response.Prenom;
            Email = response.Email;
            Phone = response.Phone;
            Adresse = response.Adresse;
            CodePostal = response.CodePostal;
            Ville = response.Ville;
            Instructions = response.Instructions;
            Comment = response.Comment;
            Latitude = response.Latitude;
            Longitude = response.Longitude;
            IsActif = response.IsActif;
            AddDate = response.AddDate;
            EditDate = response.EditDate;
        }

        static string Join(string first, string second, string separator)
        {
            return string.Join(separator, new[] { first, second }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }
    }
}
