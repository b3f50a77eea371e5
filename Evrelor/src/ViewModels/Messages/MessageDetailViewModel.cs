/*
 * Loads the thread for the conversation passed in and keeps a fresh draft addressed to that user's
 * server id. After each accepted send it appends the sent message to the list instead of
 * reloading. The base class does the validation and storage, and MESSAGE_CHANGED also lets the
 * conversation list refresh.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Messages
{
    /// <summary>
    /// A conversation (SELECTED_CONVERSATION): the messages exchanged with that user, oldest first,
    /// and a reply with its files. A sent reply joins the end of the thread and MESSAGE_CHANGED
    /// scrolls the page there.
    /// </summary>
    public class MessageDetailViewModel : ComposeMessageViewModel
    {
        private int userServerId;

        private ObservableCollection<Message> messages = new ObservableCollection<Message>();
        public ObservableCollection<Message> Messages
        {
            get => messages;
            set => SetProperty(ref messages, value);
        }

        public ICommand SendMessageCommand { get; }

        public MessageDetailViewModel(IMessageService messageService, ISyncMessageService syncMessageService)
            : base(messageService, syncMessageService)
        {
            SendMessageCommand = new AwaitCommand(SendMessage);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var conversation = parameters?.GetValue<Conversation>(ContentKey.SELECTED_CONVERSATION);
            Title = conversation.Title;
            userServerId = conversation.User.ServerId;
            // .Result waits for the load synchronously, so the list is filled before InitAsync
            // returns.
            Messages = messageService.GetMessages(userServerId).Result.ToObservableCollection();
            NewMessage = Draft(userServerId);
        }

        private async void SendMessage(object sender, TaskCompletionSource<bool> tcs)
        {
            if (await Send())
            {
                // The object that was stored is the one added to the list, and only then is it
                // replaced by a new draft, so the next reply gets its own Guid.
                Messages.Add(NewMessage);
                NewMessage = Draft(userServerId);
                MessagingCenter.Send(this, MessageKey.MESSAGE_CHANGED);
            }
            tcs.SetResult(true);
        }
    }
}
