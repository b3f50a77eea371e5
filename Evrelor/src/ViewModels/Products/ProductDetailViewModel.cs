/*
 * Shows the product passed under SELECTED_PRODUCT, or an empty one when none is given. Edit pushes
 * the form with this product; the form saves a copy and sends it back with PRODUCT_CHANGED, which
 * replaces Product here. Delete, once confirmed, updates the local row, announces PRODUCT_CHANGED
 * with no payload and closes the page.
 */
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
    /// One product: name, code, supplier, prices and comment. The toolbar's edit and delete
    /// buttons show only to a user who may edit all products (AppSettings.UserCanEditAllProduct);
    /// a deleted product is switched off and sent with the next sync.
    /// </summary>
    public class ProductDetailViewModel : BaseViewModel
    {
        private Product product;
        public Product Product
        {
            get => product;
            set => SetProperty(ref product, value);
        }

        public string TitleNameProduct => "title_name_product".GetValue();

        public ICommand EditProductCommand { get; set; }
        public ICommand DeleteProductCommand { get; set; }

        public ProductDetailViewModel()
        {
            EditProductCommand = new AwaitCommand(EditProduct);
            DeleteProductCommand = new AwaitCommand(DeleteProduct);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            Product = parameters?.GetValue<Product>(Constants.ContentKey.SELECTED_PRODUCT) ?? new Product();
            Title = Settings.Terminology.GetProductSingularName;
            // The form's saved copy replaces the one shown.
            RegisterMessagingCenter<NewProductViewModel, Product>(this, PRODUCT_CHANGED, (sender, saved) => Product = saved);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            // Unsubscribing matches both the sender type and the argument type, so this removes
            // only the subscription that carries a Product, the one made in InitAsync.
            MessagingCenter.Unsubscribe<NewProductViewModel, Product>(this, PRODUCT_CHANGED);
        }

        private async void EditProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            // The shown instance is passed, but the form edits a deep copy, so this product only
            // changes when the saved copy comes back.
            await CoreMethods.PushViewModel<NewProductViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_PRODUCT, Product } });
            tcs.SetResult(true);
        }

        private async void DeleteProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            var answer = await CoreMethods.DisplayAlert(
                "alert_title_product".GetValue(),
                "alert_message_delete_product_confirm".GetValue(),
                "alert_message_yes".GetValue(),
                "alert_message_no".GetValue());
            if (answer)
            {
                // Deletion is soft: the row stays in the local database with IsActif 0 and
                // IsToSync set, and the plain PRODUCT_CHANGED lets listeners reload.
                Product.IsActif = 0;
                Product.IsToSync = true;
                App.LocalDb.Update(Product);
                MessagingCenter.Send(this, PRODUCT_CHANGED);
                await CoreMethods.PopViewModel();
            }
            tcs.TrySetResult(true);
        }
    }
}
