/*
 * Downloads custom field values for interventions from the server page by page and writes them to
 * the local database. SyncFromServer resets the counters and flags, then loopSync asks for ten
 * pages at once through buildSyncTask. Each page with data goes through ProcessData and DoSync,
 * which turn "unl" entries into UniteLink rows. Those rows are queued in the shared insert and
 * update lists and written in bulk after each batch. Batches go on until a page comes back empty
 * or repeated, and a run that succeeds advances the stored last-sync stamp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    public class SyncCustomFieldValueInterventionService : BaseService, ISyncCustomFieldValueInterventionService
    {
        /// <summary>
        /// Start of the current run, used only to measure elapsed seconds for the first-sync
        /// report.
        /// </summary>
        DateTime timeStart;
        int totalRowInserted = 0;
        int totalRowUpdated = 0;
        /// <summary>
        /// Set true at the start of each run and cleared by any page that is empty or identical to
        /// the previous one; loopSync reads it only after a whole batch has finished.
        /// </summary>
        bool NeedToSync = false;
        /// <summary>
        /// Body of the last page processed; a page equal to it counts as the end of data, and it is
        /// not reset between runs.
        /// </summary>
        string oldResponse;
        readonly object syncLock = new object();
        /// <summary>
        /// Rows gathered by the InsertOrUpdate methods during one batch, written by loopSync in one
        /// call per list and then cleared.
        /// </summary>
        List<object> updateObjects = new List<object>();
        List<object> insertObjects = new List<object>();
        const int BATCH_SIZE = 10;
        /// <summary>
        /// True when an earlier sync stamp exists; only then are incoming records matched against
        /// local rows by ServerId before being inserted.
        /// </summary>
        bool isSecondSync;
        bool syncFailed;
        /// <summary>
        /// Fetches one page using the stored last-sync stamp and processes it, returning true when
        /// the page held data; an empty body, "[]", a "No result" answer or a repeat of the
        /// previous body returns false and stops further batches.
        /// </summary>
        private async Task<bool> buildSyncTask(int currentPage, int method)
        {
            // WARNING The call to server is now filtered by field : intervention
            var response = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_CUSTOM_FIELD_VALUE(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncCustomFieldValueIntervention, currentPage, "intervention"));
            if (!string.IsNullOrWhiteSpace(response) && !response.Equals("[]") && !response.Contains("SUCCESS\":\"No result") && !response.Equals("{\"SUCCESS\":\"No result\"}") && !response.Equals(oldResponse))
            {
                StorageHelper.SaveLogToDevice("get-Custom field values response:" + response);
                oldResponse = response;
                // Pages of a batch complete concurrently, so parsing and appending to the shared
                // lists is done by one page at a time.
                lock (syncLock)
                {
                    ProcessData(response);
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
        /// Requests pages page to page+9 concurrently (1–10, then 11–20, and so on). The batch is
        /// saved before NeedToSync is checked, so rows from the batch holding the last page are
        /// still written.
        /// </summary>
        private async Task loopSync(int page, int method)
        {
            var tasks = new List<Task>();
            // Emptied before the requests start: a fast answer may already be filling them.
            updateObjects.Clear();
            insertObjects.Clear();
            for (int i = page; i < page + BATCH_SIZE; i++)
            {
                tasks.Add(buildSyncTask(i, method));
            }
            await Task.WhenAll(tasks.ToArray());
            if (updateObjects.Count > 0)
            {
                App.LocalDb.UpdateAll(updateObjects, true);
            }
            if (insertObjects.Count > 0)
            {
                // The OR REPLACE conflict clause makes a row that collides with an existing key
                // replace it instead of failing the insert.
                App.LocalDb.InsertAll(insertObjects, "OR REPLACE", true);
            }
            updateObjects.Clear();
            insertObjects.Clear();
            if (NeedToSync)
            {
                await loopSync(page + BATCH_SIZE, method);
            }

        }

        /// <summary>
        /// Returns false when any page failed during processing and leaves the stamp unchanged, so
        /// the next run asks for the same range again; otherwise it advances the stamp and returns
        /// true.
        /// </summary>
        public async Task<bool> SyncFromServer(int method)
        {
            timeStart = DateTime.Now;
            totalRowInserted = 0;
            totalRowUpdated = 0;
            // Captured before the run because SetLastSyncCustomFieldValue overwrites the setting;
            // "0" marks a first sync.
            var lastSync = Settings.LastSyncCustomFieldValueIntervention;
            isSecondSync = !Settings.LastSyncCustomFieldValueIntervention.Equals("0");
            NeedToSync = true;
            syncFailed = false;
            await loopSync(1, method);
            if (syncFailed)
            {
                return false;
            }

            SetLastSyncCustomFieldValue();
            if (lastSync.Equals("0"))
            {
                // Only a first sync reports its inserted row count and its duration in seconds.
                Settings.SendSyncTime("Custom field value", totalRowInserted, (DateTime.Now.Subtract(timeStart).TotalSeconds));
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Parses the body into lists keyed by name and ignores a null parse result. DoSync
        /// contains no await, so it runs to the end before this returns, and its failure is seen
        /// only through syncFailed.
        /// </summary>
        private void ProcessData(string response)
        {
            var data = SyncData.FromJson(response);
            if (null != data)
            {
                DoSync(data);
            }
        }

        /// <summary>
        /// Stores the current time as Unix seconds in Settings. It also copies the value into the
        /// matching Setting row for the current user when that row exists; otherwise only Settings
        /// changes.
        /// </summary>
        void SetLastSyncCustomFieldValue()
        {
            Settings.LastSyncCustomFieldValueIntervention = ((long)DateTime.Now.AddHours(0).ToUnixTimestamp()).ToString();
            var lastSyncObj = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_CUSTOMFIELD_VALUE_INTERVENTION") && se.UserId == Settings.CurrentUser.Id);
            if (null != lastSyncObj)
            {
                lastSyncObj.Value = Settings.LastSyncCustomFieldValueIntervention.ToString();
                App.LocalDb.Update(lastSyncObj);
            }
        }

        private async Task<bool> DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                foreach (KeyValuePair<string, List<SyncData>> syncData in syncDatas)
                {
                    foreach (SyncData sync in syncData.Value)
                    {
                        if (null != sync && null != sync.V)
                        {
                            var objectType = sync.I;
                            switch (objectType)
                            {
                                case "unl":
                                    InsertOrUpdateUniteLink(sync.V);
                                    break;
                            }
                        }
                    }

                    MessagingCenter.Send<ISyncService, string>(this, MessageKey.DOWNLOAD_UPDATED, "UNITE");
                }
                return true;
            }
            catch (Exception ex)
            {
                App.LocalDb.Rollback();
                syncFailed = true;
                totalRowInserted = 0;
                StorageHelper.SaveLogToDevice("CRASH get-Custom field values when process ata:" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Round-trips the dictionary through JSON to get a typed UniteResponse and drops a null
        /// result or ServerId 0. On a repeat sync, an existing Unite with the same ServerId is
        /// updated and queued for update; otherwise a new row for the current user is queued for
        /// insert. Errors are rethrown wrapped, which DoSync turns into a failed run.
        /// </summary>
        private void InsertOrUpdateUnite(Dictionary<string, object> data)
        {
            try
            {
                var serializeUnite = JsonConvert.SerializeObject(data);
                var jsonUnite = JsonConvert.DeserializeObject<UniteResponse>(serializeUnite, App.DefaultDeserializeSettings);
                if (null != jsonUnite && jsonUnite.ServerId != 0)
                {
                    if (isSecondSync)
                    {
                        var exist = App.LocalDb.Table<Unite>().FirstOrDefault(adr => adr.ServerId == jsonUnite.ServerId);
                        if (null != exist)
                        {
                            exist.UpdateFromResponse(jsonUnite);
                            exist.UserId = CurrentUser.Id;
                            updateObjects.Add(exist);
                            totalRowUpdated++;
                            // Returning here keeps an updated record out of the insert list.
                            return;
                        }
                    }
                    insertObjects.Add(new Unite(jsonUnite) { UserId = CurrentUser.Id });
                    totalRowInserted++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize Unite failed: " + ex);
            }
        }

        /// <summary>
        /// Same flow as InsertOrUpdateUnite, applied to UniteItem rows.
        /// </summary>
        private void InsertOrUpdateUniteItem(Dictionary<string, object> data)
        {
            try
            {
                var serializeUnite = JsonConvert.SerializeObject(data);
                var jsonUnite = JsonConvert.DeserializeObject<UniteItemResponse>(serializeUnite, App.DefaultDeserializeSettings);
                if (null != jsonUnite && jsonUnite.ServerId != 0)
                {
                    if (isSecondSync)
                    {
                        var exist = App.LocalDb.Table<UniteItem>().FirstOrDefault(adr => adr.ServerId == jsonUnite.ServerId);
                        if (null != exist)
                        {
                            exist.UpdateFromResponse(jsonUnite);
                            exist.UserId = CurrentUser.Id;
                            updateObjects.Add(exist);
                            totalRowUpdated++;
                            return;
                        }
                    }
                    insertObjects.Add(new UniteItem(jsonUnite) { UserId = CurrentUser.Id });
                    totalRowInserted++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize UniteItem failed: " + ex);
            }
        }

        /// <summary>
        /// Same flow for UniteLink rows; this is the handler DoSync calls for "unl" entries.
        /// </summary>
        private void InsertOrUpdateUniteLink(Dictionary<string, object> data)
        {
            try
            {
                var serializeUnite = JsonConvert.SerializeObject(data);
                var jsonUnite = JsonConvert.DeserializeObject<UniteLinkResponse>(serializeUnite, App.DefaultDeserializeSettings);
                if (null != jsonUnite && jsonUnite.ServerId != 0)
                {
                    if (isSecondSync)
                    {
                        var exist = App.LocalDb.Table<UniteLink>().FirstOrDefault(adr => adr.ServerId == jsonUnite.ServerId);
                        if (null != exist)
                        {
                            exist.UpdateFromResponse(jsonUnite);
                            exist.UserId = CurrentUser.Id;
                            updateObjects.Add(exist);
                            totalRowUpdated++;
                            return;
                        }
                    }
                    insertObjects.Add(new UniteLink(jsonUnite) { UserId = CurrentUser.Id });
                    totalRowInserted++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize UniteLink failed: " + ex);
            }
        }
    }
}
