/*
 * Search runs on first init and again whenever SearchKey changes: it reads the current user's
 * active contracts from the local database, filters them in memory by the search text, sorts them
 * by CodeId and replaces the whole bound list. Choosing a contract publishes it through
 * MessagingCenter and then pops the page. MessagingCenter delivers synchronously, so listeners
 * receive the contract while this page is still on the stack. Cancel only pops.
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
    /// Picks a contract: the active contracts whose number, code or title holds the search text
    /// (all of them for a blank one). A tapped contract is sent as CONTRACT_SELECTED and the page
    /// closes.
    /// </summary>
    public class ContractLookUpViewModel : BaseViewModel
    {
        public string TitleSearchContract => Settings.Terminology.GetTitleListContract;

        private string searchKey;
        public string SearchKey
        {
            get => searchKey;
            // Search is passed as the setter's change callback, so the list is rebuilt on the
            // calling thread as the key is typed.
            set => SetProperty(ref searchKey, value, nameof(SearchKey), Search);
        }

        private ObservableCollection<Contract> listContract = new ObservableCollection<Contract>();
        public ObservableCollection<Contract> ListContract
        {
            get => listContract;
            set => SetProperty(ref listContract, value);
        }

        public ICommand ContractSelectedCommand { get; }
        public ICommand CancelSearchCommand { get; }

        public ContractLookUpViewModel()
        {
            ContractSelectedCommand = new AwaitCommand<Contract>(SelectContract);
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
            // Only the user and active conditions run in the database query; after ToList the text
            // match runs in memory. CodeId is compared as text against the trimmed key, so the key
            // " 12 " matches CodeId 312. ConCode and Title go through UnSignContains with the
            // untrimmed key, and a null value is treated as empty.
            ListContract = App.LocalDb.Table<Contract>().Where(c => c.UserId == userId && c.IsActif == 1).ToList()
                .Where(c => string.IsNullOrWhiteSpace(SearchKey) || c.CodeId.ToString().Contains(SearchKey.Trim())
                    || (c.ConCode ?? "").UnSignContains(SearchKey) || (c.Title ?? "").UnSignContains(SearchKey))
                .OrderBy(c => c.CodeId).ToObservableCollection();
        }

        private async void SelectContract(Contract contract, TaskCompletionSource<bool> tcs)
        {
            // The type arguments are inferred as ContractLookUpViewModel and Contract, so a
            // subscriber must use the same pair to receive the contract.
            MessagingCenter.Send(this, MessageKey.CONTRACT_SELECTED, contract);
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
