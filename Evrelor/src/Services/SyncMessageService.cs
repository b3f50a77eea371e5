/*
 * Uploads the signed-in user's flagged messages together with their attached media and media
 * links, then downloads the user's messages. SyncFromServer always calls SyncToServer first and
 * ignores its result. It then asks get-messages with "0", so no marker is read or stored.
 * Downloaded messages are inserted when unknown and updated when known, unless they still wait to
 * be sent. SyncToServer posts one body and, after an "OK" reply, writes server ids into each
 * message, media and link, then the links' foreign server ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using Evrelor.Models.SetSync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    /// <summary>
    /// The messages: the ones written here (with their files) to set-messages, then every message
    /// of the user from get-messages (messages have no sync marker of their own).
    /// </summary>
    public class SyncMessageService : BaseService, ISyncMessageService
    {
        /// <summary>
        /// Names left out of the posted rows.
        /// </summary>
        const string PostIgnore = "IsToSync,UserId,AccountId,FilePathStorage,IsDelete,IsInSync";

        public async Task<bool> SyncFromServer(int method)
        {
            // Runs on every sync, first one included, and a failed upload does not stop the
            // download.
            await SyncToServer(method);

            // The since-value is always "0"; nothing like the other services' markers is kept for
            // messages.
            var result = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_MESSAGE(CurrentUserName, CurrentPassword, method, "0"));
            // Trim lets "[]" surrounded by whitespace also count as empty.
            if (string.IsNullOrWhiteSpace(result) || result.Trim() == "[]")
            {
                return true;
            }
            StorageHelper.SaveLogToDevice("get-messages response:" + result);
            var userId = CurrentUser.Id;
            // All groups are flattened, and only non-null rows typed "msg" are kept.
            foreach (var data in SyncData.FromJson(result).Values.SelectMany(list => list).Where(d => d?.V != null && d.I == "msg"))
            {
                var response = JsonConvert.DeserializeObject<MessageResponse>(JsonConvert.SerializeObject(data.V), App.DefaultDeserializeSettings);
                if (response == null || response.ServerId == 0)
                {
                    continue;
                }
                // The lookup is first by this user's ServerId. Failing that, K is parsed as a Guid
                // and looked up with Find, a lookup that does not check UserId.
                var message = App.LocalDb.Table<Message>().FirstOrDefault(m => m.UserId == userId && m.ServerId == response.ServerId)
                    ?? (Guid.TryParse(response.K, out var id) ? App.LocalDb.Find<Message>(id) : null);
                if (message == null)
                {
                    // Rows are written one at a time, with no batch and no rollback.
                    App.LocalDb.Insert(new Message(response) { UserId = userId });
                }
                else if (!message.IsToSync)
                {
                    // Reached only for rows no longer flagged; a row with unsent local changes
                    // keeps them, and the server copy is ignored.
                    message.UpdateFromResponse(response);
                    App.LocalDb.Update(message);
                }
            }
            return true;
        }

        /// <summary>
        /// Posts the flagged messages with their files and links in one body (the server stores
        /// the messages first, so the links find them), then gives each row its server id.
        /// </summary>
        public async Task<bool> SyncToServer(int method)
        {
            var userId = CurrentUser.Id;
            var messages = App.LocalDb.Table<Message>().Where(m => m.UserId == userId && m.IsToSync).ToList();
            if (messages.Count == 0)
            {
                return true;
            }
            var ids = messages.Select(m => m.Id).ToList();
            // The database query filters on user and "message" links. The check against the
            // flagged message ids runs in memory after ToList.
            var links = App.LocalDb.Table<MediaLink>().Where(l => l.UserId == userId && l.LinkTable == "message").ToList().Where(l => ids.Contains(l.FkColumnAppliId)).ToList();
            // Links whose media row is not found stay in the links list but add no media.
            var medias = links.Select(l => App.LocalDb.Find<Media>(l.FkMediaAppliId)).Where(m => m != null).ToList();
            // A null path becomes "", which File.Exists rejects. A file that exists is read whole
            // into memory and base64-encoded into FileData.
            foreach (var media in medias.Where(m => File.Exists(m.FilePathStorage ?? "")))
            {
                media.FileData = Convert.ToBase64String(File.ReadAllBytes(media.FilePathStorage));
            }
            // The same PostIgnore names are passed for all three arrays.
            var body = new JObject
            {
                { "messages", JArray.FromObject(messages).RemoveEmptyChildren(PostIgnore) },
                { "medias", JArray.FromObject(medias).RemoveEmptyChildren(PostIgnore) },
                { "media_links", JArray.FromObject(links).RemoveEmptyChildren(PostIgnore) },
                { "api_version", ApiURI.API_MOBILE_TO_SERVER_MESSAGE_VERSION },
                { "appVersion", ApiURI.APP_VERSION },
            };

            using (var response = await restClient.PostAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_MESSAGE(CurrentUserName, CurrentPassword, method), body))
            {
                var content = await response.Content.ReadAsStringAsync();
                StorageHelper.SaveLogToDevice("set-messages response:" + content);
                var reply = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<SetSyncMessageResponse>(content, App.DefaultDeserializeSettings) : null;
                // A failed status or an unreadable reply gives null, which is not "OK", so false
                // is returned and every message stays flagged.
                if (reply?.Success != "OK")
                {
                    return false;
                }
                foreach (var message in messages)
                {
                    // A message with no answered server id keeps its old one but is still
                    // unflagged.
                    message.ServerId = ServerId(reply.Messages, message.Id) ?? message.ServerId;
                    message.IsToSync = false;
                    App.LocalDb.Update(message);
                }
                // Media rows have no flag to clear here; only their ServerId is saved.
                foreach (var media in medias)
                {
                    media.ServerId = ServerId(reply.Medias, media.Id) ?? media.ServerId;
                    App.LocalDb.Update(media);
                }
                foreach (var link in links)
                {
                    link.ServerId = ServerId(reply.MediaLinks, link.Id) ?? link.ServerId;
                    // Both foreign server ids come from the rows updated in the two loops above,
                    // so this loop must run after them. Every link came from a flagged message, so
                    // the message Find succeeds.
                    link.FkMediaServerId = medias.Find(m => m.Id == link.FkMediaAppliId)?.ServerId ?? link.FkMediaServerId;
                    link.FkColumnServerId = messages.Find(m => m.Id == link.FkColumnAppliId).ServerId;
                    App.LocalDb.Update(link);
                }
            }
            return true;
        }

        /// <summary>
        /// The server id given to the posted row with that Guid.
        /// </summary>
        static int? ServerId(List<SetSyncRowResponse> rows, Guid id)
        {
            // A null list gives null, and reply rows with ServerId 0 are passed over, so callers
            // keep the old value.
            return rows?.FirstOrDefault(r => r.ServerId > 0 && Guid.TryParse(r.AppId, out var appId) && appId == id)?.ServerId;
        }
    }
}
