/*
 * Keeps the local absence and absence-type tables in step with the server. The callback-based
 * SyncFromServer checks the network and runs the task-based SyncFromServer in the background,
 * which uploads pending absences (except on the very first sync) and then downloads pages in
 * batches of ten through loopSync and buildSyncTask. Each page is parsed under a lock by
 * ProcessData and DoSync into shared update and insert lists, which loopSync writes in bulk once
 * the batch finishes. Counters, buffers and flags are instance fields shared by every page of one
 * run; the last-sync timestamp is stored only after all batches succeed.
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
using Evrelor.Models.SetSync;
using Evrelor.Views.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    public class SyncAbsenceService : BaseService, ISyncAbsenceService, ISyncService
    {
        /// <summary>
        /// Returns false right away without a network; otherwise returns true at once, before the
        /// sync has run, and reports the outcome later through onSuccess or onError on the main
        /// thread.
        /// </summary>
        public Task<bool> SyncFromServer(int method, System.Action onSuccess, Action<string> onError = null, bool showOverlay = false)
        {
            if (!ConnectivityHelper.IsNetworkAvailable(method == 2))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    onError?.Invoke("alert_no_internt_message".GetValue());
                });
                return Task.FromResult(false);
            }
            if (showOverlay)
            {
                DependencyService.Get<IPopupService>().ShowContent(new LoadingScreen() { Message = "content_message_synchronizing".GetValue() }, true);
            }
            // The continuation runs whatever the outcome; a cancelled task matches neither branch
            // below, so no callback fires.
            Task.Run(async () => await SyncFromServer(method)).ContinueWith((task) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (showOverlay)
                        {
                            DependencyService.Get<IPopupService>().HideContent();
                        }
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            if (task.Result)
                            {
                                if (showOverlay)
                                {
                                    UserDialogs.Instance.Toast(new ToastConfig("alert_message_sync_completed".GetValue()));
                                }
                                onSuccess?.Invoke();
                            }
                            else
                            {
                                if (showOverlay)
                                {
                                    UserDialogs.Instance.Toast(new ToastConfig("alert_message_sync_failed".GetValue()));
                                }
                                onError?.Invoke("alert_message_sync_failed".GetValue());
                            }
                        }
                        else if (task.IsFaulted)
                        {
                            // A thrown ProcessData failure surfaces here as its own message; if no
                            // message can be read, neither a toast nor onError is shown.
                            string message = task.Exception?.GetBaseException().Message;
                            if (message != null)
                            {
                                if (showOverlay)
                                {
                                    UserDialogs.Instance.Toast(new ToastConfig(message));
                                }
                                onError?.Invoke(message);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors raised by the callbacks themselves are only logged to the device.
                        StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
                    }



                });
            });

            return Task.FromResult(true);
        }

        private DateTime timeStart;
        private int totalRowInserted;
        private int totalRowUpdated;
        /// <summary>
        /// Set to true at the start of a run and cleared by any page that brings nothing new; once
        /// false it stays false, so the batch in progress is the last one.
        /// </summary>
        private bool NeedToSync;
        /// <summary>
        /// A page whose body equals the previously processed body counts as empty; because pages
        /// run at once, "previous" means the last one to finish.
        /// </summary>
        private string oldResponse;
        /// <summary>
        /// Pages 0 to 9 are requested in the first batch, 10 to 19 in the next, and so on.
        /// </summary>
        private const int BATCH_SIZE = 10;
        /// <summary>
        /// When true, incoming rows are first looked up by ServerId and updated; on a first sync
        /// everything is queued for insert.
        /// </summary>
        private bool isSecondSync = false;

        private async Task<bool> buildSyncTask(int currentPage, int method)
        {
            string response = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_ABSENCE(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncAbsence, currentPage));
            // A page counts as empty when its body is blank, "[]", carries the "No result" marker,
            // or repeats oldResponse.
            if (!String.IsNullOrWhiteSpace(response) && !response.Equals("[]") && !response.Contains("SUCCESS\":\"No result") && !response.Equals("{\"SUCCESS\":\"No result\"}") && !response.Equals(oldResponse))
            {
                StorageHelper.SaveLogToDevice("get-absences response:" + response);
                oldResponse = response;
                // Pages in one batch finish concurrently, so the lock lets only one page at a time
                // fill the shared lists and counters.
                lock (syncLock)
                {
                    ProcessData(response);
                }
                return true;
            }
            NeedToSync = false;

            return false;
        }

        private readonly object syncLock = new object();
        private List<object> updateObjects = new List<object>();
        private List<object> insertObjects = new List<object>();

        /// <summary>
        /// Recurses once per batch; nothing is written until every page in the batch has finished.
        /// </summary>
        private async Task loopSync(int page, int method)
        {
            List<Task> tasks = new List<Task> { };

            // Emptied before the requests start: a fast answer may already be filling them.
            updateObjects.Clear();
            insertObjects.Clear();
            for (int i = page; i < page + BATCH_SIZE; i++)
            {
                tasks.Add(buildSyncTask(i, method));

            }

            // If any page throws, the exception propagates from here, this batch's lists are not
            // written and no later batch runs.
            await Task.WhenAll(tasks.ToArray());

            if (updateObjects.Count > 0)
            {
                App.LocalDb.UpdateAll(updateObjects);
            }

            if (insertObjects.Count > 0)
            {
                // OR REPLACE lets an insert overwrite a row that already has the same key.
                App.LocalDb.InsertAll(insertObjects, "OR REPLACE");
            }
            updateObjects.Clear();
            insertObjects.Clear();
            // Example: with data on pages 0 to 12, the first batch keeps the flag set, the second
            // finds pages 13 and later empty, stores pages 10 to 12 and stops.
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

            // "0" means this user has never synced absences, so there is nothing to upload yet.
            if (!Settings.LastSyncAbsence.Equals("0"))
            {
                await SyncToServer(method);
            }


            // Read after the upload; on a first sync every downloaded row is inserted without a
            // lookup.
            isSecondSync = !Settings.LastSyncAbsence.Equals("0");
            NeedToSync = true;
            await loopSync(0, method);

            // Not reached if a batch throws, so a failed download is retried from the old
            // timestamp next time.
            SetLastSyncAbsence();

            return await Task.FromResult(true);
        }

        /// <summary>
        /// A reply that parses to null is skipped silently; DoSync has no awaits, so reading Result
        /// completes synchronously.
        /// </summary>
        private void ProcessData(string response)
        {
            Dictionary<string, List<SyncData>> syncDatas = SyncData.FromJson(response);
            if (syncDatas != null)
            {
                if (!DoSync(syncDatas).Result)
                {
                    throw new Exception("get-absences process data failed");
                }
                return;
            }
        }

        private void SetLastSyncAbsence()
        {
            // Sync timing is reported only after a first sync, with the number of inserted rows
            // and the elapsed seconds.
            if (Settings.LastSyncAbsence.Equals("0"))
            {
                Settings.SendSyncTime("Absence", totalRowInserted, DateTime.Now.Subtract(timeStart).TotalSeconds);
            }

            Settings.LastSyncAbsence = ((long)DateTime.Now.AddHours(0.0).ToUnixTimestamp()).ToString();
            // The timestamp is mirrored into this user's APP_LAST_SYNCHRO_ABSENCE setting row only
            // if that row already exists; none is created.
            var setting = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_ABSENCE") && se.UserId == Settings.CurrentUser.Id);
            if (setting != null)
            {
                setting.Value = Settings.LastSyncAbsence;
                App.LocalDb.Update(setting);
            }
        }

        private async Task<bool> DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                foreach (KeyValuePair<string, List<SyncData>> pair in syncDatas)
                {
                    foreach (SyncData syncData in pair.Value)
                    {
                        if (syncData == null || syncData.V == null)
                            continue;

                        switch (syncData.I)
                        {
                            case "abs":
                                InsertOrUpdateAbsence(syncData.V);
                                break;
                            case "abt":
                                InsertOrUpdateAbsenceType(syncData.V);
                                break;
                        }

                    }
                    // One DOWNLOAD_UPDATED message is sent per dictionary key, after its whole
                    // list has been queued.
                    MessagingCenter.Send<ISyncService, string>(this, MessageKey.DOWNLOAD_UPDATED, "ABSENSE");

                }

                return true;
            }
            catch (Exception ex)
            {
                App.LocalDb.Rollback();
                totalRowInserted = 0;
                StorageHelper.SaveLogToDevice("CRASH get-absences when process data:" + ex.StackTrace);
                return false;
            }
        }

        private void InsertOrUpdateAbsence(Dictionary<string, object> data)
        {
            try
            {
                // The dictionary is turned back into JSON so the response model's own JSON mapping
                // applies; entries with ServerId 0 are dropped.
                Models.Response.AbsenceResponse response = JsonConvert.DeserializeObject<Models.Response.AbsenceResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
                if (response == null || response.ServerId == 0)
                {
                    return;
                }
                // Example: on a later sync a row whose ServerId already exists locally is changed
                // in place and counted as updated; an unknown ServerId is counted as inserted.
                if (isSecondSync)
                {
                    var temp = App.LocalDb.Table<Absence>().FirstOrDefault(iv => iv.ServerId == response.ServerId);
                    if (temp != null)
                    {
                        temp.UpdateFromResponse(response);
                        temp.UserId = CurrentUser.Id;
                        updateObjects.Add(temp);
                        totalRowUpdated++;
                      
                        return;
                    }
                }
                insertObjects.Add(new Absence(response) { UserId = CurrentUser.Id });
                totalRowInserted++;
                  
            }
            catch (Exception ex)
            {
                throw new Exception("Insert Absence failed: " + ex);
            }

        }



        /// <summary>
        /// Same flow as InsertOrUpdateAbsence, for absence types.
        /// </summary>
        private void InsertOrUpdateAbsenceType(Dictionary<string, object> data)
        {
            try
            {

                AbsenceTypeResponse response = JsonConvert.DeserializeObject<AbsenceTypeResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
                if (response == null || response.ServerId == 0)
                {
                    return;
                }
                if (isSecondSync)
                {
                    var temp = App.LocalDb.Table<AbsenceType>().FirstOrDefault(iv => iv.ServerId == response.ServerId);
                    if (temp != null)
                    {
                        temp.UpdateFromResponse(response);
                        temp.UserId = CurrentUser.Id;
                        updateObjects.Add(temp);
                        totalRowUpdated++;
                       
                        return;
                    }
                }
                insertObjects.Add(new AbsenceType(response) { UserId = CurrentUser.Id });
                totalRowInserted++;
                    
            }
            catch (Exception ex)
            {
                throw new Exception("Insert AbsenceType failed: " + ex);
            }

        }
        /// <summary>
        /// Uploads this user's absences flagged IsToSync; with none, it returns true without a
        /// request. It returns true on every path that finishes, so an error status only leaves the
        /// rows flagged for the next run.
        /// </summary>
        public async Task<bool> SyncToServer(int method)
        {
            Absence[] absences = App.LocalDb.Table<Absence>().Where(inv => inv.UserId == CurrentUser.Id && inv.IsToSync).ToArray();
            JObject @params = new JObject();

            if (absences.Length > 0)
            {
                @params.Add(new JProperty("absences", JArray.FromObject(absences).RemoveEmptyChildren(absences.FirstOrDefault()?.PropertyIgnore)));
            }

            // Version fields are added only when there is something to send.
            if (@params.Count > 0)
            {
                @params.Add(new JProperty("api_version", ApiURI.API_MOBILE_TO_SERVER_ABSENCE_VERSION));
                @params.Add(new JProperty("appVersion", ApiURI.APP_VERSION));
            }
            else
            {
                return await Task.FromResult(true);
            }

            var response = await restClient.PostAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_ABSENCE(CurrentUserName, Settings.CurrentPassword, method), @params);
            var content = await response.Content.ReadAsStringAsync();
            StorageHelper.SaveLogToDevice("set-absense content:" + @params);
            StorageHelper.SaveLogToDevice("set-absense response:" + content);
            if (response.IsSuccessStatusCode)
            {
                SetSyncAbsenceResponse setSyncInterResponse = JsonConvert.DeserializeObject<SetSyncAbsenceResponse>(content, App.DefaultDeserializeSettings);

                if (setSyncInterResponse != null && setSyncInterResponse.Success.Equals("OK"))
                {
                    foreach (Absence ab in absences)
                    {
                        // A reply entry matches a local absence by the same positive ServerId or
                        // by an AppId that parses to the local Guid Id.
                        Models.SetSync.AbsenceResponse absence = setSyncInterResponse.Absences.FirstOrDefault((a) => (a.ServerId > 0 && a.ServerId == ab.ServerId
                                                                                                    || Guid.TryParse(a.AppId, out Guid tempId) && ab.Id.Equals(tempId)));

                        // A matched row is deleted and re-inserted as a copy carrying the server's
                        // id and code; the reply's Code must be numeric text, or int.Parse throws
                        // and the sync faults.
                        if (absence != null && absence.ServerId > 0)
                        {
                            Absence deepcopied = ab.DeepCopy();
                            App.LocalDb.Delete(ab);
                            deepcopied.ServerId = absence.ServerId;
                            deepcopied.Code = int.Parse(absence.Code);
                            deepcopied.IsToSync = false;
                            App.LocalDb.Insert(deepcopied);
                        }
                        else
                        {
                            // Absences with no usable match in the reply are still marked as sent.
                            ab.IsToSync = false;
                            App.LocalDb.Update(ab);
                        }
                    }
                }
            }

            return await Task.FromResult(true);
        }
    }
}
