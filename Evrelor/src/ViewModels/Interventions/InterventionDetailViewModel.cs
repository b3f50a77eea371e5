using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Services;
using Evrelor.ViewModels.Shared;
using Evrelor.Views.Popups;
using Rg.Plugins.Popup.Services;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Interventions
{
    /// <summary>
    /// One intervention read from the local database with its relations and its rating. A rating
    /// given here is stored for the next sync; the pages of the "More" block open with this
    /// intervention.
    /// </summary>
    public class InterventionDetailViewModel : BaseViewModel
    {
        private readonly IInterventionService interventionService;
        private readonly IRatingsService ratingsService;

        private Intervention intervention;
        public Intervention Intervention
        {
            get => intervention;
            set => SetProperty(ref intervention, value, nameof(Intervention), () => OnPropertyChanged(nameof(CanAssignToMe)));
        }

        /// <summary>
        /// Nobody is assigned to the intervention yet, so the user can take it.
        /// </summary>
        public bool CanAssignToMe => Intervention != null && Intervention.FkUserServerlId == 0 && Intervention.FkUserAppId == Guid.Empty;

        private Ratings rating = new Ratings();
        public Ratings Rating
        {
            get => rating;
            set => SetProperty(ref rating, value);
        }

        private ObservableCollection<MediaLink> mediaLinks = new ObservableCollection<MediaLink>();
        public ObservableCollection<MediaLink> MediaLinks
        {
            get => mediaLinks;
            set => SetProperty(ref mediaLinks, value);
        }

        public bool CanCreateIntervention => Settings.HasPermission(MODULE_ROLE.Intervention, USER_PERMISSION.Create);

        public bool CanCreateInvoice => AppSettings.InvoiceIsActive && Settings.HasPermission(MODULE_ROLE.Invoice, USER_PERMISSION.Create);

        public string ButtonTextAddQuickIntervention => TranslateExtension.GetValue("button_text_add_quick_intervention");

        public string TextVehicle => Settings.Terminology.GetVehicleName;

        public string TextEquipment => Settings.Terminology.GetEquipmentName;

        public string TextProducts => Settings.Terminology.GetProductName;

        public string TextMedia => Settings.Terminology.GetMediaName;

        public string LabelTextInterventionGroup => Settings.Terminology.GetInterventionGroupSingularName;

        public ICommand ViewHistoryCommand { get; }
        public ICommand CreateDuplicateInterventionCommand { get; }
        public ICommand CreateInterventionFromOldInterventionCommand { get; }
        public ICommand GenarateCommand { get; }
        public ICommand RatingInterventionCommand { get; }
        public ICommand ViewInterventionGroupCommand { get; }
        public ICommand OpenEquipmentDetail { get; }
        public ICommand ViewIssueCommand { get; }
        public ICommand ViewMediaCommand { get; }
        public ICommand AssignToMeCommand { get; }

        public InterventionDetailViewModel(IInterventionService interventionService, IRatingsService ratingsService)
        {
            this.interventionService = interventionService;
            this.ratingsService = ratingsService;
            ViewHistoryCommand = new AwaitCommand(ViewHistory);
            CreateDuplicateInterventionCommand = new AwaitCommand((sender, tcs) => OpenNewIntervention(NewInterventionViewModel.FormMode.Duplicate, tcs));
            CreateInterventionFromOldInterventionCommand = new AwaitCommand((sender, tcs) => OpenNewIntervention(NewInterventionViewModel.FormMode.QuickNew, tcs));
            GenarateCommand = new AwaitCommand(GenerateInvoice);
            RatingInterventionCommand = new AwaitCommand(RateIntervention);
            ViewInterventionGroupCommand = new AwaitCommand(ViewInterventionGroup);
            OpenEquipmentDetail = new AwaitCommand<LinkInterventionEquipment>(ViewEquipment);
            ViewIssueCommand = new AwaitCommand(ViewIssue);
            ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
            AssignToMeCommand = new AwaitCommand(AssignToMe);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            Show(parameters.GetValue<Intervention>(ContentKey.SELECTED_INTERVENTION));
            RegisterMessagingCenter<SyncDataService>(this, MessageKey.INTERVENTION_CHANGED, sender => Reload());
            RegisterMessagingCenter<NewInterventionViewModel>(this, MessageKey.INTERVENTION_CHANGED, sender => Reload());
            RegisterMessagingCenter<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, OnMediaSaved);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<SyncDataService>(this, MessageKey.INTERVENTION_CHANGED);
            MessagingCenter.Unsubscribe<NewInterventionViewModel>(this, MessageKey.INTERVENTION_CHANGED);
            MessagingCenter.Unsubscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED);
        }

        private void Show(Intervention item)
        {
            Intervention = item;
            MediaLinks = item?.MediaLinks ?? new ObservableCollection<MediaLink>();
            // A file not on the device yet is fetched as the expense detail does; its tile shows
            // the picture once stored.
            foreach (var link in MediaLinks.Where(l => l.Media != null && string.IsNullOrEmpty(l.Media.FilePathStorage) && !string.IsNullOrEmpty(l.Media.FileName)))
            {
                syncService.SyncMediaFromServer(link.Media, false);
            }
            Rating = (item == null ? null : ratingsService.GetRatingsByIntervention(item.Id).Result) ?? new Ratings();
        }

        /// <summary>
        /// Reads the intervention again after a sync or a change elsewhere.
        /// </summary>
        private void Reload()
        {
            if (Intervention == null)
            {
                return;
            }
            var id = Intervention.Id;
            Task.Run(() => interventionService.GetIntervention(id)).ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion && task.Result != null)
                {
                    Device.BeginInvokeOnMainThread(() => Show(task.Result));
                }
            });
        }

        private NavigationParameters WithIntervention()
        {
            return new NavigationParameters { { ContentKey.SELECTED_INTERVENTION, Intervention } };
        }

        private async void ViewInterventionGroup(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<InterventionGroupViewModel>(WithIntervention());
            tcs.SetResult(true);
        }

        /// <summary>
        /// The popup's Save stores the stars and comment as this intervention's rating, flagged
        /// for the next sync, and closes the popup.
        /// </summary>
        private async void RateIntervention(object sender, TaskCompletionSource<bool> tcs)
        {
            var popup = new RatingInterventionPopup(new Ratings());
            popup.OnSaveButton += async (s, e) =>
            {
                var given = (Ratings)s;
                given.Id = Guid.NewGuid();
                given.FkInterventionId = Intervention.ServerId;
                given.FkInterventionAppliId = Intervention.Id;
                given.UserId = CurrentUser.Id;
                given.EditDate = DateTime.Now;
                given.IsToSync = true;
                App.LocalDb.InsertOrReplace(given);
                Rating = given;
                MessagingCenter.Send(this, MessageKey.INTERVENTION_CHANGED);
                await PopupNavigation.Instance.PopAsync();
            };
            await PopupNavigation.Instance.PushAsync(popup);
            tcs.SetResult(true);
        }

        private async void ViewHistory(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<InterventionHistoryViewModel>(WithIntervention());
            tcs.SetResult(true);
        }

        /// <summary>
        /// The toolbar's Edit: the intervention's form in edit mode.
        /// </summary>
        public void Edit()
        {
            OpenNewIntervention(NewInterventionViewModel.FormMode.Edit, new TaskCompletionSource<bool>());
        }

        /// <summary>
        /// The intervention form with this intervention: to edit it, to duplicate it, or a quick
        /// new one at the same place.
        /// </summary>
        private async void OpenNewIntervention(NewInterventionViewModel.FormMode mode, TaskCompletionSource<bool> tcs)
        {
            var parameters = WithIntervention();
            parameters.Add(ContentKey.INTERVENTION_MODE, mode);
            await CoreMethods.PushViewModel<NewInterventionViewModel>(parameters);
            tcs.SetResult(true);
        }

        /// <summary>
        /// An invoice of today for the intervention's customer and site, whose lines are its
        /// products, stored for the next sync (which gives its number); its page opens.
        /// </summary>
        private async void GenerateInvoice(object sender, TaskCompletionSource<bool> tcs)
        {
            var invoice = await TinyMVVM.IoC.TinyIOC.Container.Resolve<IInvoiceService>().CreateInvoiceFromIntervention(Intervention);
            await CoreMethods.PushViewModel<Quotes.QuoteDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_INVOICE, invoice } });
            tcs.SetResult(true);
        }

        private async void ViewEquipment(LinkInterventionEquipment link, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<Equipments.EquipmentDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_EQUIPMENT, link.Equipment } });
            tcs.SetResult(true);
        }

        /// <summary>
        /// A linked issue opens its page, read with all it shows.
        /// </summary>
        private async void ViewIssue(object sender, TaskCompletionSource<bool> tcs)
        {
            var link = sender as LinkInterventionIssue;
            var issue = link == null ? null : await TinyMVVM.IoC.TinyIOC.Container.Resolve<IIssueService>().GetIssue(link.Issue.Id);
            if (issue != null)
            {
                await CoreMethods.PushViewModel<Issues.IssueDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_ISSUE, issue } });
            }
            tcs.SetResult(true);
        }

        private async void ViewMedia(MediaLink link, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<MediaDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_MEDIA, link } });
            tcs.SetResult(true);
        }

        /// <summary>
        /// A file of this intervention saved or deleted in the media page: stored for the next
        /// sync, and its tile shows the change.
        /// </summary>
        private void OnMediaSaved(MediaDetailViewModel sender, MediaLink mediaLink)
        {
            var match = MediaLinks.FirstOrDefault(m => m.Id == mediaLink.Id);
            if (match == null)
            {
                return;
            }
            MediaHelper.SaveMediaChange(mediaLink);
            if (mediaLink.IsDelete)
            {
                MediaLinks.Remove(match);
            }
            else
            {
                MediaLinks[MediaLinks.IndexOf(match)] = mediaLink;
            }
            OnPropertyChanged(nameof(MediaLinks));
        }

        /// <summary>
        /// Asks the server for the intervention; once it is the user's, a sync brings it into the
        /// user's own list (and out of the unassigned one). Taken by another user meanwhile, or
        /// not sent: the matching message.
        /// </summary>
        private async void AssignToMe(object sender, TaskCompletionSource<bool> tcs)
        {
            UserDialogs.Instance.Loading(TranslateExtension.GetValue("alert_message_assigning")).Show();
            var result = await interventionService.SetInterventionAssignation(Intervention.ServerId);
            if (result != "OK")
            {
                UserDialogs.Instance.Loading().Hide();
                await CoreMethods.DisplayAlert(TranslateExtension.GetValue("alert_title_error"),
                    TranslateExtension.GetValue(result == "already_assigned" ? "alert_message_intervention_already_assigned" : "alert_message_intervention_assign_error"),
                    TranslateExtension.GetValue("alert_message_ok"));
                tcs.SetResult(true);
                return;
            }
            // The server has it either way; a failed sync only delays the local change.
            Action assigned = async () =>
            {
                UserDialogs.Instance.Loading().Hide();
                Reload();
                MessagingCenter.Send(this, MessageKey.INTERVENTION_CHANGED);
                await CoreMethods.DisplayAlert(TranslateExtension.GetValue("alert_title_messages"),
                    TranslateExtension.GetValue("alert_message_intervention_assigned"), TranslateExtension.GetValue("alert_message_ok"));
                tcs.SetResult(true);
            };
            syncService.SyncFromServer(syncType: Common.SyncType.Intervention,
                onSyncComplete: assigned,
                onErrorHandler: error => assigned());
        }
    }
}
