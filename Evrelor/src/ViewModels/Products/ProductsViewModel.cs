using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.ViewModels.Products
{
    /// <summary>
    /// The products list (menu id 11): the user's products from the local database by name, a
    /// page at a time as the list scrolls, or every product whose code or name holds the search
    /// text. A tapped row opens the product, the round button a new one; the sync button fetches
    /// the server's changes and sends the products saved here.
    /// </summary>
    public class ProductsViewModel : BaseViewModel
    {
        /// <summary>
        /// Rows read at a time, as in the product look-up.
        /// </summary>
        private const int PageSize = 20;

        private readonly IProductService productService;

        /// <summary>
        /// The unfiltered list's last page was full, so another may follow.
        /// </summary>
        private bool canLoadMore;

        private string textProducts = Settings.Terminology.GetProductName;
        public string TextProducts
        {
            get => textProducts;
            set => SetProperty(ref textProducts, value);
        }

        private string searchText = "";
        public string SearchText
        {
            get => searchText;
            set => SetProperty(ref searchText, value);
        }

        private string searchHintInputProduct = Settings.Terminology.GetTitleSearchProduct;
        public string SearchHintInputProduct
        {
            get => searchHintInputProduct;
            set => SetProperty(ref searchHintInputProduct, value);
        }

        private ObservableCollection<Product> listProduct = new ObservableCollection<Product>();
        public ObservableCollection<Product> ListProduct
        {
            get => listProduct;
            set => SetProperty(ref listProduct, value);
        }

        public ICommand GetSyncCommand { get; set; }
        public ICommand SearchProductCommand { get; set; }
        public ICommand EditProductCommand { get; set; }
        public ICommand LoadMoreProductCommand { get; set; }
        public ICommand AddProductCommand { get; set; }

        public ProductsViewModel(IProductService productService)
        {
            this.productService = productService;
            GetSyncCommand = new Command(GetSync);
            SearchProductCommand = new Command<string>(SearchProduct);
            EditProductCommand = new AwaitCommand<Product>(EditProduct);
            LoadMoreProductCommand = new Command(LoadMoreProduct);
            AddProductCommand = new AwaitCommand(AddProduct);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            RegisterMessagingCenter<Services.SyncDataService>(this, SETTINGS_CHANGED, sender =>
            {
                TextProducts = Settings.Terminology.GetProductName;
                SearchHintInputProduct = Settings.Terminology.GetTitleSearchProduct;
            });
            RegisterMessagingCenter<NewProductViewModel>(this, PRODUCT_CHANGED, sender => GetProducts());
            RegisterMessagingCenter<ProductDetailViewModel>(this, PRODUCT_CHANGED, sender => GetProducts());
            GetProducts();
        }

        private void GetSync(object sender)
        {
            syncService.SyncFromServer(syncType: Common.SyncType.Product,
                onSyncComplete: GetProducts,
                onErrorHandler: null);
        }

        /// <summary>
        /// The search bar's new text; the list starts again with it.
        /// </summary>
        private void SearchProduct(string text)
        {
            SearchText = text;
            GetProducts();
        }

        /// <summary>
        /// The first page, or every match of the search text.
        /// </summary>
        private void GetProducts()
        {
            canLoadMore = string.IsNullOrWhiteSpace(SearchText);
            ListProduct = (canLoadMore
                ? productService.GetProducts(CurrentUser.Id, 0, PageSize)
                : productService.SearchProduct(CurrentUser.Id, SearchText.Trim())).Result.ToObservableCollection();
            canLoadMore = canLoadMore && ListProduct.Count == PageSize;
        }

        /// <summary>
        /// The next page of the unfiltered list, until one comes back short.
        /// </summary>
        private void LoadMoreProduct(object sender)
        {
            if (!canLoadMore)
            {
                return;
            }
            var page = productService.GetProducts(CurrentUser.Id, ListProduct.Count, PageSize).Result;
            canLoadMore = page.Count == PageSize;
            foreach (var product in page)
            {
                ListProduct.Add(product);
            }
        }

        private async void EditProduct(Product sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<ProductDetailViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_PRODUCT, sender } });
            tcs.SetResult(true);
        }

        private async void AddProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewProductViewModel>();
            tcs.SetResult(true);
        }
    }
}
