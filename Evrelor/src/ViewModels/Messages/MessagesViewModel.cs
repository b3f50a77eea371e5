/*
 * Shows the conversation list from the message service and keeps it current. The list reloads on
 * start, after a message sync, and whenever either compose page sends MESSAGE_CHANGED. Each reload
 * replaces the whole collection rather than editing it. Tapping a row pushes the conversation page
 * with that conversation; the round button pushes an empty new-message page.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.ViewModels.Messages
{
    /// <summary>
    /// The conversations (menu id 4): one row per user messages were exchanged with, with the
    /// latest message, the latest first. A tapped row opens the conversation, the round button a
    /// new message; the sync button sends what was written here and fetches the messages.
    /// </summary>
    public class MessagesViewModel : BaseViewModel
    {
        private readonly IMessageService messageService;

        private ObservableCollection<Conversation> listMessageByUser = new ObservableCollection<Conversation>();
        public ObservableCollection<Conversation> ListMessageByUser
        {
            get => listMessageByUser;
            set => SetProperty(ref listMessageByUser, value);
        }

        public ICommand GetSyncCommand { get; }
        public ICommand ViewMessageCommand { get; }
        public ICommand CreateNewMessageCommand { get; }

        public MessagesViewModel(IMessageService messageService)
        {
            this.messageService = messageService;
            GetSyncCommand = new Command(GetSync);
            ViewMessageCommand = new AwaitCommand<Conversation>(ViewMessage);
            CreateNewMessageCommand = new AwaitCommand(CreateNewMessage);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            // The two senders are registered separately because MessagingCenter matches on the
            // sender type; a send with the same key from any other type is not heard.
            RegisterMessagingCenter<MessageDetailViewModel>(this, MESSAGE_CHANGED, sender => GetConversations());
            RegisterMessagingCenter<NewMessageViewModel>(this, MESSAGE_CHANGED, sender => GetConversations());
            GetConversations();
        }

        private void GetSync(object sender)
        {
            // Only the Message sync type is fetched, and the list reloads when it completes. No
            // error handler is given, so nothing here reacts to a failed sync.
            syncService.SyncFromServer(syncType: Common.SyncType.Message,
                onSyncComplete: GetConversations,
                onErrorHandler: null);
        }

        private void GetConversations()
        {
            // Blocks on the service result, then replaces the collection, so the setter's change
            // notification rebinds the list.
            ListMessageByUser = messageService.GetConversations().Result.ToObservableCollection();
        }

        private async void ViewMessage(Conversation conversation, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<MessageDetailViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_CONVERSATION, conversation } });
            tcs.SetResult(true);
        }

        private async void CreateNewMessage(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewMessageViewModel>();
            tcs.SetResult(true);
        }
    }
}
