/*
 * Keeps chat messages between the signed-in user and other users in the local database, comparing
 * the user's own Id with the senders' and recipients' server ids throughout. GetConversations
 * groups the active messages by the other party, and GetMessages lists one thread with its senders
 * and attachments. AddAttachment copies a picked file into app storage and returns a media and
 * link not yet stored; SaveMessage stores the message with every link in its MediaLinks and each
 * link's media in one transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Xamarin.Essentials;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    public class MessageService : BaseService, IMessageService
    {
        public Task<List<Conversation>> GetConversations()
        {
            var me = CurrentUser.Id;
            var users = Users();
            // The key is the other party: with me = 5, a message 5→9 and one 9→5 both fall under
            // 9. A party missing from the local User table gets a placeholder holding only its
            // ServerId, and each group's last message is the one with the latest AddDate.
            var conversations = Messages()
                .GroupBy(m => m.FkUserFromServerId == me ? m.FkUserToServerId : m.FkUserFromServerId)
                .Select(g => new Conversation
                {
                    User = users.Find(u => u.ServerId == g.Key) ?? new User { ServerId = g.Key },
                    LastMessage = g.OrderBy(m => m.AddDate).Last(),
                })
                .OrderByDescending(c => c.LastMessage.AddDate).ToList();
            return Task.FromResult(conversations);
        }

        public Task<List<Message>> GetMessages(int userServerId)
        {
            var me = CurrentUser.Id;
            var users = Users();
            // Links and media are read once for the whole thread; only active links of the
            // "message" table count.
            var links = App.LocalDb.Table<MediaLink>().Where(l => l.UserId == me && l.LinkTable == "message" && l.IsActif == 1).ToList();
            var medias = App.LocalDb.Table<Media>().Where(m => m.UserId == me).ToList();
            var messages = Messages()
                .Where(m => (m.FkUserFromServerId == me && m.FkUserToServerId == userServerId) || (m.FkUserFromServerId == userServerId && m.FkUserToServerId == me))
                .OrderBy(m => m.AddDate).ToList();
            foreach (var message in messages)
            {
                // UserFrom stays null when the sender is not in the local User table.
                message.UserFrom = users.Find(u => u.ServerId == message.FkUserFromServerId);
                // A link belongs to the message by its Guid, or by server id once the message has
                // one.
                message.MediaLinks = links.Where(l => l.FkColumnAppliId == message.Id || (message.ServerId > 0 && l.FkColumnServerId == message.ServerId)).ToObservableCollection();
                foreach (var link in message.MediaLinks)
                {
                    // Media is matched by Guid or server id and stays null when none is stored.
                    link.Media = medias.Find(m => m.Id == link.FkMediaAppliId || (link.FkMediaServerId > 0 && m.ServerId == link.FkMediaServerId));
                }
            }
            return Task.FromResult(messages);
        }

        /// <summary>
        /// Insert adds the message as a new row, while media and links go through InsertOrReplace,
        /// all in one transaction; MediaLinks must not be null, since the loop walks it.
        /// </summary>
        public Task SaveMessage(Message message)
        {
            App.LocalDb.RunInTransaction(() =>
            {
                App.LocalDb.Insert(message);
                foreach (var link in message.MediaLinks)
                {
                    App.LocalDb.InsertOrReplace(link.Media);
                    App.LocalDb.InsertOrReplace(link);
                }
            });
            // UserFrom is set on the object after the transaction, from the local User table.
            message.UserFrom = Users().Find(u => u.ServerId == message.FkUserFromServerId);
            return Task.CompletedTask;
        }

        public async Task<MediaLink> AddAttachment(Message message, FileResult file)
        {
            byte[] data;
            using (var stream = await file.OpenReadAsync())
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                data = memory.ToArray();
            }
            var media = new Media
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                AccountId = CurrentUser.FkAccountId,
                FileName = file.FileName,
                FileMime = Mime(file.FileName),
                Type = "message",
                Year = DateTime.Today.Year.ToString(),
                Month = DateTime.Today.Month.ToString(),
                AddDate = DateTime.Now,
                EditDate = DateTime.Now,
            };
            // The stored name is the media Guid in N form, a dash and the picked name (32 hex
            // digits, then -photo.jpg), so two files with the same name do not collide.
            media.FilePathStorage = await StorageHelper.SaveFileToLocalStorage(data, media.Id.ToString("N") + "-" + file.FileName);
            // Sent with the message by SyncMessageService, not flagged for the main sync.
            return new MediaLink
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                FkMediaAppliId = media.Id,
                FkColumnAppliId = message.Id,
                LinkTable = "message",
                AddDate = media.AddDate,
                EditDate = media.EditDate,
                Media = media,
            };
        }

        /// <summary>
        /// The type of a file by its extension: images and PDF, else a plain file.
        /// </summary>
        static string Mime(string fileName)
        {
            // The extension keeps its dot and is lower-cased: photo.PNG gives .png and so
            // image/png through Substring(1); a name without extension, or null, gives
            // application/octet-stream.
            var extension = Path.GetExtension(fileName ?? "").ToLowerInvariant();
            return extension == ".jpg" || extension == ".jpeg" ? "image/jpeg"
                : extension == ".png" || extension == ".gif" ? "image/" + extension.Substring(1)
                : extension == ".pdf" ? "application/pdf"
                : "application/octet-stream";
        }

        /// <summary>
        /// Every active message of the user, sent and received.
        /// </summary>
        List<Message> Messages()
        {
            var userId = CurrentUser.Id;
            return App.LocalDb.Table<Message>().Where(m => m.UserId == userId && m.IsActif == 1).ToList();
        }

        /// <summary>
        /// Other users known on the device, in rows owned by the signed-in user and matched
        /// elsewhere by ServerId.
        /// </summary>
        List<User> Users()
        {
            var userId = CurrentUser.Id;
            return App.LocalDb.Table<User>().Where(u => u.UserId == userId).ToList();
        }
    }
}
