/*
 * Search runs on init and again on every change of SearchKey: it reads the active User rows whose
 * UserId equals the current user's id, filters them in memory by name and replaces the bound list,
 * sorted by FullName. Choosing a user publishes it through MessagingCenter and then pops the page.
 * Cancel only pops.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Shared
{
    /// <summary>
    /// Picks an employee of the workspace: the active users whose name holds the search text (all
    /// of them for a blank one). A tapped user is sent as USER_SELECTED and the page closes.
    /// </summary>
    public class UserLookUpViewModel : BaseViewModel
    {
        public string TitleSearchUser => Settings.Terminology.GetTitleSearchUser;

        private string searchKey;
        public string SearchKey
        {
            get => searchKey;
            set => SetProperty(ref searchKey, value, nameof(SearchKey), Search);
        }

        private ObservableCollection<User> listUser = new ObservableCollection<User>();
        public ObservableCollection<User> ListUser
        {
            get => listUser;
            set => SetProperty(ref listUser, value);
        }

        public ICommand UserSelectedCommand { get; }
        public ICommand CancelSearchCommand { get; }

        public UserLookUpViewModel()
        {
            UserSelectedCommand = new AwaitCommand<User>(SelectUser);
            CancelSearchCommand = new AwaitCommand(Cancel);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            Search();
        }

        private void Search()
        {
            var userId = CurrentUser.Id;
            // The database applies only the id and active filters. A null FullName matches as
            // empty, so such a user is shown only when the key is blank. The default string
            // ordering puts null names first, before "Anna".
            ListUser = App.LocalDb.Table<User>().Where(u => u.UserId == userId && u.IsActif == 1).ToList()
                .Where(u => string.IsNullOrWhiteSpace(SearchKey) || (u.FullName ?? "").UnSignContains(SearchKey))
                .OrderBy(u => u.FullName).ToObservableCollection();
        }

        private async void SelectUser(User user, TaskCompletionSource<bool> tcs)
        {
            // The type arguments are inferred as UserLookUpViewModel and User, and a subscriber
            // must use the same pair.
            MessagingCenter.Send(this, MessageKey.USER_SELECTED, user);
            await CoreMethods.PopViewModel();
            tcs.SetResult(true);
        }

        private async void Cancel(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PopViewModel();
            tcs.SetResult(true);
        }
    }
}
