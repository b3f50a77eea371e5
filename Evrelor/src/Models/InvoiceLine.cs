/*
 * Holds one line of an invoice or quote as a local SQLite row with the server's field names.
 * Server data enters through the response constructor and UpdateFromResponse, which leave the
 * local Guid, app keys, UserId and IsToSync alone. ComputeTotals derives the discount, pre-tax,
 * tax and taxed amounts from the editable fields. Invoice.ComputeTotals adds up these stored
 * amounts, so a line's totals are current there only if this ComputeTotals ran after its last
 * edit.
 */
using System;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A line of an invoice or quote: a title, a comment, or a product line (a product of the
    /// catalogue or a free label) with its quantity, unit price, VAT rate, discount and totals.
    /// The form that adds lines (AddProductPage) works on this type.
    /// </summary>
    [Table("InvoiceLine")]
    public class InvoiceLine : BaseModel
    {
        /// <summary>
        /// LineType is compared to these strings exactly, so any other value, null included, makes
        /// all three Is…Line flags false.
        /// </summary>
        public const string ProductLine = "product";
        public const string TitleLine = "title";
        public const string CommentLine = "comment";

        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int FkInvoiceServerId { get; set; }

        public Guid FkInvoiceAppliId { get; set; }

        public int FkProductServerId { get; set; }

        public Guid FkProductAppliId { get; set; }

        private string label;
        public string Label
        {
            get => label;
            set => SetProperty(ref label, value);
        }

        /// <summary>
        /// A new line starts as a product line; UpdateFromResponse replaces this with whatever
        /// LineType the server sent.
        /// </summary>
        public string LineType { get; set; } = ProductLine;

        /// <summary>
        /// Starts at 1, so a fresh product line totals just its unit price.
        /// </summary>
        private decimal quantity = 1;
        public decimal Quantity
        {
            get => quantity;
            // Also notifies ProQuantityPrice so a bound "2 x 55" label refreshes when the quantity
            // changes; PriceUnit does the same.
            set => SetProperty(ref quantity, value, nameof(Quantity), nameof(ProQuantityPrice));
        }

        private decimal priceUnit;
        public decimal PriceUnit
        {
            get => priceUnit;
            set => SetProperty(ref priceUnit, value, nameof(PriceUnit), nameof(ProQuantityPrice));
        }

        private decimal rateOfTax;
        public decimal RateOfTax
        {
            get => rateOfTax;
            set => SetProperty(ref rateOfTax, value);
        }

        private decimal percentDiscount;
        public decimal PercentDiscount
        {
            get => percentDiscount;
            set => SetProperty(ref percentDiscount, value);
        }

        private decimal totalPrice;
        public decimal TotalPrice
        {
            get => totalPrice;
            set => SetProperty(ref totalPrice, value);
        }

        private decimal amountOfTax;
        public decimal AmountOfTax
        {
            get => amountOfTax;
            set => SetProperty(ref amountOfTax, value);
        }

        private decimal totalDiscount;
        public decimal TotalDiscount
        {
            get => totalDiscount;
            set => SetProperty(ref totalDiscount, value);
        }

        private decimal totalPriceWithTax;
        public decimal TotalPriceWithTax
        {
            get => totalPriceWithTax;
            set => SetProperty(ref totalPriceWithTax, value);
        }

        public int Position { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        [Ignore, JsonIgnore]
        public string PropertyIgnore => nameof(IsToSync);

        [Ignore, JsonIgnore]
        public bool IsProductLine => LineType == ProductLine;

        [Ignore, JsonIgnore]
        public bool IsTitleLine => LineType == TitleLine;

        [Ignore, JsonIgnore]
        public bool IsCommentLine => LineType == CommentLine;

        /// <summary>
        /// "2 x 55" followed by the currency symbol, as ExpenseProduct shows it.
        /// </summary>
        [Ignore, JsonIgnore]
        public string ProQuantityPrice => Quantity.ToString("0.##") + " x " + PriceUnit.ToString("0.##") + AppSettings.CurrencySymbol;

        public InvoiceLine()
        {
        }

        public InvoiceLine(InvoiceLineResponse response)
        {
            // Guid.TryParse fails on null or non-Guid text, and the line then gets a new Guid,
            // unrelated to its K.
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// Keeps Id, the app keys, UserId and IsToSync.
        /// </summary>
        public void UpdateFromResponse(InvoiceLineResponse response)
        {
            ServerId = response.ServerId;
            FkInvoiceServerId = response.FkInvoiceServerId;
            FkProductServerId = response.FkProductServerId;
            Label = response.Label;
            LineType = response.LineType;
            Quantity = response.Quantity;
            PriceUnit = response.PriceUnit;
            RateOfTax = response.RateOfTax;
            PercentDiscount = response.PercentDiscount;
            TotalPrice = response.TotalPrice;
            AmountOfTax = response.AmountOfTax;
            TotalDiscount = response.TotalDiscount;
            TotalPriceWithTax = response.TotalPriceWithTax;
            Position = response.Position;
            // Invoice.ComputeTotals counts only lines whose IsActif is 1.
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }

        /// <summary>
        /// Quantity x unit price, less the discount percent, gives the total before tax; the VAT
        /// rate applies to it. 4 x 55 with 10 % off and 20 % VAT: 22 off, 198, 39.6 VAT, 237.6.
        /// </summary>
        public void ComputeTotals()
        {
            // Gross is not rounded, so fractional quantities can give TotalPrice more than two
            // decimals: 1.5 x 3.333 gives 4.9995.
            var gross = Quantity * PriceUnit;
            // Discount and tax are each rounded to cents (decimal Math.Round rounds midpoints to
            // even, 0.125 to 0.12). 3 x 9.99 = 29.97 with 15 % off gives 4.4955, rounded to 4.50.
            TotalDiscount = Math.Round(gross * PercentDiscount / 100, 2);
            TotalPrice = gross - TotalDiscount;
            AmountOfTax = Math.Round(TotalPrice * RateOfTax / 100, 2);
            // Adding the already rounded tax keeps TotalPriceWithTax equal to TotalPrice plus
            // AmountOfTax. Continuing: 25.47 at 5.5 % VAT gives 1.40 tax and 26.87.
            TotalPriceWithTax = TotalPrice + AmountOfTax;
        }
    }
}
