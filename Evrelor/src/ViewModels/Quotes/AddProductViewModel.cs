using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Models;
using Evrelor.ViewModels.Shared;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Quotes
{
    /// <summary>
    /// A product line for the page that opens it (quote, invoice; later the intervention and the
    /// expense forms): a free label or a product picked in the look-up, its quantity, unit price,
    /// VAT rate and discount, with the totals worked out as they change. A copy of the line given
    /// (SELECTED_PRODUCT) is edited, or a new one; SHOW_PRODUCT_EXIT shows the product look-up and
    /// the discount. Add sends the line as PRODUCT_LINE_SAVED and closes the page; a line with
    /// neither label nor product is not added (as the look-up's Add does nothing without a
    /// product), and the page stays.
    /// </summary>
    public class AddProductViewModel : BaseViewModel
    {
        private InvoiceLine product;
        public InvoiceLine Product
        {
            get => product;
            set => SetProperty(ref product, value);
        }

        /// <summary>
        /// The label is typed for a free line; a picked product's name stays.
        /// </summary>
        private bool isEnableEdit = true;
        public bool IsEnableEdit
        {
            get => isEnableEdit;
            set => SetProperty(ref isEnableEdit, value);
        }

        private bool isShowProductExit;
        public bool IsShowProductExit
        {
            get => isShowProductExit;
            set => SetProperty(ref isShowProductExit, value);
        }

        private string titleAddProduct;
        public string TitleAddProduct
        {
            get => titleAddProduct;
            set => SetProperty(ref titleAddProduct, value);
        }

        public bool MobileDisplayInterventionProductPrice => AppSettings.MobileDisplayInterventionProductPrice;

        public Color MobileProductPriceColor => AppSettings.MobileProductPriceColor;

        public string TextProductName => "label_text_product_name".GetValue();

        public string TextSearchExistingProduct => "label_text_search_existing_product".GetValue();

        public string TitlePrice => "label_text_price_without_tax".GetValue();

        public string TitleVATPercent => "label_text_rate_vat".GetValue();

        public string TitleTotalHT => "label_text_total_ht".GetValue();

        public string TitleVATPrice => "text_vat".GetValue();

        public string TitleTTC => "label_text_total_ttc".GetValue();

        public ICommand SearchProductCommand { get; }
        public ICommand DecreaseProductQuantityCommand { get; }
        public ICommand IncreaseProductQuantityCommand { get; }
        public ICommand AddProductCommand { get; }
        public ICommand CancelSearchCommand { get; }

        public AddProductViewModel()
        {
            SearchProductCommand = new AwaitCommand(SearchProduct);
            DecreaseProductQuantityCommand = new Command(() => Product.Quantity = Math.Max(0, Product.Quantity - 1));
            IncreaseProductQuantityCommand = new Command(() => Product.Quantity++);
            AddProductCommand = new AwaitCommand(AddProduct);
            CancelSearchCommand = new AwaitCommand(Cancel);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var line = parameters?.GetValue<InvoiceLine>(ContentKey.SELECTED_PRODUCT);
            IsShowProductExit = parameters?.GetValue<bool>(ContentKey.SHOW_PRODUCT_EXIT) ?? false;
            TitleAddProduct = line == null ? Settings.Terminology.GetTitleAddNewProduct : "text_edit_title".GetValue();
            Product = line?.DeepCopy() ?? new InvoiceLine { Id = Guid.NewGuid() };
            IsEnableEdit = Product.FkProductServerId == 0 && Product.FkProductAppliId == Guid.Empty;
            Product.PropertyChanged += OnProductChanged;
        }

        public override void OnPushed(NavigationParameters parameters)
        {
            base.OnPushed(parameters);
            MessagingCenter.Subscribe<ProductLookUpViewModel, Product>(this, MessageKey.PRODUCT_SELECTED, OnProductSelected);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<ProductLookUpViewModel, Product>(this, MessageKey.PRODUCT_SELECTED);
        }

        /// <summary>
        /// A change of quantity, price, rate or discount works the totals out again.
        /// </summary>
        private void OnProductChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(InvoiceLine.Quantity) || e.PropertyName == nameof(InvoiceLine.PriceUnit)
                || e.PropertyName == nameof(InvoiceLine.RateOfTax) || e.PropertyName == nameof(InvoiceLine.PercentDiscount))
            {
                Product.ComputeTotals();
            }
        }

        private async void SearchProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<ProductLookUpViewModel>();
            tcs.SetResult(true);
        }

        /// <summary>
        /// The product picked, with the quantity given in the look-up, its sale price and VAT
        /// rate, becomes the line's.
        /// </summary>
        private void OnProductSelected(ProductLookUpViewModel sender, Product picked)
        {
            Product.Label = picked.Nom;
            Product.FkProductServerId = picked.ServerId;
            Product.FkProductAppliId = picked.Id;
            Product.Quantity = picked.Quantity;
            Product.PriceUnit = picked.SellPuHt;
            Product.RateOfTax = picked.SellTxTax;
            IsEnableEdit = false;
        }

        private async void AddProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            if (!string.IsNullOrWhiteSpace(Product.Label) || Product.FkProductServerId > 0 || Product.FkProductAppliId != Guid.Empty)
            {
                Product.ComputeTotals();
                MessagingCenter.Send(this, MessageKey.PRODUCT_LINE_SAVED, Product);
                await CoreMethods.PopViewModel();
            }
            tcs.SetResult(true);
        }

        private async void Cancel(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PopViewModel();
            tcs.SetResult(true);
        }
    }
}
