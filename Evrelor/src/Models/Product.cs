/*
 * Holds one product both as a row of the SQLite Product table and as the JSON object exchanged
 * with the server, whose keys carry a pro prefix. The name, purchase and sell TTC and tax,
 * quantity and IsCreateNew go through BaseModel's SetProperty, while the other fields are plain
 * auto-properties. Instances are built from, or refreshed by, a ProductResponse. Two computed
 * properties, neither stored nor serialized, format the quantity and a display line from the
 * current culture and AppSettings.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Globalization;
using System.Linq;

namespace Evrelor.Models
{
    [Table("Product")]
    public class Product : BaseModel
    {
        [JsonProperty("proAppliId"), PrimaryKey]
        public Guid Id { get; set; }
        [JsonProperty("proServerId")]
        public int ServerId { get; set; }
        [JsonProperty("proFkCategorieId")]
        public int FkCategorieId { get; set; }
        [JsonProperty("proUserId")]
        public int UserId { get; set; }
        [JsonProperty("proCodeId")]
        public int CodeId { get; set; }
        [JsonProperty("proFkSupplierId")]
        public int FkSupplierId { get; set; }
        [JsonProperty("proSupplier")]
        public string Supplier { get; set; }
        [JsonProperty("proFkFilialeId")]
        public int FkFilialeId { get; set; }

        string nom;
        [JsonProperty("proNom")]
        public string Nom
        {
            get { return nom; }
            set { SetProperty(ref nom, value); }
        }
        [JsonProperty("proCode")]
        public string Code { get; set; }
        [JsonProperty("proCodeAlt")]
        public string CodeAlt { get; set; }
        [JsonProperty("proComment")]
        public string Comment { get; set; }
        [JsonProperty("proPurchasePuHt")]
        public decimal PurchasePuHt { get; set; }

        decimal purchasePuTtc;
        [JsonProperty("proPurchasePuTtc")]
        public decimal PurchasePuTtc
        {
            get { return purchasePuTtc; }
            set { SetProperty(ref purchasePuTtc, value); }
        }

        decimal purchaseTxTax;
        [JsonProperty("proPurchaseTxTax")]
        public decimal PurchaseTxTax
        {
            get { return purchaseTxTax; }
            set { SetProperty(ref purchaseTxTax, value); }
        }

        [JsonProperty("proPurchaseCostPerc")]
        public decimal PurchaseCostPerc { get; set; }
        [JsonProperty("proSellPuHt")]
        public decimal SellPuHt { get; set; }

        decimal sellPuTtc;
        [JsonProperty("proSellPuTtc")]
        public decimal SellPuTtc
        {
            get { return sellPuTtc; }
            set { SetProperty(ref sellPuTtc, value); }
        }

        decimal sellTxTax;
        [JsonProperty("proSellTxTax")]
        public decimal SellTxTax
        {
            get { return sellTxTax; }
            set { SetProperty(ref sellTxTax, value); }
        }

        [JsonProperty("proDiscount")]
        public decimal Discount { get; set; }

        decimal quantity;
        [JsonProperty("proQuantity")]
        public decimal Quantity
        {
            get { return quantity; }
            set { SetProperty(ref quantity, value); }
        }

        [JsonProperty("proModifOn")]
        public DateTime? EditDate { get; set; }
        [JsonProperty("proAddDate")]
        public DateTime? AddDate { get; set; }
        [JsonProperty("proCurrency")]
        public string Currency { get; set; }
        [JsonProperty("proOn")]
        public int IsActif { get; set; }


        /// <summary>
        /// Comma-joined list of property names, here just IsToSync; with one entry the result is
        /// "IsToSync" with no comma.
        /// </summary>
        public string PropertyIgnore => string.Join(",", new string[] { nameof(IsToSync) });

        /// <summary>
        /// Not stored or serialized; exposes Quantity as text for editing, converting decimal
        /// separators in both directions.
        /// </summary>
        [JsonIgnore, Ignore]
        public string QuantityText
        {
            get
            {
                string result = Quantity.ToString();
                string oldVal = "";

                // Only a current culture whose currency separator is a comma triggers a swap;
                // otherwise oldVal stays empty and the ToString text is returned as is.
                if (CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator == ",")
                {
                    oldVal = ".";
                }

                if (!string.IsNullOrWhiteSpace(result) && result.Length > 0 && !string.IsNullOrWhiteSpace(oldVal))
                {
                    // Example: if the current culture formats 2.5 as "2.5" while its currency
                    // separator is ",", the result is "2,5".
                    result = result.Replace(oldVal, CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                }

                return result;

            }
            set
            {
                decimal nbre;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Normalizes a comma to a point so invariant parsing accepts both; "1,5"
                    // becomes "1.5" and parses to 1.5.
                    string newVal = value.Replace(",", ".");
                    nbre = 0;
                    // On failure TryParse leaves nbre at 0, so text such as "1.234,5" (turned into
                    // "1.234.5") yields a quantity of 0.
                    decimal.TryParse(newVal, NumberStyles.Number, CultureInfo.InvariantCulture, out nbre);
                    // Writes the backing field directly, so this path does not call SetProperty as
                    // the Quantity setter does.
                    quantity = nbre;
                }
                else
                {
                    // Null, empty or whitespace input resets the quantity to 0.
                    quantity = 0;
                }
            }
        }
        /// <summary>
        /// Not stored or serialized; one-line label of the name, an optional code, an optional
        /// price and the quantity.
        /// </summary>
        [JsonIgnore, Ignore]
        public string FullInfo
        { 
            get 
            {
                // Code and price appear only when the matching AppSettings flags are on. The price
                // uses the current culture's N format with the currency symbol appended, e.g. 12.5
                // gives "12.50" followed by the symbol, inside parentheses.
                var result = $"{Nom} ({(AppSettings.MobileDisplayInterventionProductCode ? Code : "")}) {(AppSettings.MobileDisplayInterventionProductPrice ? "("+string.Format("{0:N}", SellPuHt) + AppSettings.CurrencySymbol+")" : "")} ({Quantity.ToString()})";
                // Strips the empty parentheses left by disabled parts: "Chair () (3)" becomes
                // "Chair  (3)", keeping the surrounding spaces.
                result = result.Replace("()","");
                return result;
            }
        }
        /// <summary>
        /// Not tagged for JSON or SQLite exclusion; it is the name listed in PropertyIgnore.
        /// </summary>
        public bool IsToSync { get; set; }

        bool isCreateNew;
        public bool IsCreateNew
        {
            get { return isCreateNew; }
            set { SetProperty(ref isCreateNew, value); }
        }

        /// <summary>
        /// Empty instance; every field keeps its default and Id stays Guid.Empty until set.
        /// </summary>
        public Product()
        {


        }

        /// <summary>
        /// Builds a local copy from a server response; UserId, Supplier, Discount and Currency are
        /// not read from it and keep their defaults.
        /// </summary>
        public Product(Models.Response.ProductResponse response)
        {
            // Keeps the app-side key sent as K when it is a valid Guid; a missing or malformed K
            // gets a fresh Guid, so the row still has a unique primary key.
            if (!string.IsNullOrWhiteSpace(response.K) && Guid.TryParse(response.K, out var guid)) { Id = guid; } else { Id = Guid.NewGuid(); }
            ServerId = response.ServerId;
            FkCategorieId = response.FkCategorieId;
            CodeId = response.CodeId;
            FkSupplierId = response.FkSupplierId;
            FkFilialeId = response.FkFilialeId;
            Nom = response.Nom;
            Code = response.Code;
            CodeAlt = response.CodeAlt;
            Comment = response.Comment;
            PurchasePuHt = response.PurchasePuHt;
            PurchasePuTtc = response.PurchasePuTtc;
            PurchaseTxTax = response.PurchaseTxTax;
            PurchaseCostPerc = response.PurchaseCostPerc;
            SellPuHt = response.SellPuHt;
            SellPuTtc = response.SellPuTtc;
            SellTxTax = response.SellTxTax;
            Quantity = response.Quantity;
            EditDate = response.ModifDate;
            AddDate = response.AddDate;
            IsActif = response.IsActif;
        }

        /// <summary>
        /// Refreshes an existing row with the same fields as the constructor but leaves Id
        /// untouched, so the local primary key stays stable.
        /// </summary>
        public void UpdateFromResponse(Models.Response.ProductResponse response)
        {
            ServerId = response.ServerId;
            FkCategorieId = response.FkCategorieId;
            CodeId = response.CodeId;
            FkSupplierId = response.FkSupplierId;
            FkFilialeId = response.FkFilialeId;
            Nom = response.Nom;
            Code = response.Code;
            CodeAlt = response.CodeAlt;
            Comment = response.Comment;
            PurchasePuHt = response.PurchasePuHt;
            PurchasePuTtc = response.PurchasePuTtc;
            PurchaseTxTax = response.PurchaseTxTax;
            PurchaseCostPerc = response.PurchaseCostPerc;
            SellPuHt = response.SellPuHt;
            SellPuTtc = response.SellPuTtc;
            SellTxTax = response.SellTxTax;
            Quantity = response.Quantity;
            EditDate = response.ModifDate;
            AddDate = response.AddDate;
            IsActif = response.IsActif;
        }
    }
}
