/*
 * Lists and searches the current user's products through IProductService and hands the chosen
 * product back to the caller page. InitAsync runs a first Search, and SearchKey's setter passes
 * Search to SetProperty so a new key can rerun it. Search sets canLoadMore, which LoadMore then
 * reads and updates. The service calls block on Result. Each await command completes its
 * TaskCompletionSource after its work.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Shared
{
    /// <summary>
    /// Picks a product and a quantity: the user's products twenty at a time, or those whose code
    /// or name holds the search text. Add sends a copy of the chosen product whose Quantity is the
    /// quantity entered, as PRODUCT_SELECTED, and closes the page.
    /// </summary>
    public class ProductLookUpViewModel : BaseViewModel
    {
        /// <summary>
        /// Used as both the request size and the test for a full page.
        /// </summary>
        private const int PageSize = 20;
        private readonly IProductService productService;
        /// <summary>
        /// True only while the list is unfiltered and the last page came back full; Search sets it
        /// and LoadMore may clear it.
        /// </summary>
        private bool canLoadMore;

        public string TitleSearchProduct => Settings.Terminology.GetTitleSearchProduct;

        public string TextAddProduct => TranslateExtension.GetValue("button_text_add_product");

        private string searchKey;
        public string SearchKey
        {
            get => searchKey;
            set => SetProperty(ref searchKey, value, nameof(SearchKey), Search);
        }

        private ObservableCollection<Product> listProduct = new ObservableCollection<Product>();
        public ObservableCollection<Product> ListProduct
        {
            get => listProduct;
            set => SetProperty(ref listProduct, value);
        }

        private Product selectedProduct;
        public Product SelectedProduct
        {
            get => selectedProduct;
            set => SetProperty(ref selectedProduct, value);
        }

        /// <summary>
        /// Starts at 1, so Add without editing sends one unit.
        /// </summary>
        private decimal quantity = 1;
        public decimal Quantity
        {
            get => quantity;
            set => SetProperty(ref quantity, value);
        }

        public ICommand AddProductCommand { get; }
        public ICommand LoadMoreProductCommand { get; }
        public ICommand CreateNewProductCommand { get; }
        public ICommand CancelSearchCommand { get; }

        public ProductLookUpViewModel(IProductService productService)
        {
            this.productService = productService;
            AddProductCommand = new AwaitCommand(AddProduct);
            LoadMoreProductCommand = new Command(LoadMore);
            CreateNewProductCommand = new AwaitCommand(CreateNewProduct);
            CancelSearchCommand = new AwaitCommand(Cancel);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            Search();
        }

        /// <summary>
        /// A blank search lists the first page; a search lists every match.
        /// </summary>
        private void Search()
        {
            // A null, empty or spaces-only key counts as blank, so this flag also marks the list
            // as unfiltered.
            canLoadMore = string.IsNullOrWhiteSpace(SearchKey);
            // The whole list is replaced rather than merged, which drops any pages LoadMore added.
            ListProduct = (canLoadMore
                ? productService.GetProducts(CurrentUser.Id, 0, PageSize)
                : productService.SearchProduct(CurrentUser.Id, SearchKey.Trim())).Result.ToObservableCollection();
        }

        /// <summary>
        /// The next page of the unfiltered list, until one comes back short.
        /// </summary>
        private void LoadMore(object sender)
        {
            if (!canLoadMore)
            {
                return;
            }
            // The offset is the current count. After two full pages it is 40, so the third request
            // starts at item 40.
            var page = productService.GetProducts(CurrentUser.Id, ListProduct.Count, PageSize).Result;
            // A short page, such as 7 of 20, ends paging. If the total is an exact multiple of 20,
            // one more request returns 0 and ends it.
            canLoadMore = page.Count == PageSize;
            foreach (var product in page)
            {
                ListProduct.Add(product);
            }
        }

        private async void AddProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            if (SelectedProduct != null)
            {
                var product = SelectedProduct.DeepCopy();
                product.Quantity = Quantity;
                MessagingCenter.Send(this, MessageKey.PRODUCT_SELECTED, product);
                await CoreMethods.PopViewModel();
            }
            // The result is set whether or not a product was selected, so the command always
            // completes.
            tcs.SetResult(true);
        }

        /// <summary>
        /// The new-product form (shown when AllowAddProductInsideEditIntervention).
        /// </summary>
        private async void CreateNewProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<Products.NewProductViewModel>();
            tcs.SetResult(true);
        }

        private async void Cancel(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PopViewModel();
            // The result is set only after the pop has finished.
            tcs.SetResult(true);
        }
    }
}
