/*
 * Downloads all universal module records changed since LastSyncUniversal in a single request and
 * stores them locally as UniversalMi and UniversalMg rows. When a previous sync exists,
 * SyncFromServer first calls SyncToServer, which sends nothing. It then passes the body through
 * ProcessData to DoSync. DoSync routes each item by tag to one of two InsertOrUpdate methods that
 * queue rows in the shared lists, then writes the queues at the end. LastSyncUniversal moves
 * forward only when processing succeeded.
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
using static Evrelor.Constants.MessageKey;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    public class SyncUniversalService : BaseService, ISyncUniversalService
    {
        private List<object> updateObjects = new List<object>();
        private List<object> insertObjects = new List<object>();
        private DateTime timeStart;
        private int totalRowInserted;
        private int totalRowUpdated;
        /// <summary>
        /// Set by DoSync when a previous sync exists; makes the InsertOrUpdate methods look for an
        /// existing row by ServerId before inserting.
        /// </summary>
        private bool isSecondSync;

        public async Task<bool> SyncFromServer(int method)
        {
            timeStart = DateTime.Now;
            totalRowInserted = 0;
            totalRowUpdated = 0;

            if (!Settings.LastSyncUniversal.Equals("0"))
            {
                await SyncToServer(method);
            }

            var result = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_UNIVERSAL(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncUniversal));
            // Only blank and "[]" bodies are skipped; any other body, including a no-result reply,
            // goes to ProcessData.
            if (!string.IsNullOrWhiteSpace(result) && !result.Equals("[]"))
            {
                StorageHelper.SaveLogToDevice("get-universals response:" + result);
                // A processing failure returns false before SetLastSyncUniversal, leaving the old
                // timestamp for the next attempt.
                if (!await ProcessData(result))
                {
                    return false;
                }
            }
            SetLastSyncUniversal();

            return await Task.FromResult(true);
        }

        private async Task<bool> ProcessData(string response)
        {
            var result = SyncData.FromJson(response);
            if (result != null)
            {
                return await DoSync(result);
            }
            // When SyncData.FromJson returns null nothing is stored, but the call still counts as
            // success and the timestamp advances.
            return true;
        }

        private void SetLastSyncUniversal()
        {
            // Only the first download reports its inserted row count and duration.
            if (Settings.LastSyncUniversal.Equals("0"))
            {
                Settings.SendSyncTime("Universal", totalRowInserted, (DateTime.Now.Subtract(timeStart)).TotalSeconds);
            }

            // Current time in Unix seconds, used as the lower bound of the next download.
            Settings.LastSyncUniversal = ((long)DateTime.Now.AddHours(0).ToUnixTimestamp()).ToString();
            
            var currentSetting = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_UNIVERSAL") && se.UserId == Settings.CurrentUser.Id);
            if (currentSetting != null)
            {
                currentSetting.Value = Settings.LastSyncUniversal;
                App.LocalDb.Update(currentSetting);
            }
        }

        /// <summary>
        /// Routes items tagged "mi" and "mg" to their InsertOrUpdate methods and sends
        /// DOWNLOAD_UPDATED with "UNIVERSAL" once per entry. The queues are emptied first, so rows
        /// left from an earlier failed run are not written.
        /// </summary>
        private async Task<bool> DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                updateObjects.Clear();
                insertObjects.Clear();
                isSecondSync = !Settings.LastSyncUniversal.Equals("0");

                foreach (var item in syncDatas)
                {
                    foreach (var data in item.Value)
                    {
                        if (data != null && data.V != null)
                        {
                            switch (data.I)
                            {
                                case "mi":
                                    InsertOrUpdateUniversalMi(data.V);
                                    break;
                                case "mg":
                                    InsertOrUpdateUniversalMg(data.V);
                                    break;
                                default: break;
                            }
                        }
                    }
                    MessagingCenter.Send<ISyncService, string>(this, DOWNLOAD_UPDATED, "UNIVERSAL");

                }

                // Updates are written before inserts; OR REPLACE overwrites a row whose primary
                // key already exists.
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

                return true;
            }
            catch (Exception ep)
            {
                // The queues are not cleared here, but the next DoSync empties them before use.
                App.LocalDb.Rollback();
                totalRowInserted = 0;
                StorageHelper.SaveLogToDevice("CRASH get-universals when process ata:" + ep.StackTrace);
                return false;
            }
        }

        private void InsertOrUpdateUniversalMi(Dictionary<string, object> data)
        {
            try
            {
                var response = JsonConvert.DeserializeObject<UniversalMiResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (response == null || response.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    // Example: incoming ServerId 7 already stored locally is refreshed and queued
                    // as an update; otherwise a new UniversalMi is queued for insert.
                    var iv = App.LocalDb.Table<UniversalMi>().FirstOrDefault(u => u.ServerId == response.ServerId);
                    if (iv != null)
                    {
                        iv.UpdateFromResponse(response);
                        updateObjects.Add(iv);
                        totalRowUpdated++;
                        return;
                    }
                }
                
                // Unlike ratings, no user id is set on these rows.
                var tmp = new UniversalMi(response);
                insertObjects.Add(tmp);
                totalRowInserted++;

            }
            catch (Exception e)
            {
                throw new Exception("Insert UniversalMi failed: " + e);
            }
        }

        private void InsertOrUpdateUniversalMg(Dictionary<string, object> data)
        {
            try
            {
                var response = JsonConvert.DeserializeObject<UniversalMgResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
                
                if (response == null || response.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    // Same lookup as for UniversalMi: a known ServerId is updated, an unknown one
                    // is inserted.
                    var iv = App.LocalDb.Table<UniversalMg>().FirstOrDefault(u => u.ServerId == response.ServerId);
                    if (iv != null)
                    {
                        iv.UpdateFromResponse(response);
                        updateObjects.Add(iv);
                        totalRowUpdated++;
                        return;
                    }
                }
                
                var tmp = new UniversalMg(response);
                insertObjects.Add(tmp);
                totalRowInserted++;

            }
            catch (Exception e)
            {
                throw new Exception("Insert UniversalMg failed: " + e);
            }
        }

        /// <summary>
        /// Nothing is sent to the server; this always returns true.
        /// </summary>
        public async Task<bool> SyncToServer(int method)
        {
            return await Task.FromResult(true);
        }

    }
}
