/*
 * Pushes the user's pending issue rows and then pulls the server's changes, in that order, except
 * on the first sync, which only pulls. SyncFromServer calls SyncToServer, fetches get-issues and
 * hands the parsed reply to DoSync. DoSync routes each row by its kind to Save, which fills two
 * shared queues. DoSync writes both queues in one transaction and empties them. SetLastSyncIssue
 * moves the marker only after a successful DoSync, or when there was nothing to store.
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
    /// The issues both ways: the user's flagged issues, replies, equipment links and issue custom
    /// field values go to set-issues and get their server ids (an issue also its number), then
    /// get-issues brings the server's issues ("iss"), replies ("isr") and equipment links
    /// ("lise") changed since Settings.LastSyncIssue (all of them the first time).
    /// </summary>
    public class SyncIssueService : BaseService, ISyncIssueService
    {
        /// <summary>
        /// Queues filled by Save and written then emptied by DoSync; they are instance state, so
        /// two syncs running at once on one instance would mix their rows.
        /// </summary>
        private readonly List<object> updateObjects = new List<object>();
        private readonly List<object> insertObjects = new List<object>();
        /// <summary>
        /// Set at the start of SyncFromServer; together with the insert count it is reported by
        /// SetLastSyncIssue only on the first sync.
        /// </summary>
        private DateTime timeStart;
        private int totalRowInserted;

        public async Task<bool> SyncFromServer(int method)
        {
            timeStart = DateTime.Now;
            totalRowInserted = 0;

            // While the marker is "0" nothing is pushed, so local flagged rows wait for a later
            // sync. The push's result is not checked: a refused post does not stop the download.
            if (!Settings.LastSyncIssue.Equals("0"))
            {
                await SyncToServer(method);
            }

            // An error status comes back from the client as an empty string and is handled like an
            // answer with no changes.
            var result = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_ISSUE(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncIssue));
            // "[]" means no row changed since the marker.
            if (!string.IsNullOrWhiteSpace(result) && !result.Equals("[]"))
            {
                StorageHelper.SaveLogToDevice("get-issues response:" + result);
                // The marker moves only past issues that were stored.
                if (!DoSync(SyncData.FromJson(result)))
                {
                    // The marker stays where it was, so the next call asks again from the same
                    // point.
                    return false;
                }
            }
            SetLastSyncIssue();
            return true;
        }

        private void SetLastSyncIssue()
        {
            // Only the first full download is reported, for example 250 inserted rows in 12.5
            // seconds gives SendSyncTime("Issue", 250, 12.5).
            if (Settings.LastSyncIssue.Equals("0"))
            {
                Settings.SendSyncTime("Issue", totalRowInserted, DateTime.Now.Subtract(timeStart).TotalSeconds);
            }

            // The cast to long drops any fraction of a second from the timestamp.
            Settings.LastSyncIssue = ((long)DateTime.Now.ToUnixTimestamp()).ToString();

            // The marker is also copied into the user's APP_LAST_SYNCHRO_ISSUE row. When that row
            // does not exist, only Settings keeps it.
            var currentSetting = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_ISSUE") && se.UserId == Settings.CurrentUser.Id);
            if (currentSetting != null)
            {
                currentSetting.Value = Settings.LastSyncIssue;
                App.LocalDb.Update(currentSetting);
            }
        }

        private bool DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                // Every group of the reply is flattened, and rows with a null V are skipped. Kinds
                // other than the three below fall through the switch and are ignored.
                foreach (var data in syncDatas.SelectMany(item => item.Value).Where(data => data?.V != null))
                {
                    switch (data.I)
                    {
                        case "iss":
                            Save<IssueResponse, Issue>(data.V, r => r.ServerId, r => new Issue(r), (m, r) => m.UpdateFromResponse(r));
                            break;
                        case "isr":
                            Save<IssueReplyResponse, IssueReply>(data.V, r => r.ServerId, r => new IssueReply(r), (m, r) => m.UpdateFromResponse(r));
                            break;
                        case "lise":
                            Save<LinkIssueEquipmentResponse, LinkIssueEquipment>(data.V, r => r.ServerId, r => new LinkIssueEquipment(r), (m, r) => m.UpdateFromResponse(r));
                            break;
                    }
                }
                // Listeners are told before the queued rows are written below.
                MessagingCenter.Send<ISyncService, string>(this, DOWNLOAD_UPDATED, "ISSUE");

                // Updates and inserts commit together or not at all. The false arguments keep the
                // bulk calls from opening their own inner transactions. "OR REPLACE" lets an
                // insert overwrite a row with the same primary key.
                App.LocalDb.RunInTransaction(() =>
                {
                    App.LocalDb.UpdateAll(updateObjects, false);
                    App.LocalDb.InsertAll(insertObjects, "OR REPLACE", false);
                });
                return true;
            }
            catch (Exception ep)
            {
                // The marker is not moved after a failure, so this count is never reported.
                totalRowInserted = 0;
                StorageHelper.SaveLogToDevice("CRASH get-issues when process data:" + ep.StackTrace);
                return false;
            }
            finally
            {
                // Runs on success and on failure, so the next sync starts with empty queues.
                updateObjects.Clear();
                insertObjects.Clear();
            }
        }

        /// <summary>
        /// Queues a server row: an update of the user's row with its server id, else an insert
        /// owned by the user.
        /// </summary>
        private void Save<TResponse, TModel>(Dictionary<string, object> data, Func<TResponse, int> serverId, Func<TResponse, TModel> create, Action<TModel, TResponse> update)
            where TModel : new()
        {
            // The loose dictionary is turned into the typed response by a JSON round trip that
            // uses the app's deserialize settings.
            var response = JsonConvert.DeserializeObject<TResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
            // Rows with a server id of 0 are dropped.
            if (response == null || serverId(response) == 0)
            {
                return;
            }
            var mapping = App.LocalDb.GetMapping<TModel>();
            // Rows are matched by ServerId and UserId together, so each user keeps a separate copy
            // of a server row. The table name comes from the mapping, so one query serves all
            // three types.
            var model = App.LocalDb.FindWithQuery<TModel>("SELECT * FROM \"" + mapping.TableName + "\" WHERE ServerId = ? AND UserId = ?", serverId(response), CurrentUser.Id);
            if (model == null)
            {
                model = create(response);
                // TModel is only known to have a constructor, so UserId is set through the
                // mapping's column.
                mapping.FindColumnWithPropertyName("UserId").SetValue(model, CurrentUser.Id);
                insertObjects.Add(model);
                totalRowInserted++;
                return;
            }
            update(model, response);
            updateObjects.Add(model);
        }

        /// <summary>
        /// Posts the user's flagged issues, replies, equipment links and issue custom field values
        /// in one body (the server resolves the rows' references to a new issue by its Guid), then
        /// gives each its server id, a new issue its number, points the rows that referred to the
        /// issue by Guid at its server id, and clears the flags. When the server refuses the post,
        /// they go with the next sync.
        /// </summary>
        public async Task<bool> SyncToServer(int method)
        {
            var userId = CurrentUser.Id;
            var issues = App.LocalDb.Table<Issue>().Where(i => i.UserId == userId && i.IsToSync).ToList();
            var replies = App.LocalDb.Table<IssueReply>().Where(r => r.UserId == userId && r.IsToSync).ToList();
            var links = App.LocalDb.Table<LinkIssueEquipment>().Where(l => l.UserId == userId && l.IsToSync).ToList();
            // Only unite links attached to issues are sent, which are the issue custom field
            // values.
            var uniteLinks = App.LocalDb.Table<UniteLink>().Where(l => l.UserId == userId && l.IsToSync && l.LinkTableName == "issue").ToList();

            var @params = new JObject();
            // The first row supplies the property names to leave out. For an empty list the null
            // is never used, because AddList skips empty lists.
            AddList(@params, "issues", issues, issues.FirstOrDefault()?.PropertyIgnore);
            AddList(@params, "issue_replies", replies, replies.FirstOrDefault()?.PropertyIgnore);
            AddList(@params, "link_issue_equipments", links, links.FirstOrDefault()?.PropertyIgnore);
            AddList(@params, "unite_links", uniteLinks, "IsToSync,UserId");
            // When nothing is flagged no request is made, and the push counts as a success.
            if (@params.Count == 0)
            {
                return true;
            }
            // The version fields are added after the check, so on their own they never cause a
            // post.
            @params.Add(new JProperty("api_version", ApiURI.API_MOBILE_TO_SERVER_ISSUE_VERSION));
            @params.Add(new JProperty("appVersion", ApiURI.APP_VERSION));

            var response = await restClient.PostAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_ISSUE(CurrentUserName, Settings.CurrentPassword, method), @params);
            var result = await response.Content.ReadAsStringAsync();
            StorageHelper.SaveLogToDevice("set-issues response:" + result);

            // The body is read and logged before the status is checked. A failure leaves every
            // flag set, so the rows are sent again next time.
            var syncs = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<SetSyncIssueResponse>(result, App.DefaultDeserializeSettings) : null;
            if (syncs == null || syncs.Success != "OK")
            {
                return false;
            }
            foreach (var issue in issues)
            {
                var sync = Match(syncs.Issues, issue.Id);
                if (sync != null)
                {
                    issue.ServerId = sync.ServerId;
                    // A numeric code replaces CodeId: "123" gives 123, while a code such as "A-12"
                    // leaves CodeId unchanged.
                    issue.CodeId = int.TryParse(sync.Code, out var code) ? code : issue.CodeId;
                    // Rows that refer to the issue by its local Guid now get its server id.
                    // MediaLink rows are updated here too, although they are not posted by this
                    // method.
                    App.LocalDb.Execute("UPDATE \"IssueReply\" SET FkIssueServerId = ? WHERE FkIssueAppliId = ? AND UserId = ?", sync.ServerId, issue.Id, userId);
                    App.LocalDb.Execute("UPDATE \"LinkIssueEquipment\" SET FkIssueServerId = ? WHERE FkIssueAppliId = ? AND UserId = ?", sync.ServerId, issue.Id, userId);
                    App.LocalDb.Execute("UPDATE \"UniteLink\" SET FkLinkServerId = ? WHERE FkLinkAppliId = ? AND UserId = ?", sync.ServerId, issue.Id, userId);
                    App.LocalDb.Execute("UPDATE \"MediaLink\" SET FkColumnServerId = ? WHERE FkColumnAppliId = ? AND UserId = ?", sync.ServerId, issue.Id, userId);
                }
                // The flag is cleared even when no reply row matched, so the issue is not sent
                // again.
                issue.IsToSync = false;
                App.LocalDb.Update(issue);
            }
            // When no reply row matches, the row keeps its previous server id but its flag is
            // still cleared.
            MarkSent(replies, syncs.IssueReplies, r => r.Id, (r, sync) => { r.ServerId = sync?.ServerId ?? r.ServerId; r.IsToSync = false; });
            MarkSent(links, syncs.LinkIssueEquipments, l => l.Id, (l, sync) => { l.ServerId = sync?.ServerId ?? l.ServerId; l.IsToSync = false; });
            MarkSent(uniteLinks, syncs.UniteLinks, l => l.Id, (l, sync) => { l.ServerId = sync?.ServerId ?? l.ServerId; l.IsToSync = false; });
            return true;
        }

        private static void AddList<T>(JObject body, string name, List<T> rows, string ignore)
        {
            // An empty list adds no key, so the body stays empty when nothing is flagged.
            if (rows.Count > 0)
            {
                body.Add(new JProperty(name, JArray.FromObject(rows).RemoveEmptyChildren(ignore)));
            }
        }

        /// <summary>
        /// The reply row of a posted row, by its Guid; null without a server id.
        /// </summary>
        private static SetSyncRowResponse Match(List<SetSyncRowResponse> rows, Guid id)
        {
            // A null list gives null. Reply rows whose AppId is not a Guid are skipped, and the
            // first match wins.
            return rows?.FirstOrDefault(r => r.ServerId > 0 && Guid.TryParse(r.AppId, out var appId) && appId == id);
        }

        /// <summary>
        /// Stores each posted row once sent has applied its reply row (null when none).
        /// </summary>
        private static void MarkSent<T>(List<T> rows, List<SetSyncRowResponse> reply, Func<T, Guid> id, Action<T, SetSyncRowResponse> sent)
        {
            foreach (var row in rows)
            {
                sent(row, Match(reply, id(row)));
                // Each row is written on its own, outside any transaction.
                App.LocalDb.Update(row);
            }
        }
    }
}
