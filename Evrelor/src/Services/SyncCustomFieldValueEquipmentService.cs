/*
 * Downloads equipment custom field values page by page and mirrors them into the local database.
 * SyncFromServer starts loopSync at page 1, and each round requests ten consecutive pages
 * concurrently through buildSyncTask. Each non-empty page is parsed under a lock, so DoSync and
 * the InsertOrUpdate methods fill the shared lists and counters one page at a time. After a round,
 * loopSync writes the lists in bulk and recurses to the next ten pages while NeedToSync stays
 * true. The stored timestamp advances only if no page set syncFailed.
 */
using Newtonsoft.Json;

using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.Models.Response;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.IServices;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    public class SyncCustomFieldValueEquipmentService : BaseService, ISyncCustomFieldValueEquipmentService, ISyncService
    {
        /// <summary>
        /// Shared by every page of the current round; loopSync clears them before the requests
        /// start and after the batch write.
        /// </summary>
        List<object> updateObjects = new List<object>();
        List<object> insertObjects = new List<object>();
        private DateTime timeStart;
        private int totalRowInserted = 0;
        private int totalRowUpdated = 0;
        /// <summary>
        /// Cleared by any page that comes back empty, as a "No result" message, or identical to the
        /// previous page; loopSync stops after the round in which that happens.
        /// </summary>
        private bool NeedToSync;
        /// <summary>
        /// Text of the last page processed; a page identical to it is treated as the end of the
        /// data.
        /// </summary>
        string oldResponse;
        /// <summary>
        /// Pages requested concurrently per round: round one asks for pages 1 to 10, round two for
        /// pages 11 to 20.
        /// </summary>
        private const int BATCH_SIZE = 10;
        private bool isSecondSync;
        /// <summary>
        /// Serialises page processing, because the requests of a round complete independently and
        /// all write the same lists, counters, oldResponse and NeedToSync.
        /// </summary>
        private readonly object syncLock = new object();
        private bool syncFailed;

        /// <summary>
        /// The request runs outside the lock so pages download in parallel; only the check and the
        /// processing are serialised. Because pages finish in any order, oldResponse holds
        /// whichever page was processed just before, not necessarily the previous page number.
        /// </summary>
        private async Task<bool> buildSyncTask(int currentPage, int method)
        {

            var response = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_CUSTOM_FIELD_VALUE(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncCustomFieldValueEquipment, currentPage, "equipment"));

            lock (syncLock)
            {
                if (!string.IsNullOrWhiteSpace(response) && !response.Equals("[]") && !response.Contains("SUCCESS\":\"No result") && !response.Equals("{\"SUCCESS\":\"No result\"}") && !response.Equals(oldResponse))
                {
                    StorageHelper.SaveLogToDevice("get-Custom field values response:" + response);
                    oldResponse = response;
                    ProcessData(response);
                    return true;
                }
                NeedToSync = false;
                return false;
            }
        }
        /// <summary>
        /// Rounds run one at a time, recursively, until a round contains a page that ends the data;
        /// every page in that round is still requested, and any page with data is still written.
        /// Example: if pages beyond 23 come back empty, rounds 1–10 and 11–20 run fully, and round
        /// 21–30 writes pages 21 to 23 and ends the loop.
        /// </summary>
        async Task loopSync(int page, int method)
        {
            List<Task> tasks = new List<Task>();
            // Emptied before the requests start: a fast answer may already be filling them.
            updateObjects.Clear();
            insertObjects.Clear();
            for (int i = page; i < page + BATCH_SIZE; i++)
            {
                tasks.Add(buildSyncTask(i, method));
            }
            

            // The writes below must wait for every page of the round, since each task processes
            // its page as it completes.
            await Task.WhenAll(tasks.ToArray());

            if (updateObjects.Count > 0)
            {
                App.LocalDb.UpdateAll(updateObjects, runInTransaction: true);
            }
            if (insertObjects.Count > 0)
            {
                App.LocalDb.InsertAll(insertObjects, "OR REPLACE", runInTransaction: true);
            }

            updateObjects.Clear();
            insertObjects.Clear();
            // NeedToSync is read only after all ten tasks have finished, so one empty page
            // anywhere in the round ends the loop.
            if (NeedToSync)
            {
                await loopSync(page + BATCH_SIZE, method);
            }
        }
        /// <summary>
        /// Returns true whenever it completes, even after a failed page; a failure only leaves the
        /// timestamp unchanged, so the next run fetches the same changes.
        /// </summary>
        public async Task<bool> SyncFromServer(int method)
        {
            timeStart = DateTime.Now;
            totalRowInserted = 0;
            totalRowUpdated = 0;
            // Captured before the timestamp can be overwritten, so the first-sync test at the end
            // still sees "0".
            string lastSync = Settings.LastSyncCustomFieldValueEquipment;
            isSecondSync = !Settings.LastSyncCustomFieldValueEquipment.Equals("0");
            NeedToSync = true;
            syncFailed = false;
            await loopSync(1, method);
            if (!syncFailed)
            {
                SetLastSyncCustomFieldValue();
            }

            // Unlike the timestamp update, this first-sync timing report is sent whether or not
            // syncFailed was set.
            if (lastSync.Equals("0"))
            {
                Settings.SendSyncTime("Custom field value", totalRowInserted, DateTime.Now.Subtract(timeStart).TotalSeconds);
            }

            return await Task.FromResult<bool>(true);
        }

        /// <summary>
        /// DoSync contains no await, so it finishes, handling its own errors, before this method
        /// returns inside the caller's lock; a response that parses to null is skipped.
        /// </summary>
        void ProcessData(string response)
        {
            var data = SyncData.FromJson(response);
            if (data != null)
            {
                DoSync(data);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Stores the current Unix time in Settings, and also in the current user's setting row if
        /// that row exists.
        /// </summary>
        void SetLastSyncCustomFieldValue()
        {
            Settings.LastSyncCustomFieldValueEquipment = ((long)DateTime.Now.AddHours(0).ToUnixTimestamp()).ToString();
            //update setting
            var setting = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_CUSTOMFIELD_VALUE_EQUIPMENT") && se.UserId == Settings.CurrentUser.Id);
            if (setting != null)
            {
                setting.Value = Settings.LastSyncCustomFieldValueEquipment.ToString();
                App.LocalDb.Update(setting);
            }
        }
        /// <summary>
        /// Handles only records tagged "unl", through InsertOrUpdateUniteLink; other tags and
        /// records with a null V are skipped. This method only queues entities, since loopSync does
        /// the writing and clearing per round.
        /// </summary>
        private async Task<bool> DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                foreach (var item in syncDatas)
                {
                    foreach (var syncData in item.Value)
                    {
                        if (syncData != null && syncData.V != null)
                        {
                            switch (syncData.I)
                            {
                                case "unl":
                                    InsertOrUpdateUniteLink(syncData.V);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // Sent once per top-level key of the page.
                    MessagingCenter.Send<ISyncService, string>(this, MessageKey.DOWNLOAD_UPDATED, "UNITE");
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failed record stops the rest of this page and marks the run failed. Entities
                // queued before the failure stay in the lists and are still written by loopSync,
                // but the timestamp is not advanced.
                App.LocalDb.Rollback();
                syncFailed = true;
                // The timing report is still sent after a failure, so zeroing the count here makes
                // it report no inserted rows up to this point.
                totalRowInserted = 0;
                StorageHelper.SaveLogToDevice("CRASH get-Custom field values when process ata:" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Binds the raw field dictionary to UniteResponse through a JSON round trip and drops
        /// records with ServerId 0. On a repeat sync, a local Unite with the same ServerId is
        /// updated and queued for update; otherwise a new Unite for the current user is queued for
        /// insert.
        /// </summary>
        private void InsertOrUpdateUnite(Dictionary<string, object> data)
        {
            try
            {
                var objResponse = JsonConvert.DeserializeObject<UniteResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
                if (objResponse == null || objResponse.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    Unite obj = App.LocalDb.Table<Unite>().FirstOrDefault(adr => adr.ServerId == objResponse.ServerId);
                    if (obj != null)
                    {
                        obj.UpdateFromResponse(objResponse);
                        obj.UserId = CurrentUser.Id;
                        updateObjects.Add(obj);
                        totalRowUpdated++;
                        return;
                    }
                }

                insertObjects.Add(new Unite(objResponse) { UserId = CurrentUser.Id });
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize Unite failed: " + ex);
            }
        }

        /// <summary>
        /// Same steps as InsertOrUpdateUnite, for UniteItem rows.
        /// </summary>
        private void InsertOrUpdateUniteItem(Dictionary<string, object> data)
        {
            try
            {
                var objResponse = JsonConvert.DeserializeObject<UniteItemResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
                if (objResponse == null || objResponse.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    UniteItem obj = App.LocalDb.Table<UniteItem>().FirstOrDefault(adr => adr.ServerId == objResponse.ServerId);
                    if (obj != null)
                    {
                        obj.UpdateFromResponse(objResponse);
                        obj.UserId = CurrentUser.Id;
                        updateObjects.Add(obj);
                        totalRowUpdated++;
                        return;
                    }
                }

                insertObjects.Add(new UniteItem(objResponse) { UserId = CurrentUser.Id });
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize UniteItem failed: " + ex);
            }
        }

        /// <summary>
        /// Same steps as InsertOrUpdateUnite, for UniteLink rows. With a stored timestamp of "0",
        /// every record is queued for insert without a lookup, so any conflict with an existing row
        /// is left to the OR REPLACE insert in loopSync.
        /// </summary>
        private void InsertOrUpdateUniteLink(Dictionary<string, object> data)
        {
            try
            {
                var objResponse = JsonConvert.DeserializeObject<UniteLinkResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
                if (objResponse == null || objResponse.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    UniteLink obj = App.LocalDb.Table<UniteLink>().FirstOrDefault(adr => adr.ServerId == objResponse.ServerId);
                    if (obj != null)
                    {
                        obj.UpdateFromResponse(objResponse);
                        obj.UserId = CurrentUser.Id;
                        updateObjects.Add(obj);
                        totalRowUpdated++;
                        return;
                    }
                }

                insertObjects.Add(new UniteLink(objResponse) { UserId = CurrentUser.Id });
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                // Wrapped so that DoSync's handler stops processing of this page and marks the run
                // failed.
                throw new Exception("Deserialize UniteLink failed: " + ex);
            }
        }
    }
}
