using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.ViewModels.Products
{
    /// <summary>
    /// The product form, new or edited (ContentKey.SELECTED_PRODUCT, a copy is edited): name,
    /// supplier, quantity, price before tax, VAT rate, price with tax and comment. Leaving the
    /// price or the rate works the price with tax out again. Save stores it flagged for the next
    /// sync and sends PRODUCT_CHANGED with the saved product.
    /// </summary>
    public class NewProductViewModel : BaseViewModel
    {
        private bool isNew;

        private Product product;
        public Product Product
        {
            get => product;
            set => SetProperty(ref product, value);
        }

        public string TextProductName => "label_text_product_name".GetValue();

        /// <summary>
        /// Whether the amounts may be typed in: as the price shows in the product lists.
        /// </summary>
        public bool IsAbleEditPrice => AppSettings.MobileDisplayInterventionProductPrice;

        public ICommand CancelCommand { get; set; }
        public ICommand PriceUnFocusedCommand { get; set; }
        public ICommand TaxUnFocusedCommand { get; set; }
        public ICommand SaveProductCommand { get; set; }

        public NewProductViewModel()
        {
            CancelCommand = new AwaitCommand(Cancel);
            PriceUnFocusedCommand = new Command(ComputePriceWithTax);
            TaxUnFocusedCommand = new Command(ComputePriceWithTax);
            SaveProductCommand = new AwaitCommand(SaveProduct);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var selected = parameters?.GetValue<Product>(Constants.ContentKey.SELECTED_PRODUCT);
            isNew = selected == null;
            Product = isNew ? new Product { Id = Guid.NewGuid(), UserId = CurrentUser.Id, IsActif = 1, IsCreateNew = true } : selected.DeepCopy();
            Title = isNew ? Settings.Terminology.GetTitleAddNewProduct : Settings.Terminology.GetProductSingularName;
        }

        /// <summary>
        /// Price with tax = price before tax plus the VAT rate (percent) of it.
        /// </summary>
        private void ComputePriceWithTax()
        {
            Product.SellPuTtc = Math.Round(Product.SellPuHt + Product.SellPuHt * Product.SellTxTax / 100, 2);
        }

        private async void Cancel(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PopViewModel();
            tcs.SetResult(true);
        }

        private async void SaveProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            if (string.IsNullOrWhiteSpace(Product.Nom))
            {
                await CoreMethods.DisplayAlert("", "alert_message_product_name_required".GetValue(), "alert_message_ok".GetValue());
                tcs.SetResult(true);
                return;
            }
            Product.IsToSync = true;
            Product.EditDate = DateTime.UtcNow;
            if (isNew)
            {
                Product.AddDate = Product.EditDate;
                App.LocalDb.Insert(Product);
            }
            else
            {
                App.LocalDb.Update(Product);
            }
            MessagingCenter.Send(this, PRODUCT_CHANGED, Product);
            MessagingCenter.Send(this, PRODUCT_CHANGED);
            await CoreMethods.PopViewModel();
            tcs.SetResult(true);
        }
    }
}
