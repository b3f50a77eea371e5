using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Shared;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Messages
{
    /// <summary>
    /// Writing a message, for the conversation and the new message: the draft and its files (a
    /// picked file is attached, a tapped one opens, its cross takes it off before sending), and
    /// the send: a message without text is refused; otherwise it is stored and sent at once, or
    /// with the next sync when it cannot be sent now.
    /// </summary>
    public abstract class ComposeMessageViewModel : BaseViewModel
    {
        protected readonly IMessageService messageService;
        private readonly ISyncMessageService syncMessageService;

        private Message newMessage;
        public Message NewMessage
        {
            get => newMessage;
            set => SetProperty(ref newMessage, value);
        }

        public ICommand AttachFileCommand { get; }
        public ICommand DeleteMediaCommand { get; }
        public ICommand ViewMediaCommand { get; }

        protected ComposeMessageViewModel(IMessageService messageService, ISyncMessageService syncMessageService)
        {
            this.messageService = messageService;
            this.syncMessageService = syncMessageService;
            AttachFileCommand = new AwaitCommand(AttachFile);
            DeleteMediaCommand = new Command<MediaLink>(DeleteMedia);
            ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
        }

        /// <summary>
        /// A new message of the signed-in user to that user (0 = not chosen yet).
        /// </summary>
        protected Message Draft(int userServerId)
        {
            return new Message { Id = Guid.NewGuid(), UserId = CurrentUser.Id, FkUserFromServerId = CurrentUser.Id, FkUserToServerId = userServerId, IsToSync = true };
        }

        /// <summary>
        /// Stores the draft and starts sending it; false, after an alert, when it has no text.
        /// </summary>
        protected async Task<bool> Send()
        {
            if (string.IsNullOrWhiteSpace(NewMessage.Content))
            {
                await CoreMethods.DisplayAlert("alert_title_messages".GetValue(), "alert_text_content_is_empty".GetValue(), "alert_message_ok".GetValue());
                return false;
            }
            NewMessage.AddDate = NewMessage.EditDate = DateTime.Now;
            await messageService.SaveMessage(NewMessage);
            _ = Task.Run(async () =>
            {
                try
                {
                    await syncMessageService.SyncToServer(2);
                }
                catch (Exception exception)
                {
                    // Still flagged: it goes with the next sync.
                    StorageHelper.SaveLogToDevice("CRASH set-messages:" + exception);
                }
            });
            return true;
        }

        private async void AttachFile(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                var file = await FilePicker.PickAsync();
                if (file != null)
                {
                    NewMessage.MediaLinks.Add(await messageService.AddAttachment(NewMessage, file));
                    NewMessage.OnPropertyChanged(nameof(Message.MediaLinks));
                }
            }
            catch (Exception exception)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + exception.StackTrace);
            }
            tcs.SetResult(true);
        }

        private void DeleteMedia(MediaLink link)
        {
            NewMessage.MediaLinks.Remove(link);
            NewMessage.OnPropertyChanged(nameof(Message.MediaLinks));
        }

        private async void ViewMedia(MediaLink link, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<MediaDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_MEDIA, link }, { ContentKey.LOCK_MEDIA, true } });
            tcs.SetResult(true);
        }
    }
}
