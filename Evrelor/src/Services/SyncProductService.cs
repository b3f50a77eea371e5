/*
 * Uploads the signed-in user's flagged products, then pulls the server's product changes into the
 * local database. SyncFromServer records a start time, calls SyncToServer unless the marker
 * Settings.LastSyncProduct is "0", then downloads and passes the rows to DoSync. DoSync queues
 * updates and inserts through InsertOrUpdateProduct and writes them in two batches. On a first
 * sync, SetLastSyncProduct reports how many rows were inserted and how long it took, then moves
 * the marker to now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using Evrelor.Models.SetSync;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.Services
{
    /// <summary>
    /// The product catalogue both ways: the user's flagged products go to set-products and get
    /// their server id and number, then get-products brings the server's products ("pro"),
    /// changed since Settings.LastSyncProduct (all of them the first time).
    /// </summary>
    public class SyncProductService : BaseService, ISyncProductService
    {
        /// <summary>
        /// Shared by DoSync and InsertOrUpdateProduct for one run. The finally block of DoSync
        /// empties both lists, whatever the outcome.
        /// </summary>
        private readonly List<object> updateObjects = new List<object>();
        private readonly List<object> insertObjects = new List<object>();
        /// <summary>
        /// Both are reset at the start of SyncFromServer and read by SetLastSyncProduct, which
        /// reports the first sync's size and duration.
        /// </summary>
        private DateTime timeStart;
        private int totalRowInserted;

        public async Task<bool> SyncFromServer(int method)
        {
            timeStart = DateTime.Now;
            totalRowInserted = 0;

            // On a first sync nothing is uploaded, and flagged products stay flagged until a later
            // one.
            if (!Settings.LastSyncProduct.Equals("0"))
            {
                await SyncToServer(method);
            }

            var result = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_PRODUCT(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncProduct));
            // An empty body or "[]" skips DoSync but still moves the marker forward.
            if (!string.IsNullOrWhiteSpace(result) && !result.Equals("[]"))
            {
                StorageHelper.SaveLogToDevice("get-products response:" + result);
                // The marker moves only past products that were stored.
                if (!DoSync(SyncData.FromJson(result)))
                {
                    return false;
                }
            }
            SetLastSyncProduct();
            return true;
        }

        private void SetLastSyncProduct()
        {
            // Reported only while the marker is still "0", that is, after a first sync. For
            // example, 1500 queued inserts over 42.5 seconds send ("Product", 1500, 42.5).
            if (Settings.LastSyncProduct.Equals("0"))
            {
                Settings.SendSyncTime("Product", totalRowInserted, DateTime.Now.Subtract(timeStart).TotalSeconds);
            }

            Settings.LastSyncProduct = ((long)DateTime.Now.ToUnixTimestamp()).ToString();

            // The marker is copied only into an existing APP_LAST_SYNCHRO_PRODUCT row of the user;
            // no row is created.
            var currentSetting = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_PRODUCT") && se.UserId == Settings.CurrentUser.Id);
            if (currentSetting != null)
            {
                currentSetting.Value = Settings.LastSyncProduct;
                App.LocalDb.Update(currentSetting);
            }
        }

        /// <summary>
        /// All groups are flattened, so DOWNLOAD_UPDATED is sent once per call, before the writes.
        /// Empty lists skip their batch call. On an exception the transaction is rolled back and
        /// the insert count reset, and false stops the marker from moving.
        /// </summary>
        private bool DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                // Computed before SetLastSyncProduct can change the marker. Its value decides
                // whether the local table is searched at all.
                var isSecondSync = !Settings.LastSyncProduct.Equals("0");
                foreach (var data in syncDatas.SelectMany(item => item.Value).Where(data => data?.V != null && data.I == "pro"))
                {
                    InsertOrUpdateProduct(data.V, isSecondSync);
                }
                MessagingCenter.Send<ISyncService, string>(this, DOWNLOAD_UPDATED, "PRODUCT");

                if (updateObjects.Count > 0)
                {
                    App.LocalDb.UpdateAll(updateObjects, true);
                }
                if (insertObjects.Count > 0)
                {
                    // "OR REPLACE" turns an insert that hits an existing key into a replacement of
                    // that row.
                    App.LocalDb.InsertAll(insertObjects, "OR REPLACE", true);
                }
                return true;
            }
            catch (Exception ep)
            {
                App.LocalDb.Rollback();
                totalRowInserted = 0;
                StorageHelper.SaveLogToDevice("CRASH get-products when process data:" + ep.StackTrace);
                return false;
            }
            finally
            {
                updateObjects.Clear();
                insertObjects.Clear();
            }
        }

        /// <summary>
        /// Queues a server product: an update of the row with its server id after the first sync,
        /// else an insert; either way the signed-in user's.
        /// </summary>
        private void InsertOrUpdateProduct(Dictionary<string, object> data, bool isSecondSync)
        {
            var response = JsonConvert.DeserializeObject<ProductResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
            if (response == null || response.ServerId == 0)
            {
                return;
            }

            // Matched by ServerId alone, across all users; a matched row is reassigned to the
            // current user.
            var product = isSecondSync ? App.LocalDb.Table<Product>().FirstOrDefault(p => p.ServerId == response.ServerId) : null;
            if (product == null)
            {
                insertObjects.Add(new Product(response) { UserId = CurrentUser.Id });
                // Only inserts are counted, so the first-sync report leaves updates out.
                totalRowInserted++;
                return;
            }
            product.UpdateFromResponse(response);
            product.UserId = CurrentUser.Id;
            updateObjects.Add(product);
        }

        /// <summary>
        /// Posts the user's flagged products (new, edited or deleted); each answered one gets its
        /// server id and number. Every posted product is then unflagged, unless the server
        /// refused the post: then they go with the next sync.
        /// </summary>
        public async Task<bool> SyncToServer(int method)
        {
            var userId = CurrentUser.Id;
            var products = App.LocalDb.Table<Product>().Where(p => p.UserId == userId && p.IsToSync).ToArray();
            if (products.Length == 0)
            {
                return true;
            }

            // The ignore list of the first product is applied to every product. The array is known
            // to be non-empty at this point.
            var @params = new JObject
            {
                new JProperty("products", JArray.FromObject(products).RemoveEmptyChildren(products[0].PropertyIgnore)),
                new JProperty("api_version", ApiURI.API_MOBILE_TO_SERVER_PRODUCT_VERSION),
                new JProperty("appVersion", ApiURI.APP_VERSION)
            };
            var response = await restClient.PostAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_PRODUCT(CurrentUserName, Settings.CurrentPassword, method), @params);
            var result = await response.Content.ReadAsStringAsync();
            StorageHelper.SaveLogToDevice("set-products response:" + result);

            // A failing status, an unreadable reply or a Success other than "OK" returns false
            // with every product still flagged.
            var syncs = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<SetSyncProductResponse>(result, App.DefaultDeserializeSettings) : null;
            if (syncs == null || syncs.Success != "OK")
            {
                return false;
            }
            foreach (var product in products)
            {
                // A product is found by its ServerId if the reply has one above 0, else by its
                // Guid in AppId.
                var sync = syncs.ListProducts.FirstOrDefault(a => (a.ServerId > 0 && a.ServerId == product.ServerId) || (Guid.TryParse(a.AppId, out var appId) && product.Id == appId));
                // A reply row with ServerId 0 changes nothing. Code is assigned as it comes, with
                // no parsing.
                if (sync != null && sync.ServerId > 0)
                {
                    product.ServerId = sync.ServerId;
                    product.CodeId = sync.Code;
                }
                // Unflagged even when no reply row matched, so such a product is not posted again
                // unless flagged anew.
                product.IsToSync = false;
                App.LocalDb.Update(product);
            }
            return true;
        }
    }
}
