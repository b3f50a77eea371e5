/*
 * Search runs on init and on every change of SearchKey. It leaves the matching to
 * IGroupService.SearchGroup, passing the current user's id and the raw key, and replaces the bound
 * list with the result. Choosing a group publishes the Category through MessagingCenter and then
 * pops the page. Cancel only pops.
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

namespace Evrelor.ViewModels.Shared
{
    /// <summary>
    /// Picks an intervention group: the user's groups whose title holds the search text (all of
    /// them for a blank one). A tapped group is sent as GROUP_SELECTED and the page closes.
    /// </summary>
    public class GroupLookUpViewModel : BaseViewModel
    {
        private readonly IGroupService groupService;

        public string LabelTextInterventionGroup => Settings.Terminology.GetInterventionGroupSingularName;

        private string searchKey;
        public string SearchKey
        {
            get => searchKey;
            // The change callback reruns Search for every new key, and each run waits for the
            // service on the calling thread.
            set => SetProperty(ref searchKey, value, nameof(SearchKey), Search);
        }

        private ObservableCollection<Category> listGroup = new ObservableCollection<Category>();
        public ObservableCollection<Category> ListGroup
        {
            get => listGroup;
            set => SetProperty(ref listGroup, value);
        }

        public ICommand GroupSelectedCommand { get; }
        public ICommand CancelSearchCommand { get; }

        public GroupLookUpViewModel(IGroupService groupService)
        {
            this.groupService = groupService;
            GroupSelectedCommand = new AwaitCommand<Category>(SelectGroup);
            CancelSearchCommand = new AwaitCommand(Cancel);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            Search();
        }

        private void Search()
        {
            // Reading Result blocks until the service's task finishes, and an exception from the
            // service arrives here wrapped in an AggregateException. The key is passed as is,
            // which includes null before anything is typed.
            ListGroup = groupService.SearchGroup(CurrentUser.Id, SearchKey).Result.ToObservableCollection();
        }

        private async void SelectGroup(Category group, TaskCompletionSource<bool> tcs)
        {
            // The payload type is inferred as Category, so a subscriber must register with
            // GroupLookUpViewModel and Category to receive it.
            MessagingCenter.Send(this, MessageKey.GROUP_SELECTED, group);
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
