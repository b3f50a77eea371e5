using System;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>
    /// Downloads custom field values for issues from the server, one page per request, and writes
    /// them to the local database in batches. Concurrent page tasks add rows to the shared insert
    /// and update lists below, and loopSync flushes those lists after each batch.
    /// </summary>
    public class SyncCustomFieldValueIssueService : BaseService, ISyncCustomFieldValueIssueService
    {
		DateTime timeStart;
		int totalRowInserted = 0;
		int totalRowUpdated = 0;
		/// <summary>
		/// Starts each run as true. Any page that returns nothing new sets it to false, and the
		/// batch in progress is then the last one.
		/// </summary>
		bool NeedToSync;
		/// <summary>
		/// Holds the last response that was processed. A page whose body equals it is treated as
		/// the end of the data, not as new rows.
		/// </summary>
		string oldResponse;
		/// <summary>
		/// Number of page requests sent at the same time in each round.
		/// </summary>
		const int BATCH_SIZE = 10;
		/// <summary>
		/// True when a previous sync marker exists. Each row is then looked up by ServerId, so an
		/// existing row is updated rather than inserted again.
		/// </summary>
		bool isSecondSync = false;
		bool syncFailed = false;
		/// <summary>
		/// Held while parsing a response, so that concurrent page tasks never add to the lists or
		/// counters at the same time.
		/// </summary>
		readonly object syncLock = new object();
		List<object> updateObjects = new List<object>();
		List<object> insertObjects = new List<object>();
		/// <summary>
		/// Returns true only when the page held new data and that data was processed.
		/// </summary>
		async Task<bool> buildSyncTask(int currentPage, int method)
		{
			var response = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) +
												 ApiURI.URL_GET_CUSTOM_FIELD_VALUE(CurrentUserName, Settings.CurrentPassword,
												                           method,
												                           Settings.LastSyncCustomFieldValueIssue,
												                           currentPage,"issue"));

			// Each check detects an empty or final page: blank, an empty JSON array, the server's
			// "No result" object, or a repeat of the previous body.
			if(!string.IsNullOrWhiteSpace(response) && !response.Equals("[]") && !response.Contains("SUCCESS\":\"No result") && !response.Equals("{\"SUCCESS\":\"No result\"}") && !response.Equals(oldResponse))
			{
				StorageHelper.SaveLogToDevice("get-Custom field values response:" + response);
				oldResponse = response;
                lock (syncLock)
                {
                    ProcessData(response);
                }
                return true;
			}
			NeedToSync = false;
			return false;

		}

		/// <summary>
		/// Example: a call with page 1 requests pages 1 to 10 together and writes their rows. If no
		/// page came back empty, it then calls itself for pages 11 to 20.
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
			await Task.WhenAll(tasks.ToArray());
			if (updateObjects.Count > 0)
			{
				// Updates and inserts each run in their own transaction. "OR REPLACE" overwrites a
				// row that already has the same key.
				App.LocalDb.UpdateAll(updateObjects, runInTransaction: true);
			}
			if (insertObjects.Count > 0)
			{
				App.LocalDb.InsertAll(insertObjects, "OR REPLACE", runInTransaction: true);
			}
			updateObjects.Clear();
			insertObjects.Clear();
			if (NeedToSync)
			{
				await loopSync(page + BATCH_SIZE, method);
			}
		}
        public async Task<bool> SyncFromServer(int method)
		{
			// Resets the per-run state, because the fields outlive a single sync.
			timeStart = DateTime.Now;
			totalRowInserted = 0;
			totalRowUpdated = 0;
			// The marker is captured here because SetLastSyncCustomFieldValue overwrites it. "0"
			// marks a first sync.
			var lastSync = Settings.LastSyncCustomFieldValueIssue;
			isSecondSync = !Settings.LastSyncCustomFieldValueIssue.Equals("0");
			NeedToSync = true;
            syncFailed = false;
            await loopSync(1, method);
            // On failure the marker is left unchanged, so the next run requests the same changes
            // again.
            if (syncFailed)
                return false;

			SetLastSyncCustomFieldValue();
			if (lastSync.Equals("0"))
			{
				// Sync time statistics are sent only after a first sync.
				Settings.SendSyncTime("Custom field value", totalRowInserted, DateTime.Now.Subtract(timeStart).TotalSeconds);
			}
            return await Task.FromResult(true);
		}
        private void ProcessData(string response)
        {
            // Parsed under syncLock. DoSync contains no await, so GetResult blocks until all of
            // this page's rows are queued.
            var syncDatas = SyncData.FromJson(response);
            if (syncDatas != null)
            {
                if (!DoSync(syncDatas).GetAwaiter().GetResult())
                    syncFailed = true;
            }
        }
		void SetLastSyncCustomFieldValue()
		{
			// Stores the current time as Unix seconds in a string. AddHours(0) leaves the time
			// unchanged.
			Settings.LastSyncCustomFieldValueIssue = ((long)(DateTime.Now.AddHours(0).ToUnixTimestamp())).ToString();

			// The marker is copied into the user's stored Setting row only if that row exists. No
			// row is created when it is missing.
			var setting = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_CUSTOMFIELD_VALUE_ISSUE") && se.UserId == Settings.CurrentUser.Id);
            if(setting != null)
            {
				setting.Value = Settings.LastSyncCustomFieldValueIssue + "";
                App.LocalDb.Update(setting);
            }
		}

		async Task<bool> DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                foreach (var syncData in syncDatas)
                {
                    foreach (var data in syncData.Value)
                    {
                        // Entries without a payload are skipped.
                        if (data == null || data.V == null)
                            continue;

                        // Only items tagged "unl" are handled. Any other tag is ignored.
                        switch (data.I)
                        {
                            case "unl":
                                InsertOrUpdateUniteLink(data.V);
                                break;
                        }
                    }
                    // Sent once per dictionary key, after all of that key's items have been
                    // queued.
                    MessagingCenter.Send<ISyncService, string>(this, MessageKey.DOWNLOAD_UPDATED, "UNITE");
                }
            }
            catch (Exception ex)
            {
				// Any exception, including the wrapped ones thrown by the InsertOrUpdate methods,
				// ends up here. The method then returns false, which sets syncFailed.
				App.LocalDb.Rollback();
				totalRowInserted = 0;
				StorageHelper.SaveLogToDevice("CRASH get-Custom field values when process ata:" + ex.StackTrace);
                return false;
            }
            return true;
        }
        private void InsertOrUpdateUnite(Dictionary<string, object> data)
        {
            try
            {
                // The untyped dictionary is serialized back to JSON so it can be deserialized into
                // the typed response.
                var result = JsonConvert.DeserializeObject<UniteResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
                // Items with no ServerId are dropped, because ServerId is the key used to match
                // existing rows.
                if (result == null || result.ServerId == 0)
                    return;

                if (isSecondSync)
                {
                    // Queued rows are written later by loopSync, not here.
                    var existedItem = App.LocalDb.Table<Unite>().FirstOrDefault(adr => adr.ServerId == result.ServerId);
                    if (existedItem != null)
                    {
                        existedItem.UpdateFromResponse(result);
                        existedItem.UserId = CurrentUser.Id;
                        updateObjects.Add(existedItem);
                        totalRowUpdated++;
                        return;
                    }
                }
                insertObjects.Add(new Unite(result) { UserId = CurrentUser.Id });
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception($"Deserialize Unite failed: {ex}");
            }
        }
		private void InsertOrUpdateUniteItem(Dictionary<string, object> data)
		{
            try
            {
                // Uses the same steps as InsertOrUpdateUnite, applied to UniteItem rows.
                var result = JsonConvert.DeserializeObject<UniteItemResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
                if (result == null || result.ServerId == 0)
                    return;

                if (isSecondSync)
                {
                    var existedItem = App.LocalDb.Table<UniteItem>().FirstOrDefault(adr => adr.ServerId == result.ServerId);
                    if (existedItem != null)
                    {
                        existedItem.UpdateFromResponse(result);
                        existedItem.UserId = CurrentUser.Id;
                        updateObjects.Add(existedItem);
                        totalRowUpdated++;
                        return;
                    }
                }
                insertObjects.Add(new UniteItem(result) { UserId = CurrentUser.Id });
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception($"Deserialize UniteItem failed: {ex}");
            }
        }
		private void InsertOrUpdateUniteLink(Dictionary<string, object> data)
		{
            try
            {
                // Uses the same steps as InsertOrUpdateUnite, applied to UniteLink rows. This is
                // the method that DoSync calls.
                var result = JsonConvert.DeserializeObject<UniteLinkResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
                if (result == null || result.ServerId == 0)
                    return;

                if (isSecondSync)
                {
                    var existedItem = App.LocalDb.Table<UniteLink>().FirstOrDefault(adr => adr.ServerId == result.ServerId);
                    if (existedItem != null)
                    {
                        existedItem.UpdateFromResponse(result);
                        existedItem.UserId = CurrentUser.Id;
                        updateObjects.Add(existedItem);
                        totalRowUpdated++;
                        return;
                    }
                }
                insertObjects.Add(new UniteLink(result) { UserId = CurrentUser.Id });
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                // Wrapped so that DoSync's catch block logs the error and rolls back.
                throw new Exception($"Deserialize UniteLink failed: {ex}");
            }
        }
    }
}
