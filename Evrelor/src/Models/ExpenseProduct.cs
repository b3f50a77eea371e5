/*
 * Line item of an expense, stored in the "ExpenseProduct" table and serialized with "exp…" keys;
 * its prices, tax and quantity are set through SetProperty. It carries both the server id of its
 * expense (FkExpenseId) and a Guid link (FKExpenseAppId). A PropertyChanged handler, wired in the
 * parameterless constructor, re-announces ProQuantityPrice whenever PriceUnit changes. The
 * response constructor and UpdateFromResponse copy the server values in.
 */
using Newtonsoft.Json;
using Evrelor.Models.Response;
using SQLite;
using System;
using System.ComponentModel;

namespace Evrelor.Models
{
    [Table("ExpenseProduct")]
    public class ExpenseProduct : BaseModel
    {
        /// <summary>
        /// Local Guid key, taken from response.K when it parses and generated otherwise.
        /// </summary>
        [JsonProperty("expId"), PrimaryKey]
        public Guid Id { get; set; }

        [JsonProperty("expIdServer")]
        public int ServerId { get; set; }

        [JsonProperty("expUserId")]
        public int UserId { get; set; }

        [JsonProperty("expFkExpenseId")]
        public int FkExpenseId { get; set; }

        [JsonProperty("expLabel")]
        public string Name { get; set; }

        /// <summary>
        /// Guid link to the parent expense. Neither the response constructor nor UpdateFromResponse
        /// sets it, so it keeps its default or whatever was assigned locally.
        /// </summary>
        [JsonProperty("expFkExpenseUUID")]
        public Guid FKExpenseAppId { get; set; }

        decimal priceUnit;
        [JsonProperty("expPriceUnit")]
        public decimal PriceUnit
        {
            get => priceUnit; set => SetProperty(ref priceUnit, value);
        }

        decimal priceUnitWithTax;
        [JsonProperty("expPriceUnitWithTax")]
        public decimal PriceUnitWithTax
        {
            get => priceUnitWithTax; set => SetProperty(ref priceUnitWithTax, value);
        }

        decimal totalPrice;
        [JsonProperty("expTotalPrice")]
        public decimal TotalPrice
        {
            get => totalPrice; set => SetProperty(ref totalPrice, value);
        }

        decimal totalPriceWithTax;
        [JsonProperty("expTotalPriceWithTax")]
        public decimal TotalPriceWithTax
        {
            get => totalPriceWithTax; set => SetProperty(ref totalPriceWithTax, value);
        }

        decimal rateOfTax;
        [JsonProperty("expRateOfTax")]
        public decimal RateOfTax
        {
            get => rateOfTax; set => SetProperty(ref rateOfTax, value);
        }

        decimal amountOfTax;
        [JsonProperty("expAmountOfTax")]
        public decimal AmountOfTax
        {
            get => amountOfTax; set => SetProperty(ref amountOfTax, value);
        }

        decimal qty;
        [JsonProperty("expQty")]
        public decimal Qty
        {
            get => qty; set => SetProperty(ref qty, value);
        }


        [JsonProperty("expPosition")]
        public int Position { get; set; }

        [JsonProperty("expModifOn")]
        public DateTime? EditDate { get; set; }

        [JsonProperty("expOn")]
        public int IsActif { get; set; }


        /// <summary>
        /// Not stored in SQLite; it holds a value only after something assigns it.
        /// </summary>
        [Ignore]
        public Product Product { get; set; }

        [Ignore, JsonIgnore]
        public string ProQuantityPrice
        {
            // Quantity and unit price joined with the currency symbol, both formatted with the
            // current culture. For example, Qty 2 and PriceUnit 4.5 give "2 x 4.5" followed by the
            // symbol, or "2 x 4,5" under a comma-decimal culture.
            get => Qty.ToString() + " x " + PriceUnit.ToString() + AppSettings.CurrencySymbol;
        }

        /// <summary>
        /// Stored in SQLite and serialized; items built from a response start with false.
        /// </summary>
        public bool IsToSync { get; set; }
        /// <summary>
        /// Comma-separated names of properties to exclude; it yields "IsToSync".
        /// </summary>
        public string PropertyIgnore
        {
            get => String.Join
            (",", new string[] {
                   nameof(IsToSync),
            });
        }

        public ExpenseProduct()
        {
            // Only this constructor subscribes. The response constructor does not call this one,
            // so items it creates have no such handler.
            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unsubscribing first keeps the nested ProQuantityPrice notification from running this
            // handler again; the handler is resubscribed at the end.
            PropertyChanged -= OnPropertyChanged;
            // Only a PriceUnit change refreshes ProQuantityPrice.
            if (e.PropertyName.Equals(nameof(PriceUnit)))
            {
                OnPropertyChanged(nameof(ProQuantityPrice));
            }
            PropertyChanged += OnPropertyChanged;
        }

        public ExpenseProduct(ExpenseProductResponse response)
        {
            Guid guid;
            // A blank or unparsable K produces a new Guid on each call.
            if (!string.IsNullOrWhiteSpace(response.K) && Guid.TryParse(response.K, out guid))
            {
                Id = guid;
            }
            else
            {
                Id = Guid.NewGuid();
            }
            ServerId = response.ServerId;
            FkExpenseId = response.FkExpenseId;
            Name = response.Name;
            PriceUnit = response.PriceUnit;
            PriceUnitWithTax = response.PriceUnitWithTax;
            TotalPrice = response.TotalPrice;
            TotalPriceWithTax = response.TotalPriceWithTax;
            TotalPrice = response.TotalPrice;
            TotalPriceWithTax = response.TotalPriceWithTax;
            RateOfTax = response.RateOfTax;
            AmountOfTax = response.AmountOfTax;
            Qty = response.Qty;
            Position = response.Position;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }

        public void UpdateFromResponse(ExpenseProductResponse response)
        {
            // Same copy as the response constructor except Id, so the local key stays put.
            ServerId = response.ServerId;
            FkExpenseId = response.FkExpenseId;
            Name = response.Name;
            PriceUnit = response.PriceUnit;
            PriceUnitWithTax = response.PriceUnitWithTax;
            TotalPrice = response.TotalPrice;
            TotalPriceWithTax = response.TotalPriceWithTax;
            TotalPrice = response.TotalPrice;
            TotalPriceWithTax = response.TotalPriceWithTax;
            RateOfTax = response.RateOfTax;
            AmountOfTax = response.AmountOfTax;
            Qty = response.Qty;
            Position = response.Position;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
