/*
 * Reads products from the local database for one user, with optional paging and a case-insensitive
 * code or name search. Both queries keep only active products, and only when the user holds at
 * least one of the three product-read permissions; no server call is made.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.Constants;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using Evrelor.Models.SetSync;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    public class ProductService : BaseService, IProductService
    {
        public Task<List<Product>> GetProducts(int userId, int offset = 0, int limit = 0)
        {
            // The ternary covers the whole condition, so a product is kept only if it belongs to
            // the user, has a non-blank name, at least one read permission is set, and IsActif is
            // 1.
            List<Product> products = App.LocalDb.Table<Product>().ToList().FindAll(pr => pr.UserId == userId && !string.IsNullOrWhiteSpace(pr.Nom) && (AppSettings.UserCanReadAllProduct || AppSettings.UserCanReadCreatedProduct || AppSettings.UserCanReadAssignedProduct) ? pr.IsActif == 1 : false).OrderBy(p => p.Nom).ToList();

            // Zero or negative values mean no skipping and no limit; for example 25 matching
            // products with offset 20 and limit 10 give the last 5.
            if (offset > 0)
            {
                products = products.Skip(offset).ToList();
            }

            if (limit > 0)
            {
                products = products.Take(limit).ToList();
            }
            return Task.FromResult(products);
        }

        public Task<List<Product>> SearchProduct(int userId, string searchKey, int limit = 0)
        {
            // A product matches when its code contains the key or its name matches through
            // UnSignContains, both compared in lower case; searchKey must not be null, and results
            // are sorted by code, not by name.
            List<Product> products = App.LocalDb.Table<Product>().ToList()
                                        .FindAll(pr => pr.UserId == userId
                                                    && (!string.IsNullOrWhiteSpace(pr.Code) && pr.Code.ToLower().Contains(searchKey.ToLower())
                                                        || (!string.IsNullOrWhiteSpace(pr.Nom) && pr.Nom.ToLower().UnSignContains(searchKey.ToLower())))
                                                    && (AppSettings.UserCanReadAllProduct || AppSettings.UserCanReadCreatedProduct || AppSettings.UserCanReadAssignedProduct) ? pr.IsActif == 1 : false)
                                        .OrderBy(p => p.Code).ToList();

            if (limit > 0)
            {
                products = products.Take(limit).ToList();
            }
            return Task.FromResult(products);
        }
    }
}
