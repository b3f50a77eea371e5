using System;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A product used on an intervention: its quantity, a free text and its price; either side
    /// may be known only by the Guid of a row made on the device.
    /// </summary>
    [Table("LinkInterventionProduct")]
    public class LinkInterventionProduct : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int FkInterventionServerId { get; set; }

        /// <summary>
        /// The intervention made on the device, before it has a server id.
        /// </summary>
        public Guid FkInterventionAppliId { get; set; }

        public int FkProductServerId { get; set; }

        public Guid FkProductAppliId { get; set; }

        public decimal Quantity { get; set; }

        public string MoreInfo { get; set; }

        public decimal PriceUnit { get; set; }

        public decimal RateOfTax { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        /// <summary>
        /// The product's name (else the line's text), as the intervention form lists it.
        /// </summary>
        [Ignore, JsonIgnore]
        public string FullInfo { get; set; }

        public LinkInterventionProduct()
        {
        }

        public LinkInterventionProduct(LinkInterventionProductResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(LinkInterventionProductResponse response)
        {
            ServerId = response.ServerId;
            FkInterventionServerId = response.FkInterventionServerId;
            FkProductServerId = response.FkProductServerId;
            Quantity = response.Quantity;
            MoreInfo = response.MoreInfo;
            PriceUnit = response.PriceUnit;
            RateOfTax = response.RateOfTax;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
