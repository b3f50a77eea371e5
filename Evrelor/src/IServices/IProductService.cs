/*
 * Read-only contract for one user's products: a paged list whose offset and limit default to 0,
 * and a capped search.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;

namespace Evrelor.IServices
{
    public interface IProductService
    {
        Task<List<Product>> GetProducts(int userId, int offset = 0, int limit = 0);

        Task<List<Product>> SearchProduct(int userId, string searchKey, int limit = 0);
    }
}
