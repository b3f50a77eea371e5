/*
 * Downloads ratings from the server in batches of ten page requests sent at once. Each page's rows
 * become queued inserts or updates of local Ratings rows, and each batch is written to the local
 * database before the next batch is requested. SyncFromServer drives the run: after a prior sync
 * it first pushes locally flagged ratings through SyncToServer, then calls loopSync. The page
 * requests in loopSync share the two queue lists under syncLock. A page that comes back empty, "no
 * result" or identical to the previous body stops further batches through NeedToSync, and the
 * last-sync timestamp is saved only when no page failed to process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.Services
{
    public class SyncRatingsService : BaseService, ISyncRatingsService
    {
        /// <summary>
        /// Guards the queue lists and counters, because the ten page requests of a batch can finish
        /// in any order and each one feeds ProcessData.
        /// </summary>
        private readonly object syncLock = new object();
        /// <summary>
        /// Rows queued by InsertOrUpdateRatings for the current batch; loopSync writes them to the
        /// database and empties them.
        /// </summary>
        private List<object> updateObjects = new List<object>();
        private List<object> insertObjects = new List<object>();
        private DateTime timeStart;
        private int totalRowInserted;
        private int totalRowUpdated;
        private bool NeedToSync;
        /// <summary>
        /// Body of the last page processed; a page equal to it is treated as the end of the data,
        /// so the same rows are not queued a second time.
        /// </summary>
        private string oldResponse;
        /// <summary>
        /// True when a previous sync exists, so incoming rows are first looked up by ServerId and
        /// updated instead of inserted.
        /// </summary>
        private bool isSecondSync;
        /// <summary>
        /// Set by DoSync on a processing error and checked by SyncFromServer, which then skips
        /// saving the timestamp.
        /// </summary>
        private bool syncFailed;
        private const int BATCH_SIZE = 10;

        /// <summary>
        /// Fetches one page of ratings changed since LastSyncRatings and queues its rows, returning
        /// true if the page held new data. An empty, "[]", no-result or repeated body clears
        /// NeedToSync, so the current batch still finishes but no further batch starts.
        /// </summary>
        private async Task<bool> buildSyncTask(int currentPage, int method)
        {
            var result = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_RATINGS(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncRatings, currentPage));
            if (!string.IsNullOrWhiteSpace(result) && !result.Equals("[]") && !result.Contains("SUCCESS\":\"No result") && !result.Equals("{\"SUCCESS\":\"No result\"}") && !result.Equals(oldResponse))
            {
                StorageHelper.SaveLogToDevice("get-ratings response:" + result);
                oldResponse = result;
                lock (syncLock)
                {
                    // DoSync contains no await, so it runs to completion inside the lock and only
                    // one page at a time changes the shared lists and counters.
                    ProcessData(result);
                }
                return true;
            }
            else
            {
                NeedToSync = false;
                return false;
            }
        }

        /// <summary>
        /// Example: loopSync(0, m) requests pages 0 to 9 at once; if all return data, it writes
        /// them and recurses with pages 10 to 19, and so on until some page clears NeedToSync.
        /// </summary>
        private async Task loopSync(int page, int method)
        {
            var listTasks = new List<Task>();
            // Emptied before the requests start: a fast answer may already be filling them.
            updateObjects.Clear();
            insertObjects.Clear();
            for (var i = page; i < page + BATCH_SIZE; i++)
            {
                listTasks.Add(buildSyncTask(i, method));
            }
            await Task.WhenAll(listTasks.ToArray());

            // Updates are written before inserts; inserts use OR REPLACE, so a row whose primary
            // key already exists is overwritten rather than failing.
            if (updateObjects.Count > 0)
            {
                App.LocalDb.UpdateAll(updateObjects, true);
            }
            if (insertObjects.Count > 0)
            {
                App.LocalDb.InsertAll(insertObjects, "OR REPLACE", true);
            }

            updateObjects.Clear();
            insertObjects.Clear();
            // Each further batch of ten pages adds one level of recursion.
            if (NeedToSync)
            {
                await loopSync(page + BATCH_SIZE, method);
            }
        }

        public async Task<bool> SyncFromServer(int method)
        {
            timeStart = DateTime.Now;
            totalRowInserted = 0;
            totalRowUpdated = 0;

            // "0" means no sync has happened yet; in that case there is nothing to push and every
            // downloaded row is inserted.
            if (!Settings.LastSyncRatings.Equals("0"))
            {
                await SyncToServer(method);
            }

            // Read after SyncToServer, which does not change LastSyncRatings.
            isSecondSync = !Settings.LastSyncRatings.Equals("0");
            NeedToSync = true;
            syncFailed = false;
            await loopSync(0, method);
            // On failure LastSyncRatings is left unchanged, so the next run asks again for the
            // same changes.
            if (syncFailed)
            {
                return false;
            }
            SetLastSyncRatings();
            return await Task.FromResult(true);
        }

        private void ProcessData(string response)
        {
            var result = SyncData.FromJson(response);
            if (result != null)
            {
                DoSync(result);
            }
        }

        private void SetLastSyncRatings()
        {
            // Only the first full download reports its inserted row count and elapsed seconds.
            if (Settings.LastSyncRatings.Equals("0"))
            {
                Settings.SendSyncTime("Ratings", totalRowInserted, (DateTime.Now.Subtract(timeStart)).TotalSeconds);
            }

            // Stores the current time as Unix seconds; the next download asks the server for
            // changes after this moment.
            Settings.LastSyncRatings = ((long)DateTime.Now.AddHours(0).ToUnixTimestamp()).ToString();
            
            // The matching Setting row, if there is one, gets the same value so the stored setting
            // agrees with Settings; when no such row exists only Settings changes.
            var currentSetting = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_RATINGS")   && se.UserId == Settings.CurrentUser.Id);
            if (currentSetting != null)
            {
                currentSetting.Value = Settings.LastSyncRatings;
                App.LocalDb.Update(currentSetting);
            }
        }

        /// <summary>
        /// Walks every entry of the parsed payload and hands items tagged "is" that carry a value
        /// to InsertOrUpdateRatings; other tags are skipped. A DOWNLOAD_UPDATED message with
        /// "RATING" is sent once per entry.
        /// </summary>
        private async Task<bool> DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                foreach (var item in syncDatas)
                {
                    foreach (var data in item.Value)
                    {
                        if (data != null && data.V != null)
                        {
                            switch (data.I)
                            {
                                case "is":	
									InsertOrUpdateRatings(data.V);	
									break;
                                default: break;
                            }
                        }
                    }
                    MessagingCenter.Send<ISyncService, string>(this, DOWNLOAD_UPDATED, "RATING");

                }

                return true;
            }
            catch (Exception ep)
            {
                // Any exception, including those rethrown by InsertOrUpdateRatings, rolls back,
                // marks the run failed and resets the inserted count, so SyncFromServer returns
                // false.
                App.LocalDb.Rollback();
                syncFailed = true;
                totalRowInserted = 0;
                StorageHelper.SaveLogToDevice("CRASH get-ratings when process ata:" + ep.StackTrace);
                return false;
            }
        }

        private void InsertOrUpdateRatings(Dictionary<string, object> data)
        {
            try
            {
                // Round-trips the loosely typed dictionary through JSON to obtain a typed
                // RatingsResponse using the app's deserializer settings.
                var response = JsonConvert.DeserializeObject<RatingsResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                // Rows without a server id are dropped.
                if (response == null || response.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    // Example: an incoming ServerId 42 that already exists locally is refreshed in
                    // place and queued as an update; an unknown 42 falls through to a new insert.
                    var iv = App.LocalDb.Table<Ratings>().FirstOrDefault(r => r.ServerId == response.ServerId);
                    if (iv != null)
                    {
                        iv.UpdateFromResponse(response);
                        iv.UserId = CurrentUser.Id;
                        updateObjects.Add(iv);
                        totalRowUpdated++;
                        return;
                    }
                }

                
                var tmp = new Ratings(response){ UserId = CurrentUser.Id };
                    insertObjects.Add(tmp);
                    totalRowInserted++;
            }
            catch (Exception e)
            {
                throw new Exception("Insert Ratings failed: " + e);
            }
        }
        
        /// <summary>
        /// Sends every local rating of the current user flagged IsToSync and clears the flag on
        /// those the server acknowledged. With nothing flagged it returns true without a request.
        /// It also returns true when the request fails, and then the flags stay set so the rows are
        /// sent again next time.
        /// </summary>
        public async Task<bool> SyncToServer(int method)
        {
            var Ratings = App.LocalDb.Table<Ratings>()
               .Where(inv => inv.UserId == CurrentUser.Id && inv.IsToSync == true)
               .ToArray();

            JObject @params = new JObject();
            if (Ratings.Length > 0)
            {
                // The serialized ratings are trimmed by RemoveEmptyChildren using the first
                // rating's PropertyIgnore list.
                @params.Add(new JProperty("ratings", JArray.FromObject(Ratings).RemoveEmptyChildren(Ratings.FirstOrDefault()?.PropertyIgnore)));                
            }
            if (@params.Count > 0)
            {
                @params.Add(new JProperty("api_version", ApiURI.API_MOBILE_TO_SERVER_RATINGS_VERSION));
                @params.Add(new JProperty("appVersion", ApiURI.APP_VERSION));
            }
            else { return await Task.FromResult(true); }

            var response = await restClient.PostAsync<JObject>(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_RATINGS(CurrentUserName, Settings.CurrentPassword, method), @params);
            var result = await response.Content.ReadAsStringAsync();

            StorageHelper.SaveLogToDevice("set-ratings content:" + @params.ToString());
            StorageHelper.SaveLogToDevice("set-ratings response:" + result);

            if (response.IsSuccessStatusCode)
            {
                Models.SetSync.SetSyncRatingsResponse syncs = JsonConvert.DeserializeObject<Models.SetSync.SetSyncRatingsResponse>(result, App.DefaultDeserializeSettings);
                if (syncs != null && syncs.Success.Equals("OK"))
                {
                    foreach (var ra in Ratings)
                    {
                        // A reply entry matches a local rating either by a positive equal ServerId
                        // or by its AppId parsed as a Guid equal to the local Id.
                        Models.SetSync.RatingsResponse sync = syncs.ListRatings.FirstOrDefault(a => (a.ServerId > 0 && a.ServerId == ra.ServerId) || (Guid.TryParse(a.AppId, out Guid tmp) && ra.Id == tmp));
                        if (sync != null && sync.ServerId > 0)
                        {
                            // Rather than updating in place, the row is deleted and a copy is
                            // inserted carrying the server's id and code.
                            var ra2Copy = ra.DeepCopy();
                            App.LocalDb.Delete(ra);
                            // Update new serverId
                            ra2Copy.ServerId = sync.ServerId;
                            ra2Copy.CodeId = sync.Code;
                            ra2Copy.IsToSync = false;
                            App.LocalDb.Insert(ra2Copy);
                        }
                        else
                        {
                            // Without a positive server id in the reply, only the flag is cleared.
                            ra.IsToSync = false;
                            App.LocalDb.Update(ra);
                        }
                    }
                }
            }
            return await Task.FromResult(true);
        }

    }
}
