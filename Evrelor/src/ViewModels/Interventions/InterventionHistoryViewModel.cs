/*
 * Shows the history of one intervention. InitAsync takes the intervention from the navigation
 * parameters and calls GetHistory, which the sync command also calls. GetHistory asks the
 * intervention service on a worker thread, using the intervention's server id. Back on the main
 * thread it hides the loading dialog and replaces the bound InterventionHistory with one item per
 * returned record.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Interventions
{
    /// <summary>
    /// The done interventions at the same address as the given one, asked from the server when the
    /// page opens and again with the sync button.
    /// </summary>
    public class InterventionHistoryViewModel : BaseViewModel
    {
        private readonly IInterventionService interventionService;

        private Intervention intervention;
        public Intervention Intervention
        {
            get => intervention;
            set => SetProperty(ref intervention, value);
        }

        private ObservableCollection<InterventionHistoryItem> interventionHistory = new ObservableCollection<InterventionHistoryItem>();
        public ObservableCollection<InterventionHistoryItem> InterventionHistory
        {
            get => interventionHistory;
            set => SetProperty(ref interventionHistory, value);
        }

        public ICommand GetHistoryCommand { get; }

        public InterventionHistoryViewModel(IInterventionService interventionService)
        {
            this.interventionService = interventionService;
            GetHistoryCommand = new Command(GetHistory);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            // Intervention must be set before GetHistory runs, because GetHistory reads its
            // ServerId.
            Intervention = parameters.GetValue<Intervention>(ContentKey.SELECTED_INTERVENTION);
            GetHistory(null);
        }

        private void GetHistory(object sender)
        {
            // Without a network nothing is requested and the rows already shown stay as they are.
            if (!ConnectivityHelper.IsNetworkAvailable(true))
            {
                return;
            }
            UserDialogs.Instance.Loading("alert_message_get_history".GetValue()).Show();
            // The id is read here, on the calling thread, before the work moves to the thread
            // pool.
            var serverId = Intervention.ServerId;
            Task.Run(() => interventionService.GetInterventionHistory(serverId)).ContinueWith(task =>
            {
                // The continuation runs off the main thread, so the dialog and the bound
                // collection are touched only inside this main-thread call.
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.Loading().Hide();
                    // Reading task.Result of a faulted or cancelled task would throw, so the
                    // status is checked first. A failure or a null answer gives null and the old
                    // rows stay, while the dialog is hidden in every case.
                    var interventions = task.Status == TaskStatus.RanToCompletion ? task.Result?.Interventions : null;
                    if (interventions != null)
                    {
                        // Each server record is wrapped in a new Intervention and then an
                        // InterventionHistoryItem; assigning a new collection raises the change
                        // for the view.
                        InterventionHistory = interventions.Select(r => new InterventionHistoryItem(new Intervention(r))).ToObservableCollection();
                    }
                });
            });
        }
    }
}
