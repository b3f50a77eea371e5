/*
 * Backs a reply-entry page where both commands close the page. The add command first broadcasts
 * the entered text through MessagingCenter under REPLY_CHANGED, so any subscriber receives it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Issues
{
    public class AddReplyViewModel : BaseViewModel
    {

        public ICommand CancelCommand { get; set; }
        public ICommand AddCommand { get; set; }

        public string textinput { get; set; }

        public AddReplyViewModel()
        {
             CancelCommand = new AwaitCommand(CancelHandle);
            AddCommand = new AwaitCommand(AddHandle);
        }

        /// <summary>
        /// Null or empty text sends no message, but the page is still popped, and the
        /// TaskCompletionSource is completed only after the pop has been awaited.
        /// </summary>
        private async void AddHandle(object obj, TaskCompletionSource<bool> tcs)
        {
            if (!string.IsNullOrEmpty(this.textinput))
            {
                MessagingCenter.Send<AddReplyViewModel, string>(this, MessageKey.REPLY_CHANGED, (string)this.textinput);
            }
            await CoreMethods.PopViewModel(false, true);
            tcs.TrySetResult(true);
        }

        private async void CancelHandle(object obj, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PopViewModel(false, true);
            tcs.TrySetResult(true);
        }
    }
}
