/*
 * Starts a draft with no recipient (server id 0) and listens for the user look-up page's
 * USER_SELECTED to set the recipient; the subscription is dropped when the page is popped. Send
 * checks the title and recipient here and copies the recipient's server id onto the draft. The
 * text check, storage and sending are left to the base class, and on success the page notifies
 * MESSAGE_CHANGED and pops.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Shared;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Messages
{
    /// <summary>
    /// A new message: its title, the user it goes to (picked in the user look-up), its text and
    /// files. Send refuses a message without title, recipient or text; a sent one closes the page.
    /// </summary>
    public class NewMessageViewModel : ComposeMessageViewModel
    {
        private User userReceive;
        public User UserReceive
        {
            get => userReceive;
            set => SetProperty(ref userReceive, value);
        }

        public ICommand AddUserCommand { get; }
        public ICommand SendMessageCommand { get; }
        public ICommand CancelCommand { get; }

        public NewMessageViewModel(IMessageService messageService, ISyncMessageService syncMessageService)
            : base(messageService, syncMessageService)
        {
            AddUserCommand = new AwaitCommand(AddUser);
            SendMessageCommand = new AwaitCommand(SendMessage);
            CancelCommand = new AwaitCommand(Cancel);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            NewMessage = Draft(0);
            // The subscription is made on each InitAsync; OnPopped removes it so a closed page no
            // longer takes selections.
            RegisterMessagingCenter<UserLookUpViewModel, User>(this, MessageKey.USER_SELECTED, (sender, user) => UserReceive = user);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<UserLookUpViewModel, User>(this, MessageKey.USER_SELECTED);
        }

        private async void AddUser(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<UserLookUpViewModel>();
            tcs.SetResult(true);
        }

        private async void SendMessage(object sender, TaskCompletionSource<bool> tcs)
        {
            // The checks run in order and only the first failure is shown: with a blank title and
            // no recipient, only the title alert appears.
            var missing = string.IsNullOrWhiteSpace(NewMessage.Title) ? "alert_text_title_is_empty"
                : UserReceive == null ? "alert_text_an_user_to_send"
                : null;
            if (missing != null)
            {
                await CoreMethods.DisplayAlert("alert_title_messages".GetValue(), missing.GetValue(), "alert_message_ok".GetValue());
            }
            else
            {
                // The id is copied only at this point, so the recipient can be changed any number
                // of times before sending. If Send refuses the text, the id stays set on the
                // draft.
                NewMessage.FkUserToServerId = UserReceive.ServerId;
                if (await Send())
                {
                    MessagingCenter.Send(this, MessageKey.MESSAGE_CHANGED);
                    await CoreMethods.PopViewModel();
                }
            }
            tcs.SetResult(true);
        }

        private async void Cancel(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PopViewModel();
            tcs.SetResult(true);
        }
    }
}
