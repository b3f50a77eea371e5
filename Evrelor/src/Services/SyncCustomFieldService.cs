using Newtonsoft.Json;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    public class SyncCustomFieldService : BaseService, ISyncCustomFieldService, ISyncService
    {
        /// <summary>
        /// Entities queued by the InsertOrUpdate methods during one DoSync pass; DoSync clears both
        /// lists at its start and end so a pass never writes rows left from an earlier one.
        /// </summary>
        List<object> updateObjects = new List<object>();
        List<object> insertObjects = new List<object>();
        /// <summary>
        /// Start of the current run, used to report the duration of a first sync.
        /// </summary>
        private DateTime timeStart;
        private int totalRowInserted = 0;
        private int totalRowUpdated = 0;
        /// <summary>
        /// True when a previous sync timestamp exists; then each record is looked up by ServerId
        /// and updated in place rather than inserted.
        /// </summary>
        bool isSecondSync;
        /// <summary>
        /// Set by DoSync when processing throws; it keeps SetLastSyncCustomField from running, so
        /// the next run asks for the same changes again.
        /// </summary>
        private bool syncFailed;

        /// <summary>
        /// Fetches the custom fields changed since the stored timestamp and processes them before
        /// returning. It returns false, writing nothing, when the body is blank, an empty JSON
        /// array or a "No result" message.
        /// </summary>
        private async Task<bool> buildSyncTask(int method)
        {
            var response = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_CUSTOM_FIELD(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncCustomField));


            if (!string.IsNullOrWhiteSpace(response) && !response.Equals("[]") && !response.Contains("SUCCESS\":\"No result") && !response.Equals("{\"SUCCESS\":\"No result\"}"))
            {
                StorageHelper.SaveLogToDevice("get-custom-fields response:" + response);
                ProcessData(response);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever it completes, including when DoSync failed; a failure shows only
        /// as an unchanged sync timestamp. The counters and flags are reset first because the same
        /// instance keeps them between runs.
        /// </summary>
        public async Task<bool> SyncFromServer(int method)
        {
            timeStart = DateTime.Now;
            totalRowInserted = 0;
            totalRowUpdated = 0;
            // A stored value of "0" means no sync has completed yet.
            isSecondSync = !Settings.LastSyncCustomField.Equals("0");
            syncFailed = false;
            await buildSyncTask(method);
            if (!syncFailed)
            {
                SetLastSyncCustomField();
            }
            return await Task.FromResult<bool>(true);
        }

        /// <summary>
        /// DoSync contains no await, so it runs to completion and handles its own errors before
        /// this method returns; a response that parses to null is ignored.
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
        /// Must run before the new timestamp is written, because the "0" test identifies a first
        /// sync, whose inserted-row count and elapsed seconds are reported.
        /// </summary>
        void SetLastSyncCustomField()
        {
            if (Settings.LastSyncCustomField.Equals("0"))
            {
                Settings.SendSyncTime("CustomField", totalRowInserted, DateTime.Now.Subtract(timeStart).TotalSeconds);
            }
            Settings.LastSyncCustomField = ((long)DateTime.Now.AddHours(0).ToUnixTimestamp()).ToString();
            //update setting
            var setting = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_CUSTOMFIELD") && se.UserId == Settings.CurrentUser.Id);
            // The timestamp is mirrored into the current user's setting row; if that row does not
            // exist, only Settings is updated.
            if (setting != null)
            {
                setting.Value = Settings.LastSyncCustomField;
                App.LocalDb.Update(setting);
            }
        }
        private async Task<bool> DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                updateObjects.Clear();
                insertObjects.Clear();
                isSecondSync = !Settings.LastSyncCustomField.Equals("0");
                foreach (var item in syncDatas)
                {
                    foreach (var syncData in item.Value)
                    {
                        if (syncData != null && syncData.V != null)
                        {
                            switch (syncData.I)
                            {
                                case "un":
                                    InsertOrUpdateUnite(syncData.V);
                                    break;
                                case "uli":
                                    InsertOrUpdateUniteItem(syncData.V);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // Sent once per top-level key of the response, after all its records are
                    // queued.
                    MessagingCenter.Send<ISyncService, string>(this, MessageKey.DOWNLOAD_UPDATED, "UNITE");
                }

                // Updates are written before inserts, each list in its own transaction; OR REPLACE
                // makes an insert overwrite an existing row on a key conflict instead of failing.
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
                return true;
            }
            catch (Exception ex)
            {
                App.LocalDb.Rollback();
                totalRowInserted = 0;
                // Setting syncFailed keeps SyncFromServer from advancing the timestamp.
                syncFailed = true;
                StorageHelper.SaveLogToDevice("CRASH get-custom-fields when process data:" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Round-trips the raw field dictionary through JSON to bind it to UniteResponse, and drops
        /// a record whose ServerId is 0. On a repeat sync, an existing Unite with the same ServerId
        /// is updated and queued for update. Otherwise a new Unite owned by the current user is
        /// queued for insert.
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

                // Example: with a stored timestamp of "0", a record with ServerId 42 is queued for
                // insert without a lookup. With any other timestamp, a local row with ServerId 42
                // is updated, and the record is inserted only when no such row exists.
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
                // Rethrown so that DoSync's handler aborts the whole pass.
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
        /// Same steps as InsertOrUpdateUnite, for UniteLink rows.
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
                throw new Exception("Deserialize UniteLink failed: " + ex);
            }
        }
    }
}
