/*
 * Uploads the signed-in user's flagged clock-ins, then downloads tracking categories and clock-ins
 * changed since Settings.LastSyncTracking. SyncFromServer calls SyncToServer unless the marker is
 * "0", then stores each downloaded row as it is read. Categories are inserted or replaced
 * outright, while clock-ins go through InsertOrUpdateTracking, which leaves unsent local rows
 * alone. The marker becomes the time taken just before the request, and no Setting table row is
 * updated.
 */
using System;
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
    /// The clock-ins both ways: the user's flagged clock-ins (new or deleted) go to set-trackings
    /// and get their server id, then get-trackings brings the tracking categories ("trc") and the
    /// user's clock-ins ("tra") changed since Settings.LastSyncTracking.
    /// </summary>
    public class SyncTrackingService : BaseService, ISyncTrackingService
    {
        public async Task<bool> SyncFromServer(int method)
        {
            // A first sync (marker "0") uploads nothing, and the upload result is ignored either
            // way.
            if (!Settings.LastSyncTracking.Equals("0"))
            {
                await SyncToServer(method);
            }

            // Taken before the request, so the new marker does not run past the moment the server
            // was asked.
            var timeStart = DateTime.Now;
            var result = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_TRACKING(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncTracking));
            // An empty body or "[]" skips storing and the message, but the marker still moves
            // forward.
            if (!string.IsNullOrWhiteSpace(result) && !result.Equals("[]"))
            {
                StorageHelper.SaveLogToDevice("get-trackings response:" + result);
                // Rows are written one by one, with no batch or rollback. An exception leaves
                // SyncFromServer before the marker line, so the marker keeps its old value.
                foreach (var data in SyncData.FromJson(result).SelectMany(item => item.Value).Where(data => data?.V != null))
                {
                    var json = JsonConvert.SerializeObject(data.V);
                    if (data.I == "trc")
                    {
                        App.LocalDb.InsertOrReplace(new TrackingCategory(JsonConvert.DeserializeObject<CategoryTrackingResponse>(json, App.DefaultDeserializeSettings)));
                    }
                    else if (data.I == "tra")
                    {
                        InsertOrUpdateTracking(JsonConvert.DeserializeObject<TrackingResponse>(json, App.DefaultDeserializeSettings));
                    }
                }
                // Sent only when the download carried data.
                MessagingCenter.Send<ISyncService, string>(this, DOWNLOAD_UPDATED, "TRACKING");
            }
            Settings.LastSyncTracking = ((long)timeStart.ToUnixTimestamp()).ToString();
            return true;
        }

        /// <summary>
        /// The user's row with that server id or Guid is updated, unless it still waits to be
        /// sent; another is added.
        /// </summary>
        private void InsertOrUpdateTracking(TrackingResponse response)
        {
            // Clock-ins without a server id are skipped.
            if (response == null || response.ServerId == 0)
            {
                return;
            }
            Guid.TryParse(response.K, out var id);
            var userId = CurrentUser.Id;
            // The row must be this user's and match either the server id or the Guid from K.
            var tracking = App.LocalDb.Table<Tracking>().FirstOrDefault(t => t.UserId == userId && (t.ServerId == response.ServerId || t.Id == id));
            if (tracking == null)
            {
                App.LocalDb.Insert(new Tracking(response) { UserId = userId });
            }
            else if (!tracking.IsToSync)
            {
                tracking.UpdateFromResponse(response);
                App.LocalDb.Update(tracking);
            }
        }

        /// <summary>
        /// Posts the user's flagged clock-ins; each answered one gets its server id and is
        /// unflagged. A refused post leaves them for the next sync.
        /// </summary>
        public async Task<bool> SyncToServer(int method)
        {
            var userId = CurrentUser.Id;
            var trackings = App.LocalDb.Table<Tracking>().Where(t => t.UserId == userId && t.IsToSync).ToArray();
            if (trackings.Length == 0)
            {
                return true;
            }

            // The first clock-in's ignore list is used for all of them; the array is non-empty
            // here.
            var @params = new JObject
            {
                new JProperty("trackings", JArray.FromObject(trackings).RemoveEmptyChildren(trackings[0].PropertyIgnore)),
                new JProperty("api_version", ApiURI.API_MOBILE_TO_SERVER_VERSION),
                new JProperty("appVersion", ApiURI.APP_VERSION)
            };
            var response = await restClient.PostAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_TRACKING(CurrentUserName, Settings.CurrentPassword, method), @params);
            var result = await response.Content.ReadAsStringAsync();
            StorageHelper.SaveLogToDevice("set-trackings response:" + result);

            // A failing status, an unreadable reply or a Success other than "OK" returns false
            // with every clock-in left flagged.
            var syncs = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<SetSyncTrackingResponse>(result, App.DefaultDeserializeSettings) : null;
            if (syncs == null || syncs.Success != "OK")
            {
                return false;
            }
            foreach (var tracking in trackings)
            {
                // Matched by Guid only. An unmatched clock-in keeps its old server id but is still
                // unflagged.
                var sync = syncs.ListTrackings.FirstOrDefault(a => Guid.TryParse(a.AppId, out var appId) && tracking.Id == appId);
                tracking.ServerId = sync?.ServerId ?? tracking.ServerId;
                tracking.IsToSync = false;
                App.LocalDb.Update(tracking);
            }
            return true;
        }
    }
}
