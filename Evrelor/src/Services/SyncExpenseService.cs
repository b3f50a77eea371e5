/*
 * Pulls expense, expense-line and category records from the server into the local database, and
 * first pushes locally flagged expenses and expense lines when an earlier pull has been recorded.
 * The callback overload of SyncFromServer checks connectivity, can show a loading popup, runs the
 * awaited overload on a background task and reports the outcome on the main thread. The awaited
 * overload calls SyncToServer, downloads changes since the stored timestamp and passes them to
 * ProcessData, which runs DoSync and then stores a new timestamp. DoSync sends each record to a
 * per-type handler that queues an update or an insert in shared lists, then writes both lists in
 * bulk. The counters, the isSecondSync flag and the two lists are instance fields that these
 * methods set, fill and reset during a run.
 */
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    public class SyncExpenseService : BaseService, ISyncExpenseService
    {
        /// <summary>
        /// Set at the start of each pull; SetLastSyncExpense subtracts it from the current time to
        /// get the elapsed seconds it reports on the first sync.
        /// </summary>
        DateTime timeStart;
        /// <summary>
        /// Counts records queued for insert; reset to 0 when a pull starts and again when DoSync
        /// fails, and reported with the first sync time.
        /// </summary>
        int totalRowInserted;
        int totalRowUpdated;
        /// <summary>
        /// True when a sync timestamp already exists; only then do the handlers look up existing
        /// rows by ServerId, so on a first sync every record is queued as an insert.
        /// </summary>
        bool isSecondSync;

        /// <summary>
        /// Buffers filled by the handlers and flushed by DoSync; they are cleared before and after
        /// each batch.
        /// </summary>
        List<object> updateObjects = new List<object>();
        List<object> insertObjects = new List<object>();

        //
        // Summary:
        //     Synchronize data from server
        public Task<bool> SyncFromServer(int method, Action onSuccess, Action<string> onError = null, bool showOverlay = false)
        {
            // With no network the error callback runs on the main thread and false comes back at
            // once, without any request being made.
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
                // The overlay is shown before the work starts and hidden in the continuation,
                // whatever the outcome.
                DependencyService.Get<IPopupService>().ShowContent(new LoadingScreen() { Message = "content_message_synchronizing".GetValue() }, true);
            }

            // The background task is not awaited, so the caller gets control back right away and
            // learns the real outcome only through onSuccess or onError.
            Task.Run(async () =>
            {
                var tcs = await SyncFromServer(method);
                return tcs;
            })
            .ContinueWith(task =>
            {
                // The continuation runs off the UI thread, so the popup, toasts and callbacks are
                // marshalled to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (showOverlay)
                        {
                            DependencyService.Get<IPopupService>().HideContent();
                        }

                        // A run that completes with false is reported as a sync failure, and a
                        // faulted run reports its exception message; a cancelled task reaches
                        // neither branch and no callback fires.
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
                            // GetBaseException unwraps the AggregateException to the innermost
                            // exception, so the message is the one thrown by the request or by
                            // parsing; when it is null nothing is reported.
                            string error = task.Exception?.GetBaseException().Message;

                            if (error != null)
                            {
                                if (showOverlay)
                                {
                                    UserDialogs.Instance.Toast(new ToastConfig(error));
                                }

                                onError?.Invoke(error);
                            }
                        }
                    }
                    catch(Exception e)
                    {

                    }
                });
            });

            // True here only means the background work was scheduled.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Awaitable pull that returns false when the downloaded data cannot be parsed or stored;
        /// network and request exceptions propagate to the caller.
        /// </summary>
        public async Task<bool> SyncFromServer(int method)
        {
            timeStart = DateTime.Now;
            totalRowInserted = 0;
            totalRowUpdated = 0;

            // "0" marks that no pull has been stored yet, so the push is skipped on the first
            // sync. Pushing before the pull lets locally created rows receive their ServerId
            // first, so the pull's ServerId lookup can find them.
            if (!Settings.LastSyncExpense.Equals("0"))
            {
                await SyncToServer(method);
            }
            
            // The stored timestamp goes into the request as the point to fetch changes from; on a
            // first sync it is "0".
            string url = ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_EXPENSE(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncExpense);
            string responseContent;
            var response = await restClient.GetStringAsync(url);
            responseContent = response;

            // An empty body or "[]" means nothing changed, and the timestamp still advances.
            if (!string.IsNullOrWhiteSpace(responseContent) && !responseContent.Equals("[]"))
            {
                StorageHelper.SaveLogToDevice("get-expenses response:" + responseContent);
                // On failure the timestamp is left unchanged, so the next run asks again from the
                // same point.
                if (!await ProcessData(responseContent))
                {
                    return false;
                }
            }
            else
            {
                SetLastSyncExpense();
            }

            return await Task.FromResult(true);
        }

        private async Task<bool> ProcessData(string response)
        {
            // A null parse result counts as failure and DoSync is not called.
            var syncDatas = SyncData.FromJson(response);

            if (syncDatas != null)
            {
                var result = await DoSync(syncDatas);

                if (result)
                {
                    SetLastSyncExpense();
                }

                return result;
            }

            return false;
        }

        private void SetLastSyncExpense()
        {
            // The check runs before the value is overwritten, so the timing report is sent only on
            // the change from "0". For example, a pull started at 10:00:00 and finished at
            // 10:00:12.5 reports 12.5 seconds.
            if (Settings.LastSyncExpense.Equals("0"))
            {
                Settings.SendSyncTime("Expense", totalRowInserted, DateTime.Now.Subtract(timeStart).TotalSeconds);
            }

            // AddHours(0) leaves the time unchanged, and the cast to long drops any fractional
            // part.
            Settings.LastSyncExpense = ((long)DateTimeExtension.ToUnixTimestamp(DateTime.Now.AddHours(0))).ToString();

            // The whole Setting table is loaded and then filtered in memory; if no matching row
            // exists, none is created and only Settings holds the value.
            var setting = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_EXPENSE") && se.UserId == Settings.CurrentUser.Id);

            if (setting != null)
            {
                setting.Value = Settings.LastSyncExpense;
                App.LocalDb.Update(setting);
            }
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task: true after both bulk writes,
        /// false if any handler throws.
        /// </summary>
        Task<bool> DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                updateObjects.Clear();
                insertObjects.Clear();

                // Computed here because DoSync runs before SetLastSyncExpense replaces the stored
                // value.
                isSecondSync = !Settings.LastSyncExpense.Equals("0");

                foreach (var item in syncDatas)
                {
                    foreach (var data in item.Value)
                    {
                        if (data == null || data.V == null)
                        {
                            continue;
                        }

                        switch (data.I)
                        {
                            case "ex":
                                InsertOrUpdateExpense(data.V);
                                break;
                            case "exp":
                                InsertOrUpdateExpenseProduct(data.V);
                                break;
                            case "exc":
                                InsertOrUpdateCategory(data.V);
                                break;
                            default:
                                break;
                        }
                    }

                    // Sent once per dictionary key after its records are queued, before anything
                    // is written to the database.
                    MessagingCenter.Send<ISyncService, string>(this, MessageKey.DOWNLOAD_UPDATED, "EXPENSE");
                }

                if (updateObjects.Count > 0)
                {
                    // Updates are written before inserts; "OR REPLACE" makes an insert whose key
                    // already exists overwrite that row.
                    App.LocalDb.UpdateAll(updateObjects);
                }

                if (insertObjects.Count > 0)
                {
                    App.LocalDb.InsertAll(insertObjects, "OR REPLACE");
                }

                updateObjects.Clear();
                insertObjects.Clear();

                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                // Any handler exception lands here and stops the whole batch. The buffers keep
                // their partial contents until the next DoSync clears them, and only the stack
                // trace is logged.
                App.LocalDb.Rollback();
                totalRowInserted = 0;
                StorageHelper.SaveLogToDevice("CRASH get-expenses when process ata:" + e.StackTrace);
                return Task.FromResult(false);
            }
        }

        private void InsertOrUpdateExpense(Dictionary<string, object> data)
        {
            try
            {
                // The dictionary is serialized back to JSON and deserialized into the typed
                // response with the app's settings; a ServerId of 0 means the record has no server
                // identity and it is skipped.
                Models.Response.ExpenseResponse response = JsonConvert.DeserializeObject<Models.Response.ExpenseResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (response == null || response.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    // One database query per record, and only on a later sync; when no row has
                    // that ServerId, the method falls through to the insert path. In both paths
                    // UserId is set to the current user.
                    Expense exData = App.LocalDb.Table<Expense>().FirstOrDefault(iv => iv.ServerId == response.ServerId);

                    if (exData != null)
                    {
                        exData.UpdateFromResponse(response);
                        exData.UserId = CurrentUser.Id;

                        updateObjects.Add(exData);
                        totalRowUpdated++;
                        return;
                    }
                }

                Expense expense = new Expense(response);
                expense.UserId = CurrentUser.Id;

                insertObjects.Add(expense);
                totalRowInserted++;
            }
            catch (Exception e)
            {
                // The original exception text goes into the message; DoSync catches it and aborts
                // the batch.
                throw new Exception("Insert Expense failed: " + e);
            }
        }

        private void InsertOrUpdateExpenseProduct(Dictionary<string, object> data)
        {
            try
            {
                // Same flow as InsertOrUpdateExpense, applied to expense lines.
                ExpenseProductResponse response = JsonConvert.DeserializeObject<ExpenseProductResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (response == null || response.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    ExpenseProduct exData = App.LocalDb.Table<ExpenseProduct>().FirstOrDefault(ip => ip.ServerId == response.ServerId);

                    if (exData != null)
                    {
                        exData.UpdateFromResponse(response);
                        exData.UserId = CurrentUser.Id;

                        updateObjects.Add(exData);
                        totalRowUpdated++;
                        return;
                    }
                }

                ExpenseProduct expenseProduct = new ExpenseProduct(response);
                expenseProduct.UserId = CurrentUser.Id;

                insertObjects.Add(expenseProduct);
                totalRowInserted++;
            }
            catch (Exception e)
            {
                throw new Exception("Insert ExpenseProduct failed: " + e);
            }
        }

        private void InsertOrUpdateCategory(Dictionary<string, object> data)
        {
            try
            {
                // Same flow as InsertOrUpdateExpense, applied to categories.
                ExpenseCategoryResponse response = JsonConvert.DeserializeObject<ExpenseCategoryResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (response == null || response.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    ExpenseCategory adrData = App.LocalDb.Table<ExpenseCategory>().FirstOrDefault(adr => adr.ServerId == response.ServerId);

                    if (adrData != null)
                    {
                        adrData.UpdateFromResponse(response);
                        adrData.UserId = CurrentUser.Id;

                        updateObjects.Add(adrData);
                        totalRowUpdated++;
                        return;
                    }
                }

                ExpenseCategory category = new ExpenseCategory(response);
                category.UserId = CurrentUser.Id;

                insertObjects.Add(category);
                totalRowInserted++;
            }
            catch (Exception e)
            {
                throw new Exception("Deserialize Unite failed: " + e);
            }
        }

        /// <summary>
        /// Sends the current user's expenses and expense lines that have IsToSync set; categories
        /// are never sent. It returns true on every path that does not throw, including a rejected
        /// request.
        /// </summary>
        public async Task<bool> SyncToServer(int method)
        {
            Expense[] expenses = App.LocalDb.Table<Expense>().Where(inv => inv.UserId == CurrentUser.Id && inv.IsToSync).ToArray();
            ExpenseProduct[] expenses_lines = App.LocalDb.Table<ExpenseProduct>().Where(ip => ip.UserId == CurrentUser.Id && ip.IsToSync).ToArray();

            JObject parameter = new JObject();
            if (expenses.Length > 0)
            {
                // The first element's PropertyIgnore value is used for the whole array.
                parameter.Add(new JProperty("expenses", JArray.FromObject(expenses).RemoveEmptyChildren(expenses.FirstOrDefault()?.PropertyIgnore)));
            }

            if (expenses_lines.Length > 0)
            {
                parameter.Add(new JProperty("expenses_lines", JArray.FromObject(expenses_lines).RemoveEmptyChildren(expenses_lines.FirstOrDefault()?.PropertyIgnore)));
            }

            // The version fields are added only when there is data; with nothing to send, no
            // request is made.
            if (parameter.Count > 0)
            {
                parameter.Add(new JProperty("api_version", ApiURI.API_MOBILE_TO_SERVER_EXPENSE_VERSION));
                parameter.Add(new JProperty("appVersion", ApiURI.APP_VERSION));
            }
            else
            {
                return await Task.FromResult(true);
            }

            HttpResponseMessage response = await restClient.PostAsync<JObject>(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_EXPENSE(CurrentUserName, Settings.CurrentPassword, method), parameter);

            // The body is read and logged whatever the status code.
            string responseContent = await response.Content.ReadAsStringAsync();

            StorageHelper.SaveLogToDevice("set-expense content:" + parameter.ToString());
            StorageHelper.SaveLogToDevice("set-expense response:" + responseContent);

            // On an error status or a reply other than "OK", rows keep IsToSync and are collected
            // again on the next push.
            if (response.IsSuccessStatusCode)
            {
                var setSync = JsonConvert.DeserializeObject<SetSyncExpenseResponse>(responseContent, App.DefaultDeserializeSettings);

                if (setSync != null && setSync.Success.Equals("OK"))
                {
                    foreach (Expense inv in expenses)
                    {
                        // A reply matches either on a positive ServerId or on an AppId that parses
                        // to the row's local Guid. For example, a new local expense with ServerId
                        // 0 and Id g matches a reply whose AppId is g and whose ServerId is 57.
                        Models.SetSync.ExpenseResponse invResponse = setSync.Expenses.FirstOrDefault(c => (c.ServerId > 0 && c.ServerId == inv.ServerId) || (Guid.TryParse(c.AppId, out var g) && inv.Id.Equals(g)));

                        if (invResponse != null && invResponse.ServerId > 0)
                        {
                            // The row is deleted and a copy is inserted carrying the server's
                            // ServerId and ExNumber, with IsToSync cleared.
                            var tmp = inv.DeepCopy();

                            App.LocalDb.Delete(inv);
                            tmp.ServerId = invResponse.ServerId;
                            tmp.ExNumber = invResponse.ExpenseNumber;
                            tmp.IsToSync = false;
                            App.LocalDb.Insert(tmp);

                            // Media links whose FkColumnAppliId equals the expense's local Id
                            // (Guid.Empty excluded) get the new server id and are flagged for
                            // sync.
                            var invMediaLink = App.LocalDb.Table<MediaLink>().Where(mdl => !mdl.FkColumnAppliId.Equals(Guid.Empty) && mdl.FkColumnAppliId.Equals(inv.Id));

                            if(invMediaLink != null && invMediaLink.Count() > 0)
                            {
                                foreach (var mDi in invMediaLink)
                                {
                                    mDi.FkColumnServerId = invResponse.ServerId;
                                    mDi.IsToSync = true;
                                    App.LocalDb.Update(mDi);
                                }
                            }
                        }
                        else
                        {
                            // With no usable reply the flag is still cleared, so the row is not
                            // sent again.
                            inv.IsToSync = false;
                            App.LocalDb.Update(inv);
                        }
                    }

                    foreach (ExpenseProduct invl in expenses_lines)
                    {
                        // Lines use the same matching, but no number is copied and no media links
                        // are touched.
                        ExpenseLineResponse invlResponse = setSync.ExpensesLines.FirstOrDefault(a => (a.ServerId > 0 && a.ServerId == invl.ServerId) || (Guid.TryParse(a.AppId, out var g) && invl.Id.Equals(g)));

                        if (invlResponse != null && invlResponse.ServerId > 0)
                        {
                            var tmp = invl.DeepCopy();

                            App.LocalDb.Delete(invl);
                            tmp.ServerId = invlResponse.ServerId;
                            tmp.IsToSync = false;
                            App.LocalDb.Insert(tmp);
                        }
                        else
                        {
                            invl.IsToSync = false;
                            App.LocalDb.Update(invl);
                        }
                    }
                }
            }

            return await Task.FromResult(true);
        }

    }
}
