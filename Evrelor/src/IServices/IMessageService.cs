using System.Collections.Generic;
using System.Threading.Tasks;
using Evrelor.Models;
using Xamarin.Essentials;

namespace Evrelor.IServices
{
    /// <summary>
    /// The signed-in user's messages on the device.
    /// </summary>
    public interface IMessageService
    {
        /// <summary>
        /// One conversation per user messages were exchanged with, the latest first.
        /// </summary>
        Task<List<Conversation>> GetConversations();

        /// <summary>
        /// The messages exchanged with that user, oldest first, with their sender and files.
        /// </summary>
        Task<List<Message>> GetMessages(int userServerId);

        /// <summary>
        /// Stores a new message and its files, flagged to be sent.
        /// </summary>
        Task SaveMessage(Message message);

        /// <summary>
        /// Copies a picked file into the app's files and gives the link that attaches it to the
        /// message (stored with the message).
        /// </summary>
        Task<MediaLink> AddAttachment(Message message, FileResult file);
    }
}
