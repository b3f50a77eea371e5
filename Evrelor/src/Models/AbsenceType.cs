using System;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// Reference list of absence types. Absence resolves a type name from it through Index.
    /// </summary>
    [Table("AbsenceType")]
    public class AbsenceType : BaseModel
    {
        /// <summary>
        /// Id unique en local
        /// </summary>
        [JsonProperty("absAppliId"), PrimaryKey]
        public Guid Id { get; set; }

        /// <summary>
        /// Id du type des absence sur le serveur
        /// </summary>
        [JsonProperty("absTypeId")]
        public int ServerId { get; set; }

        /// <summary>
        /// Nom du type d'absence
        /// </summary>
        [JsonProperty("absTypeName")]
        public string TypeName { get; set; }

        /// <summary>
        /// Type d'absence
        /// exemple 40:N° 50:V 30:R 20:M/E 10:A
        /// </summary>
        [JsonProperty("absTypeOfAbsenceType")]
        public string TypeOfAbsenceType { get; set; }

        /// <summary>
        /// Commentaire
        /// </summary>
        [JsonProperty("absComment")]
        public string Comment { get; set; }

        /// <summary>
        /// Date de derniere Synchronization de l'absence
        /// </summary>
        [JsonProperty("absModifOn")]
        public DateTime? EditDate { get; set; }

        /// <summary>
        /// Indique si l'absence est active.
        /// 0 => inactive
        /// 1 => active
        /// </summary>
        [JsonProperty("absOn")]
        public int IsActif { get; set; }

        /// <summary>
        /// Utilisateur
        /// </summary>
        [JsonProperty("UserId")]
        public int UserId { get; set; }

        /// <summary>
        /// Index
        /// </summary>
        [Ignore, JsonIgnore]
        public int Index { get; set; }

        /// <summary>
        /// Index is neither stored nor sent, so it stays zero after loading or construction until
        /// assigned. Absence.NameAbsenceType needs it to match Absence.AbsenceIndex.
        /// </summary>
        public AbsenceType()
        {
        }

        /// <summary>
        /// Uses K as the local key when it is a valid Guid, otherwise a new Guid. UserId and Index
        /// are not filled from the response.
        /// </summary>
        public AbsenceType(Evrelor.Models.Response.AbsenceTypeResponse response)
        {
            // Id
            if (!string.IsNullOrWhiteSpace(response.K) && Guid.TryParse(response.K, out var id))
            {
                Id = id;
            }
            else
            {
                Id = Guid.NewGuid();
            }

            // ServerId
            ServerId = response.ServerId;

            // TypeName
            TypeName = response.AbsenceTypeName;

            // TypeOfAbsenceType
            TypeOfAbsenceType = response.TypeOfAbsenceType;

            // Comment
            Comment = response.Comment;

            // EditDate
            EditDate = response.SynchronizationDate;

            // IsActif
            IsActif = response.IsActif;

        }

        /// <summary>
        /// Keeps Id, so the local primary key survives server updates. UserId and Index are left as
        /// they were.
        /// </summary>
        public void UpdateFromResponse(Evrelor.Models.Response.AbsenceTypeResponse response)
        {


            // ServerId
            ServerId = response.ServerId;

            // TypeName
            TypeName = response.AbsenceTypeName;

            // TypeOfAbsenceType
            TypeOfAbsenceType = response.TypeOfAbsenceType;

            // Comment
            Comment = response.Comment;

            // Comment
            Comment = response.Comment;

            // EditDate
            EditDate = response.SynchronizationDate;

            // IsActif
            IsActif = response.IsActif;


        }
    }
}
