/*
 * Shows one intervention's category (its group) on two tabs: a paged list of the group's
 * interventions fetched from the server, and the category's media files. InitAsync reads the
 * selected intervention, uses its category's ServerId as the group id, loads page 1 and subscribes
 * to media-saved messages, which OnPopped removes. GetInterventionGroup calls the service on a
 * background task, then on the main thread appends the page to a copy of the list, takes
 * MediaLinks from the refreshed category and decides whether more pages may exist. CurrentPage is
 * shared by ReloadGroup, LoadMore and the fetch, and is stepped back when a fetch cannot run or
 * fails. The tab commands swap colours and visibility, and the media commands download files, open
 * them outside the app or navigate to the media detail page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Shared;
using Plugin.Connectivity.Abstractions;
using Plugin.Messaging;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Interventions
{
    public class InterventionGroupViewModel : BaseViewModel
    {
        /// <summary>
        /// Used from a background task in GetInterventionGroup, both for the category relation and
        /// for the paged intervention list.
        /// </summary>
        private readonly IInterventionService interventionService;
        /// <summary>
        /// Set true only when a page comes back full, and false on an empty or null result or on a
        /// failure that carries a message; a short page leaves it unchanged.
        /// </summary>
        private bool canLoadMore;
        private bool detailVisible = true;
        /// <summary>
        /// The detail tab starts selected, so these starting values match what ViewDetail sets.
        /// </summary>
        private Color detailTabColor = Color.FromHex("#233e77");
        private Color detailTextColor = Color.White;
        private bool mediaVisible;
        private string textMedia = Settings.Terminology.GetMediaName;
        private Color mediaTabColor = Color.Transparent;
        private Color mediaTextColor = Color.Black;
        private string addressSocieteName = AppSettings.AddressSocieteName;
        private Intervention intervention;
        private ObservableCollection<InterventionInGroup> interventionInGroups = new ObservableCollection<InterventionInGroup>();
        /// <summary>
        /// The category's ServerId, or 0 when the selected intervention has no category.
        /// </summary>
        private int interventionGroupId;
        private string _interventionGroupTitle;
        private ObservableCollection<MediaLink> mediaLinks = new ObservableCollection<MediaLink>();
        /// <summary>
        /// One-based page of the intervention list; LoadMore raises it before fetching, and
        /// GetInterventionGroup steps it back when the request is skipped or fails.
        /// </summary>
        private int CurrentPage = 1;

        public bool CanLoadMore
        {
            get => canLoadMore;
            set => SetProperty(ref canLoadMore, value);
        }

        public bool DetailVisible
        {
            get => detailVisible;
            set => SetProperty(ref detailVisible, value);
        }

        public Color DetailTabColor
        {
            get => detailTabColor;
            set => SetProperty(ref detailTabColor, value);
        }

        public Color DetailTextColor
        {
            get => detailTextColor;
            set => SetProperty(ref detailTextColor, value);
        }

        public bool MediaVisible
        {
            get => mediaVisible;
            set => SetProperty(ref mediaVisible, value);
        }

        public string TextMedia
        {
            get => textMedia;
            set => SetProperty(ref textMedia, value);
        }

        public Color MediaTabColor
        {
            get => mediaTabColor;
            set => SetProperty(ref mediaTabColor, value);
        }

        public Color MediaTextColor
        {
            get => mediaTextColor;
            set => SetProperty(ref mediaTextColor, value);
        }

        public string AddressSocieteName 
        { 
             get => addressSocieteName;  
             set => SetProperty(ref addressSocieteName, value); 
        }

        public Intervention Intervention
        {
            get => intervention;
            set => SetProperty(ref intervention, value);
        }

        public string InterventionGroupTitle
        {
            get => _interventionGroupTitle;
            set => SetProperty(ref _interventionGroupTitle, value);
        }

        public ObservableCollection<InterventionInGroup> InterventionInGroups
        {
            get => interventionInGroups;
            set => SetProperty(ref interventionInGroups, value);
        }

        public ObservableCollection<MediaLink> MediaLinks
        {
            get => mediaLinks;
            set => SetProperty(ref mediaLinks, value);
        }

        public ICommand GetInterventionGroupCommand { get; private set; }
        public ICommand ViewDetailCommand { get; private set; }
        public ICommand ViewMediasCommand { get; private set; }
        public ICommand LoadMoreCommand { get; private set; }
        public ICommand ViewMediaCommand { get; private set; }
        public ICommand SendMailCommand { get; private set; }
        public ICommand OpenPhoneCall { get; private set; }
        #region Services
        private readonly ISyncDataService syncDataService;
        #endregion

        public InterventionGroupViewModel(IInterventionService interventionService,
                                          ISyncDataService syncDataService)
        {
            this.interventionService = interventionService;
            this.syncDataService = syncDataService;
            // Reload and load-more are plain commands; the others get a TaskCompletionSource that
            // each handler completes when it finishes, including after a caught error.
            GetInterventionGroupCommand = new Command(ReloadGroup);
            LoadMoreCommand = new Command(LoadMore);
            ViewDetailCommand = new AwaitCommand(ViewDetail);
            ViewMediasCommand = new AwaitCommand(ViewMedias);
            ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
            OpenPhoneCall = new AwaitCommand<string>(OnPhoneCall);
            SendMailCommand = new AwaitCommand<string>(SendMail);
            TextMedia = Settings.Terminology.GetMediaName;
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            // With no parameter or no stored intervention an empty Intervention is used, giving
            // group id 0 and an empty title, and the first load still runs.
            Intervention = parameters?.GetValue<Intervention>(ContentKey.SELECTED_INTERVENTION) ?? new Intervention();
            interventionGroupId = intervention?.Category?.ServerId ?? 0;
            InterventionGroupTitle = intervention?.Category?.Title ?? "";
            // Resets to page 1 and clears the list before the first fetch.
            ReloadGroup(null);
            // Paired with the unsubscribe in OnPopped, so a popped page no longer reacts to saves
            // made in the media page.
            RegisterMessagingCenter<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, OnMediaSaved);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED);
        }

        /// <summary>
        /// A file of the group saved or deleted in the media page: stored for the next sync, and
        /// its tile shows the change.
        /// </summary>
        private void OnMediaSaved(MediaDetailViewModel sender, MediaLink mediaLink)
        {
            // Only links already shown in this group are handled; a saved link from elsewhere is
            // ignored and not stored here either.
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
                // The item is replaced by index rather than edited, so the collection raises a
                // replace change and the tile rebinds to the new object.
                MediaLinks[MediaLinks.IndexOf(match)] = mediaLink;
            }
            OnPropertyChanged(nameof(MediaLinks));
        }

        private void OnPhoneCall(object arg1, TaskCompletionSource<bool> arg2)
        {
            try
            {
                // Any failure here, including a null parameter, is only logged to the device; the
                // command still completes with true.
                PhoneDialer.Open(arg1.ToString().ValidPhoneNumber());
            }
            catch (Exception exception)
            {
                StorageHelper.SaveLogToDevice($"CRASH App:{exception.StackTrace}");
            }
            arg2.SetResult(true);
        }

        private async void SendMail(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                var emails = sender.ToString().Split(',');
                var sendTo = new List<string>();
                foreach (var email in emails) sendTo.Add(email.Trim());
                var emailMessenger = CrossMessaging.Current.EmailMessenger;
                if (emailMessenger.CanSendEmail) await SendEmailAndCC.Instance.SendEmail("Nouveau", "", sendTo);
                else UserDialogs.Instance.Toast(new ToastConfig("alert_message_cant_send_email".GetValue()));
            }
            catch (Exception exception)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + exception.StackTrace);
                // Showing the toast can itself throw, so it is wrapped again to make sure the
                // completion below is still reached.
                try
                {
                    UserDialogs.Instance.Toast(new ToastConfig(exception.Message));
                }
                catch (Exception anotherException)
                {
                    StorageHelper.SaveLogToDevice("CRASH App:" + anotherException.StackTrace);
                }
            }
            tcs.SetResult(true);
        }

        /// <summary>
        /// The exact reverse of the tab switch at the end of ViewMedias, so only one tab is visible
        /// at a time.
        /// </summary>
        private void ViewDetail(object sender, TaskCompletionSource<bool> tcs)
        {
            DetailTabColor = Color.FromHex("#233e77");
            DetailTextColor = Color.White;
            DetailVisible = true;
            MediaTabColor = Color.Transparent;
            MediaTextColor = Color.Black;
            MediaVisible = false;
            tcs.TrySetResult(true);
        }

        private async void ViewMedias(object sender, TaskCompletionSource<bool> tcs)
        {
            // Collects downloads only for media that have a file name but no local storage path
            // yet, that is, files not yet on the device.
            var tasks = new List<Task>();
            foreach (var mediaLink in MediaLinks)
                if (mediaLink.Media != null
                    && string.IsNullOrEmpty(mediaLink.Media.FilePathStorage)
                    && !string.IsNullOrEmpty(mediaLink.Media.FileName))
                    tasks.Add(syncDataService.SyncMediaFromServer(mediaLink.Media, false));

            // The loading dialog appears only when at least one download was collected.
            if (tasks.Count() > 0)
            {
                UserDialogs.Instance.Loading("message_loading".GetValue()).Show();
                var networkWifi = DependencyService.Get<IConnectivityService>().IsConnectedWifi();
                var networkFast = DependencyService.Get<IConnectivityService>().IsConnectedFast();
                // The tasks were already obtained in the loop above; this condition decides only
                // whether the page waits for them. With PhotoLimitProtection on and no Wi-Fi, for
                // example, the dialog closes at once and the tab switches without waiting.
                if (!AppSettings.PhotoLimitProtection || (AppSettings.PhotoLimitProtection & networkWifi))
                {
                    try
                    {
                        await Task.WhenAll(tasks.ToArray());
                    }
                    catch (Exception exception)
                    {
                        // A failed download is logged and the media tab is still shown.
                        StorageHelper.SaveLogToDevice("CRASH App:" + exception.StackTrace);
                    }
                }
                UserDialogs.Instance.Loading().Hide();
            }


            MediaTabColor = Color.FromHex("#233e77");
            MediaTextColor = Color.White;
            MediaVisible = true;
            DetailTabColor = Color.Transparent;
            DetailTextColor = Color.Black;
            DetailVisible = false;
            tcs.TrySetResult(true);
        }

        private async void ViewMedia(MediaLink mediaLink, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // A PDF with no local copy cannot be opened offline, so this is checked first and
                // ends the command with an alert.
                if (mediaLink.Media != null && mediaLink.Media.isPDF && mediaLink.Media.FilePathStorage == null && !ConnectivityHelper.IsNetworkAvailable(false))
                {
                    await CoreMethods.DisplayAlert("error".GetValue(), "alert_need_enable_download_pdf".GetValue(),
                        "ok".GetValue());
                    tcs.TrySetResult(true);
                    return;
                }

                var navigationParameters = new NavigationParameters
                {
                    {ContentKey.SELECTED_MEDIA, mediaLink},
                    {ContentKey.LOCK_MEDIA, false}
                };
                // A link without a Media object cannot be opened at all and is reported as a sync
                // error.
                if (mediaLink.Media == null)
                {
                    await CoreMethods.DisplayAlert("error".GetValue(), "alert_media_sync_error".GetValue(), "ok".GetValue());
                    tcs.TrySetResult(true);
                    return;
                }

                // On Android an openable file goes to the detail page when stored locally, or when
                // it has a remote FilePath and the network is up; otherwise an ImageUri is opened
                // outside the app when online. If none of the three is set, nothing happens. Files
                // that cannot be opened, or other platforms, always go to the detail page.
                if (mediaLink.Media.FileCanOpen && Device.RuntimePlatform == "Android")
                {
                    if (mediaLink.Media.FilePathStorage != null)
                        await CoreMethods.PushViewModel<MediaDetailViewModel>(navigationParameters);
                    else if (mediaLink.Media.FilePath != null)
                    {
                        if (ConnectivityHelper.IsNetworkAvailable(false))
                            await CoreMethods.PushViewModel<MediaDetailViewModel>(navigationParameters);
                        else
                            await CoreMethods.DisplayAlert("error".GetValue(), "alert_message_error_when_open_pdf_offline".GetValue()
                                , "ok".GetValue());
                    }
                    else if (mediaLink.Media.ImageUri != null)
                    {
                        if (ConnectivityHelper.IsNetworkAvailable(false))
                        {
                            // If the launcher reports it cannot open the address, the command ends
                            // silently.
                            var browserUri = new Uri(mediaLink.Media.ImageUri);
                            var canOpen = await Launcher.CanOpenAsync(browserUri);
                            if (canOpen)
                                await Launcher.OpenAsync(browserUri);
                        }
                        else
                            await CoreMethods.DisplayAlert("error".GetValue(), "alert_message_error_when_open_pdf_offline".GetValue()
                                , "ok".GetValue());
                    }
                }
                else if (mediaLink.Media.FileCanOpen && Device.RuntimePlatform == "iOS")
                {
                    // On iOS a local copy, or a link with neither local path nor ImageUri, goes
                    // straight to the detail page; an ImageUri-only file needs the network first.
                    if (mediaLink.Media.FilePathStorage != null)
                        await CoreMethods.PushViewModel<MediaDetailViewModel>(navigationParameters);
                    else if (mediaLink.Media.ImageUri != null)
                    {
                        if (ConnectivityHelper.IsNetworkAvailable(false))
                            await CoreMethods.PushViewModel<MediaDetailViewModel>(navigationParameters);
                        else
                            await CoreMethods.DisplayAlert("error".GetValue(), "alert_message_error_when_open_pdf_offline".GetValue()
                                , "ok".GetValue());
                    }
                    else
                        await CoreMethods.PushViewModel<MediaDetailViewModel>(navigationParameters);
                }
                else
                    await CoreMethods.PushViewModel<MediaDetailViewModel>(navigationParameters);
            }
            catch (Exception ex)
            {
                // Errors show their raw message and are logged; the finally block then completes
                // the command, and TrySetResult tolerates the early returns above having completed
                // it already.
                await CoreMethods.DisplayAlert("error".GetValue(), ex.Message, "ok".GetValue());
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
            finally
            {
                tcs.TrySetResult(true);
            }
        }

        private void LoadMore(object sender)
        {
            // Raised before the fetch; if the fetch is skipped or fails it is stepped back, so
            // page 2 loaded, then LoadMore offline, leaves it at 2.
            CurrentPage++;
            GetInterventionGroup();
        }

        private void ReloadGroup(object sender)
        {
            CurrentPage = 1;
            // Cleared so the fetch, which appends to the current items, starts from an empty list.
            InterventionInGroups.Clear();
            GetInterventionGroup();
        }

        private void GetInterventionGroup(object sender = null)
        {
            // Without network no request is made and a pending load-more page is undone; page 1 is
            // never lowered.
            if (!ConnectivityHelper.IsNetworkAvailable(true))
            {
                if (CurrentPage > 1) CurrentPage--;
                return;
            }
            UserDialogs.Instance.Loading("alert_message_get_intervention_group".GetValue()).Show();
            // Captured so the background call and the failure rollback use the page this call
            // asked for, even if CurrentPage changes meanwhile.
            var requestedPage = CurrentPage;
            Task.Run(async () =>
                {
                    // The category is replaced by the service's result; its MediaLinks are read
                    // later on the main thread.
                    intervention.Category = interventionService.GetCategoryRelation(intervention.Category);
                    var result = await interventionService.GetInterventionByGroupId(interventionGroupId, requestedPage);
                    return result;
                })
                .ContinueWith(task =>
                {
                    // The continuation runs off the UI thread, so all bound state is updated
                    // through the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        UserDialogs.Instance.Loading().Hide();
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            // A null or empty result leaves the list and MediaLinks as they were
                            // and stops further paging.
                            if (task.Result != null && task.Result.ItemCount > 0)
                            {
                                // The page number reported by the server becomes the current page.
                                CurrentPage = task.Result.Page;
                                var updatedInterventionInGroups =
                                    new ObservableCollection<InterventionInGroup>(InterventionInGroups);
                                // Existing items are copied first, so the bound list gets old plus
                                // new rows at once. A null DoneDate or "0000-00-00" shows as "no",
                                // any other date as "yes".
                                foreach (var inter in task.Result.Items)
                                    updatedInterventionInGroups.Add(new InterventionInGroup
                                    {
                                        Code = inter.CodeId,
                                        IsDone = (inter.DoneDate?.Equals("0000-00-00") ?? true)
                                            ? "no".GetValue()
                                            : "yes".GetValue(),
                                        Date = inter.DoneDate,
                                        ViewPdfCommand = new Command(async () =>
                                        {
                                            // Opens the intervention's PDF link outside the app
                                            // when the platform reports it can.
                                            var browserUri = new Uri(inter.PdfLink);
                                            var canOpen = await Launcher.CanOpenAsync(browserUri);
                                            if (canOpen) await Launcher.OpenAsync(new Uri(inter.PdfLink));
                                        })
                                    });

                                InterventionInGroups = updatedInterventionInGroups;
                                // MediaLinks now holds the category's own collection, so later
                                // edits in OnMediaSaved change that collection too.
                                MediaLinks = Intervention.Category.MediaLinks;
                                foreach (var mediaLink in MediaLinks)
                                    if (mediaLink != null && mediaLink.Media != null)
                                        mediaLink.OnPropertyChanged("IsSynchronized", "IsLoading");
                                // Intervention too: the group's client and site were filled in
                                // after the page bound them.
                                OnPropertyChanged("InterventionInGroups", "MediaLinks", "Intervention");
                                // A page holding at least Limit items may be followed by another:
                                // with Limit 20, 20 items enable load-more, while 12 items leave
                                // the flag unchanged.
                                if (task.Result.Items.Length >= task.Result.Limit) CanLoadMore = true;
                            }
                            else CanLoadMore = false;
                        }
                        else if (task.IsFaulted)
                        {
                            // A failed load-more is undone: requested page 3 sets the current page
                            // to 2, while page 1 stays.
                            if (requestedPage > 1) CurrentPage = requestedPage - 1;
                            var message = task.Exception?.GetBaseException().Message;
                            // The alert and stopping of paging happen only when the fault has a
                            // message; a cancelled task only closes the loading dialog.
                            if (message != null)
                            {
                                await CoreMethods.DisplayAlert("", message, "ok".GetValue());
                                CanLoadMore = false;
                            }
                        }
                    });
                });
        }
    }
}
