/*
 * Holds one bottle record, stored in a SQLite table keyed by a Guid and mapped to JSON fields with
 * "bo"-prefixed names. A bottle is built either empty or from a BottleResponse. The response
 * constructor first settles the Id and then copies the same fields that UpdateFromResponse later
 * overwrites on an existing instance. The string properties set their backing fields through the
 * base class's SetProperty, while the numeric and date properties are plain auto-properties.
 */
using Newtonsoft.Json;
using Evrelor.Models.Response;
using SQLite;
using System;

namespace Evrelor.Models
{
    [Table(nameof(Bottle))]
    public class Bottle : BaseModel
    {
        #region json properties

        // Json property
        [JsonProperty("boAppliId")]
        // id property
        [PrimaryKey]
        public Guid Id { get; set; }

        /// <summary>
        /// The server's integer id is kept apart from the Guid Id, which alone is the table's
        /// primary key.
        /// </summary>
        [JsonProperty("boId")]
        public int ServerId { get; set; }

        [JsonProperty("boUserId")]
        public int UserId { get; set; }

        [JsonProperty("boCodeNumber")]
        public int CodeNumber { get; set; }

        private string title;
        [JsonProperty("boTitle")]
        public string Title
        {
            get => title;
            // Title, Code, BoType, Supplier, Fluid and Comment all assign through SetProperty; the
            // other properties bypass it.
            set => SetProperty(ref title, value);
        }

        private string code;
        [JsonProperty("boCode")]
        public string Code
        {
            get => code;
            set => SetProperty(ref code, value);
        }

        private string type;
        [JsonProperty("boType")]
        public string BoType
        {
            get => type;
            set => SetProperty(ref type, value);
        }

        private string supplier;
        [JsonProperty("boSupplier")]
        public string Supplier
        {
            get => supplier;
            set => SetProperty(ref supplier, value);
        }

        private string fluid;
        [JsonProperty("boFluid")]
        public string Fluid
        {
            get => fluid;
            set => SetProperty(ref fluid, value);
        }

        [JsonProperty("boQuantity")]
        public float Quantity { get; set; }

        [JsonProperty("boTare")]
        public float Tare { get; set; }

        [JsonProperty("boDeliveryDate")]
        public DateTime? DeliveryDate { get; set; }

        [JsonProperty("boReturnDate")]
        public DateTime? ReturnDate { get; set; }
        private string comment;
        [JsonProperty("boComment")]
        public string Comment
        {
            get => comment;
            set => SetProperty(ref comment, value);
        }

        [JsonProperty("boLastModif")]
        public DateTime? LastModif { get; set; }

        [JsonProperty("boOn")]
        public int IsActif { get; set; }
        #endregion

        /// <summary>
        /// IsToSync has no JsonProperty, and neither constructor nor UpdateFromResponse sets it;
        /// its name is the only entry joined into PropertyIgnore.
        /// </summary>
        public bool IsToSync { get; set; }
        // property to ignore
        public string PropertyIgnore => string.Join(",",
            nameof(IsToSync)
            );
        #region constructor
        public Bottle() : base()
        {

        }

        /// <summary>
        /// If K is blank or not a Guid, for example "abc", a fresh Guid is generated, so two
        /// bottles built from that same response get different Ids.
        /// </summary>
        public Bottle(BottleResponse response)
        {
            // Sets the id from the response key, or generates a new one
            if (!string.IsNullOrWhiteSpace(response.K) && Guid.TryParse(response.K, out Guid _bIdGenerated))
                Id = _bIdGenerated;
            else
                Id = Guid.NewGuid();

            // UserId is not copied from the response here, so it keeps its default of 0.
            ServerId = response.ServerId;
            CodeNumber = response.CodeNumber;
            Title = response.Title;
            Code = response.Code;
            BoType = response.BoType;
            Supplier = response.Supplier;
            Fluid = response.Fluid;
            Quantity = response.Quantity;
            Tare = response.Tare;
            DeliveryDate = response.DeliveryDate;
            ReturnDate = response.ReturnDate;
            Comment = response.Comment;
            LastModif = response.LastModif;
            IsActif = response.IsActif;
        }
        #endregion

        #region methods
        /// <summary>
        /// Leaves Id, UserId and IsToSync unchanged and copies the same fields as the response
        /// constructor, so the two lists must be changed together.
        /// </summary>
        public void UpdateFromResponse(BottleResponse response)
        {
            ServerId = response.ServerId;
            CodeNumber = response.CodeNumber;
            Title = response.Title;
            Code = response.Code;
            BoType = response.BoType;
            Supplier = response.Supplier;
            Fluid = response.Fluid;
            Quantity = response.Quantity;
            Tare = response.Tare;
            DeliveryDate = response.DeliveryDate;
            ReturnDate = response.ReturnDate;
            Comment = response.Comment;
            LastModif = response.LastModif;
            IsActif = response.IsActif;
        }
        #endregion
    }
}
