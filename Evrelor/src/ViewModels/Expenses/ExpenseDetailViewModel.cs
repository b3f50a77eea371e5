/*
 * Loads one expense for a detail page and starts downloads for attachments that have a server file
 * name but no local copy. It lets the user edit or soft-delete the expense and add, view, update
 * or remove its media. Each new attachment becomes a Media row plus a MediaLink row that points at
 * the expense by both its local Id and its ServerId; both rows are written to App.LocalDb with
 * IsToSync set. Removing an attachment keeps rows that already have a ServerId, marked inactive
 * and to sync, and deletes rows that never got one. Through MessagingCenter it reloads on expense
 * edits, applies saves from the media detail page, and refreshes attachment state on sync
 * messages. When its own Expense raises "MediaLinks", it marks the expense for sync and broadcasts
 * EXPENSE_CHANGED. InitAsync must have finished before the commands that read Expense are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;
using NativeMedia;

using Evrelor.Common;
using Evrelor.Constants;
using Evrelor.Controls;
using Evrelor.Helpers;
using Evrelor.ImagePickers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Services;
using Evrelor.ViewModels.Interventions;
using Evrelor.ViewModels.Shared;
using Evrelor.Views;
using Evrelor.Views.Popups;
using Rg.Plugins.Popup.Services;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Syncfusion.XForms.ImageEditor;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Plugin.Messaging;

namespace Evrelor.ViewModels.Expenses
{
    public class ExpenseDetailViewModel : BaseViewModel
    {
        private readonly IExpenseService expenseService;
        /// <summary>
        /// Guid read from the navigation parameters in InitAsync, or Guid.Empty when none was
        /// passed. OnExpenseChanged reloads by this value, so it keeps naming the same record after
        /// Expense is replaced by a fresh instance.
        /// </summary>
        Guid ExpenseId;

        string expenseID;
        public string ExpenseID
        {
            get { return expenseID; }
            set { SetProperty(ref expenseID, value); }
        }

        Expense expense;
        public Expense Expense
        {
            get { return expense; }
            set { SetProperty(ref expense, value); }
        }

        bool isEnableEdit;
        /// <summary>
        /// Set once in InitAsync from the role flags in AppSettings; nothing in this class
        /// recomputes it afterwards.
        /// </summary>
        public bool IsEnableEdit
        {
            get { return isEnableEdit; }
            set { SetProperty(ref isEnableEdit, value); }
        }

        public ICommand EditExpenseCommand { get; private set; }
        public ICommand DeleteExpenseCommand { get; private set; }
        public ICommand TakePhotoCommand { get; private set; }
        public ICommand PickPhotoCommand { get; private set; }
        public ICommand SignatureCommand { get; private set; }
        public ICommand DeleteMediaCommand { get; private set; }
        public ICommand ViewMediaCommand { get; private set; }

        readonly ISyncDataService syncDataService;

        /// <summary>
        /// Legend waiting to be stamped on the next Media created. SignaturePad_ContentSaved fills
        /// it, and SetMedia and SetMediaFilePicker copy it into the new Media and reset it to an
        /// empty string, so a legend is used by one attachment only.
        /// </summary>
        private string mediaLegend = "";

        /// <summary>
        /// Every handler wired here receives a TaskCompletionSource and completes it on each of its
        /// paths. The two media commands also receive the tapped MediaLink as their parameter.
        /// </summary>
        public ExpenseDetailViewModel(IExpenseService expenseService, ISyncDataService syncDataService)
        {
            this.expenseService = expenseService;
            this.syncDataService = syncDataService;

            this.EditExpenseCommand = new AwaitCommand(EditExpense);
            this.DeleteExpenseCommand = new AwaitCommand(DeleteExpense);
            this.TakePhotoCommand = new AwaitCommand(TakePhoto);
            this.PickPhotoCommand = new AwaitCommand(PickPhoto);
            this.SignatureCommand = new AwaitCommand(Signature);
            this.ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
            this.DeleteMediaCommand = new AwaitCommand<MediaLink>(DeleteMedia);
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it, and Expense stays null until
        /// GetExpenseDetail returns.
        /// </summary>
        public override async void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);

            // A missing SELECTED_EXPENSE parameter yields Guid.Empty here rather than an
            // exception; only the Id of the passed expense is kept, and the full record is read
            // again from the service.
            ExpenseId = parameters.GetValue<Expense>(ContentKey.SELECTED_EXPENSE)?.Id ?? Guid.Empty;
            Expense = await expenseService.GetExpenseDetail(ExpenseId);

            Title = "page_title_expense_detail".GetValue() + " N° " + Expense.ExNumber;

            IsEnableEdit = (AppSettings.IsAdmin || AppSettings.IsModerator || AppSettings.IsCustomRole || AppSettings.IsUser);

            var tasksList = new List<Task>();
            // Only media with a server FileName but no local FilePathStorage are queued for
            // download. Links whose Media is null are skipped.
            foreach (var ml in Expense.MediaLinks)
            {
                if (ml.Media != null && string.IsNullOrEmpty(ml.Media.FilePathStorage) && !string.IsNullOrEmpty(ml.Media.FileName))
                    tasksList.Add(this.syncDataService.SyncMediaFromServer(ml.Media, false));
            }

            // The loading dialog appears only when at least one download was queued, so a fully
            // local expense opens without it.
            if (tasksList.Count() > 0)
            {
                UserDialogs.Instance.Loading("message_loading".GetValue()).Show();

                var isConnectedWifi = DependencyService.Get<IConnectivityService>().IsConnectedWifi();
                var isConnectedFast = DependencyService.Get<IConnectivityService>().IsConnectedFast();

                // SyncMediaFromServer was already called while the list was built, so this test
                // only decides whether the dialog waits for the returned tasks. With
                // PhotoLimitProtection off it always waits. With it on, it waits only when on
                // Wi-Fi. Example: protection on over mobile data gives false, and the dialog is
                // hidden at once.
                if (!AppSettings.PhotoLimitProtection || (AppSettings.PhotoLimitProtection & isConnectedWifi))
                {
                    await Task.WhenAll(tasksList.ToArray());
                }

                UserDialogs.Instance.Loading().Hide();
            }

            // Runs after the downloads so that newly filled local paths are reflected in the
            // IsSynchronized and IsLoading flags.
            this.ReloadStateMediaLinks();

            RegisterMessagingCenter<NewExpenseViewModel>(this, MessageKey.EXPENSE_CHANGED, this.OnExpenseChanged);

            RegisterMessagingCenter<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, this.OnMediaSaved);

            // Unsubscribing first means a second InitAsync on the same instance still leaves one
            // subscription. The handler moves to the main thread because it updates properties the
            // page binds to, and the message can arrive on whichever thread SyncDataService sends
            // it from.
            MessagingCenter.Unsubscribe<SyncDataService>(this, MessageKey.SYNC_MEDIA_CHANGED);
            MessagingCenter.Subscribe<SyncDataService>(this, MessageKey.SYNC_MEDIA_CHANGED, sender =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.ReloadStateMediaLinks();
                });
            });

            // Attached only after Expense is loaded. From here on, raising "MediaLinks" on this
            // Expense instance runs Expense_PropertyChanged.
            Expense.PropertyChanged += Expense_PropertyChanged;
            // The permission prompt is queued on the main thread and its boolean result is not
            // used, so loading finishes whatever the user answers.
            Device.BeginInvokeOnMainThread(async () => await AskForPermissions());
        }

        /// <summary>
        /// Returns true only when both the storage and the Photos permission end up granted. After
        /// a refusal it shows one alert and returns false; on any exception it logs the stack trace
        /// and returns false.
        /// </summary>
        private async Task<bool> AskForPermissions()
        {
            try
            {
                await CrossMedia.Current.Initialize();
                
                PermissionStatus storagePermissions;
                // On Android with major version 13 or higher, storage is treated as granted
                // without a check. Only the Photos status is then read from the platform.
                if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
                {
                    storagePermissions = PermissionStatus.Granted;

                }
                else
                {
                    storagePermissions = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                }

                var cameraPermissions = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);

                // A single request asks for both permissions when either is missing, and its
                // results replace both statuses, including one that was already granted.
                if (storagePermissions != PermissionStatus.Granted || cameraPermissions != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage, Permission.Photos);
                    storagePermissions = results[Permission.Storage];
                    cameraPermissions = results[Permission.Photos];
                }

                if (storagePermissions != PermissionStatus.Granted || cameraPermissions != PermissionStatus.Granted)
                {
                    await this.CoreMethods.DisplayAlert("alert_message_permission_denied".GetValue(), "alert_message_permission".GetValue(), "alert_message_ok".GetValue());
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Detached while it runs, so that any PropertyChanged raised when it sets IsToSync does
        /// not run it again. Only a "MediaLinks" notification marks the expense for sync and
        /// broadcasts EXPENSE_CHANGED; other property names pass through unchanged.
        /// </summary>
        private void Expense_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Expense.PropertyChanged -= Expense_PropertyChanged;
            if (e.PropertyName == "MediaLinks")
            {
                this.Expense.IsToSync = true;
                MessagingCenter.Send(this, MessageKey.EXPENSE_CHANGED);
            }
            this.Expense.PropertyChanged += Expense_PropertyChanged;
        }

        /// <summary>
        /// Copies sync state from the database rows onto the MediaLink objects held in
        /// Expense.MediaLinks, so the list can show which attachments are uploaded, uploading or
        /// still only on one side. Any exception is logged and the flags are left as they were.
        /// </summary>
        private void ReloadStateMediaLinks()
        {
            try
            {
                // A row belongs to this expense when its server foreign key is positive and equals
                // Expense.ServerId, or when its local foreign key is non-empty and equals
                // Expense.Id. Example: an expense not yet uploaded has ServerId 0, so only the
                // Guid can match. Rows of other users, rows that are inactive and rows flagged
                // IsDelete are dropped.
                var listMediaFromDb = App.LocalDb.Table<MediaLink>().ToList().FindAll(medl => medl.UserId == CurrentUser.Id && ((medl.FkColumnServerId > 0 && medl.FkColumnServerId == Expense.ServerId) || (!medl.FkColumnAppliId.Equals(Guid.Empty) && medl.FkColumnAppliId.Equals(Expense.Id))) && !medl.IsDelete && medl.IsActif == 1);
                if (listMediaFromDb != null && this.Expense.MediaLinks != null)
                {
                    foreach (var medl in this.Expense.MediaLinks)
                    {
                        // The database row is taken from the first row whose local foreign key
                        // equals this link's key, or whose positive ServerId equals this link's
                        // ServerId. The Media is found by server id or by local Guid, limited to
                        // active rows of the current user.
                        var matchMedia = listMediaFromDb.FindAll(mdl => (!mdl.FkColumnAppliId.Equals(Guid.Empty) && mdl.FkColumnAppliId.Equals(medl.FkColumnAppliId)) || (mdl.ServerId > 0 && mdl.ServerId.Equals(medl.ServerId))).FirstOrDefault();
                        var media = App.LocalDb.Table<Media>().ToList().FindAll(me => me.UserId == CurrentUser.Id && (medl.FkMediaServerId == me.ServerId || medl.FkMediaAppliId.Equals(me.Id)) && me.IsActif == 1).FirstOrDefault();
                        // Links with no matching row or Media keep their current flags.
                        if (matchMedia != null && media != null)
                        {
                            medl.IsInSync = matchMedia.IsInSync;
                            // Worked case: the link's IsInSync is true and the Media still has
                            // IsToSync true, so IsLoading becomes true and IsSynchronized false.
                            // Once the Media is neither to download nor to sync and has a local
                            // path, IsSynchronized becomes true and IsLoading false.
                            medl.IsLoading = medl.IsInSync && media.IsToSync;
                            medl.IsSynchronized = (!media.IsToDownload && !media.IsToSync && !string.IsNullOrEmpty(media.FilePathStorage));
                            // Raised explicitly because the flags are set as plain assignments,
                            // and the list items must refresh their bindings.
                            medl.OnPropertyChanged("IsSynchronized");
                            medl.OnPropertyChanged("IsLoading");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles a MediaDetail save in one of three cases. An edited image is stored as a new
        /// attachment and the old link retired. A deletion removes the link. Anything else (a new
        /// legend) stamps EditDate and stores the change for the next sync.
        /// </summary>
        private async void OnMediaSaved(object sender, MediaLink mediaLink)
        {
            try
            {
                if (mediaLink.IsEdited)
                {
                    // FileData carries the edited image as base64. It is decoded into a stream and
                    // stored as a brand-new attachment through SetMedia, which also appends the
                    // new link to Expense.MediaLinks; SetMedia disposes the stream.
                    var content = new MemoryStream(Convert.FromBase64String(mediaLink.Media.FileData));
                    await Task.Run(async () => { await this.SetMedia(content, false, false); });


                    mediaLink.Media.EditDate = DateTime.UtcNow;
                    mediaLink.EditDate = DateTime.UtcNow;
                    mediaLink.IsActif = 0;
                    mediaLink.IsToSync = true;
                    mediaLink.IsDelete = true;
                    // A link with a ServerId is kept in the database as inactive and to sync, so
                    // the removal can reach the server. Its Media is kept the same way only when
                    // the Media also has a ServerId. A link that was never uploaded is removed
                    // from the database together with its Media.
                    if (mediaLink.ServerId > 0)
                    {
                        if (mediaLink.Media != null && mediaLink.Media.ServerId > 0)
                        {
                            mediaLink.Media.SetProperty(nameof(Media.IsActif), 0);
                            mediaLink.Media.IsToSync = true;
                            App.LocalDb.Update(mediaLink.Media);
                        }
                        else
                        {
                            App.LocalDb.Delete(mediaLink.Media);
                        }

                        mediaLink.SetProperty(nameof(MediaLink.IsActif), 0);
                        mediaLink.IsToSync = true;
                        App.LocalDb.Update(mediaLink);
                    }
                    else
                    {
                        App.LocalDb.Delete(mediaLink.Media);
                        App.LocalDb.Delete(mediaLink);
                        mediaLink.Media.IsToSync = true;
                    }
                    mediaLink.IsToSync = true;
                }
                else if(mediaLink.IsDelete)
                {
                    // The instance held in the list is looked up by Id, because the detail page
                    // returns its own MediaLink object. The database writes and the removal from
                    // the list are made on that held instance.
                    var matchMedia = Expense.MediaLinks.FirstOrDefault(m => m.Id == mediaLink.Id);
                    if (matchMedia.ServerId > 0)
                    {
                        if (matchMedia.Media != null && matchMedia.Media.ServerId > 0)
                        {
                            matchMedia.Media.SetProperty(nameof(Media.IsActif), 0);
                            matchMedia.Media.IsToSync = true;
                            App.LocalDb.Update(matchMedia.Media);
                        }
                        else
                        {
                            App.LocalDb.Delete(matchMedia.Media);
                        }

                        matchMedia.SetProperty(nameof(MediaLink.IsActif), 0);
                        matchMedia.IsToSync = true;
                        App.LocalDb.Update(matchMedia);
                    }
                    else
                    {
                        App.LocalDb.Delete(matchMedia.Media);
                        App.LocalDb.Delete(matchMedia);
                    }
                    this.Expense.MediaLinks.Remove(matchMedia);
                }
                else
                {
                    // Stamping both EditDate values and setting IsToSync on the Media lets the
                    // next sync send the changed fields; both rows are updated in place and keep
                    // their Ids.
                    mediaLink.Media.EditDate = DateTime.UtcNow;
                    mediaLink.EditDate = DateTime.UtcNow;
                    mediaLink.Media.IsToSync = true;

                    App.LocalDb.Update(mediaLink.Media);
                    App.LocalDb.Update(mediaLink);
                }

                // For the updated case, the list entry is replaced with the instance returned by
                // the detail page. For the edited case, the retired link is removed from the list.
                // A removed link is no longer found, so nothing is replaced.
                var matchingmediaLink = Expense.MediaLinks.FirstOrDefault(m => m.Id == mediaLink.Id);
                if (matchingmediaLink != null && mediaLink.IsEdited)
                {
                    Expense.MediaLinks.Remove(matchingmediaLink);
                }
                else if (matchingmediaLink != null)
                {
                    Expense.MediaLinks[Expense.MediaLinks.IndexOf(matchingmediaLink)] = mediaLink;
                }
                // Raising "MediaLinks" runs Expense_PropertyChanged, which marks the expense for
                // sync and sends EXPENSE_CHANGED.
                this.Expense.OnPropertyChanged("MediaLinks");
            }
            catch (Exception exception)
            {
                // Any failure in the three cases is shown to the user with the exception message
                // and then logged. Changes already written before the failure stay in the
                // database.
                await this.CoreMethods.DisplayAlert(
                    "error".GetValue(),
                    exception.Message,
                    "ok".GetValue());
                StorageHelper.SaveLogToDevice("CRASH App:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// Replaces Expense with a fresh copy read by the Guid kept from InitAsync. Runs when a
        /// NewExpenseViewModel sends EXPENSE_CHANGED, for example after an edit.
        /// </summary>
        private async void OnExpenseChanged(object sender)
        {
            Expense = await expenseService.GetExpenseDetail(ExpenseId);
        }

        /// <summary>
        /// Opens the expense form in Modify mode on the current Expense instance. Completing tcs in
        /// finally sets it on both success and failure.
        /// </summary>
        async void EditExpense(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                var navigationParameter = new NavigationParameters()
                {
                    { ContentKey.SELECTED_EXPENSE, this.Expense },
                    { ContentKey.EXPENSE_MODE, EditMode.Modify }
                };

                await this.CoreMethods.PushViewModel<NewExpenseViewModel>(navigationParameter, animate: false);
            }
            catch (Exception exception)
            {
                await this.CoreMethods.DisplayAlert(
                    "error".GetValue(),
                    exception.Message,
                    "ok".GetValue());
                StorageHelper.SaveLogToDevice("CRASH App:" + exception.StackTrace);
            }
            finally
            {
                tcs.TrySetResult(true);
            }
        }

        /// <summary>
        /// Deleting is a soft delete: the row stays in the database with IsActif 0 and IsToSync
        /// true, so a later sync can remove it on the server. EXPENSE_CHANGED is sent before the
        /// page is popped so that listeners can refresh. When the user says no, only tcs is
        /// completed.
        /// </summary>
        async void DeleteExpense(object sender, TaskCompletionSource<bool> tcs)
        {
            var answer = await this.CoreMethods.DisplayAlert(
                title: "alert_title_expense".GetValue(),
                message: "alert_message_delete_expense_confirm".GetValue(),
                accept: "alert_message_yes".GetValue(),
                cancel: "alert_message_no".GetValue());
            if (answer)
            {
                this.Expense.IsActif = 0;
                this.Expense.IsToSync = true;
                App.LocalDb.Update(this.Expense);
                MessagingCenter.Send(this, MessageKey.EXPENSE_CHANGED);
                await this.CoreMethods.PopViewModel(modal: false, animate: true);
            }
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// Guards the three add-media commands. It counts the current user's active media that have
        /// a local file and still wait to sync.
        /// </summary>
        private async Task checkBeforeAddImage()
        {
            var medias = App.LocalDb.Table<Media>().Where(med => med.UserId == CurrentUser.Id && (!string.IsNullOrEmpty(med.FilePathStorage)) && med.IsToSync && med.IsActif == 1).ToArray();
            // With 21 or more waiting media an alert is shown, but the method returns normally, so
            // the caller still goes on to add the new media.
            if ((medias).Count() > 20)
            {
                await this.CoreMethods.DisplayAlert("message_title_alert".GetValue(), "Attention, merci de synchroniser avant d'ajouter de nouveaux médias", "ok".GetValue());
            }
        }

        async void TakePhoto(object sender, TaskCompletionSource<bool> tcs)
        {
            // Nous vérifions si la pièce jointe a été envoyé sur le serveur
            await this.checkBeforeAddImage();

            // When the helper returns a null stream, nothing is added and only tcs is completed.
            Stream photo = await PhotoHelper.TakePhotoStreamAsync();

            if (photo != null)
            {
                // isCamera is true here, so SetMedia also keeps a copy on the device when
                // AllowSaveTakenPhotoToDevice is on; isSignature false gives an IMG_ file name.
                await Task.Run(async () => { await this.SetMedia(photo, false, true); });
            }

            tcs.TrySetResult(true);
        }

        /// <summary>
        /// Offers two sources in a popup. The photo button uses the platform image pickers, and the
        /// library button uses the file picker, which also accepts documents. Each accepted file
        /// goes through SetMediaFilePicker on a background task.
        /// </summary>
        async void PickPhoto(object sender, TaskCompletionSource<bool> tcs)
        {
            // Nous vérifions si la pièce jointe a été envoyé sur le serveur
            await this.checkBeforeAddImage();


            var libraryPopup = new LibraryPopup();
            // The popup is closed first, and the picker is then opened on the main thread.
            // Exceptions from the picker or the save are only logged.
            libraryPopup.OnPhotoButton += (s, ev) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PopAsync();

                    try
                    {
                        // On iOS the picker reports its choice through the "ImagesSelectediOS"
                        // message on App. That message is subscribed only after PickMultiImage
                        // returns, and the images are saved as received, without compression.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            // iOS
                            await GMMultiImagePicker.Current.PickMultiImage(true);

                            // Unsubscribing before subscribing keeps one handler even when the
                            // button is used many times. The subscription is tied to App, so it
                            // stays active after this page is closed.
                            MessagingCenter.Unsubscribe<App, List<CusFileData>>(Application.Current as App, "ImagesSelectediOS");
                            MessagingCenter.Subscribe<App, List<CusFileData>>(Application.Current as App, "ImagesSelectediOS", async (app, fileDatas) => 
                            {
                                if (fileDatas.Count > 0)
                                {
                                    foreach (var fileData in fileDatas)
                                    {
                                        if (fileData == null) { continue; }

                                        // Integer division by 0x100000 (1,048,576 bytes) counts
                                        // whole megabytes, rounding down. Example: 10.9 MB gives
                                        // 10 and is accepted, while 11 MB gives 11 and is rejected
                                        // with an alert. Each file is checked on its own, so the
                                        // others in the batch are still saved.
                                        if (fileData.DataArray.Length / 0x100000 > 10)
                                        {
                                            await CoreMethods.DisplayAlert("message_title_alert".GetValue(), "alert_message_limit_file_size".GetValue(), "ok".GetValue());
                                        }
                                        else
                                        {
                                            await Task.Run(async () =>
                                            {
                                                await SetMediaFilePicker(fileData.DataArray, fileData.FileName);
                                            });
                                        }
                                    }
                                }
                            });

                        }
                        else
                        {
                            // Android
                            if (DeviceInfo.Version.Major >= 13) // Для Android 13
                            {
                                // On Android 13 and higher the system gallery returns up to 5
                                // images directly. Each image is read through base64 into a byte
                                // array and compressed before the size check, so the check applies
                                // to the compressed bytes.
                                var result = await MediaGallery.PickAsync(5, NativeMedia.MediaFileType.Image);

                                if (result?.Files != null)
                                {
                                    foreach (var file in result.Files)
                                    {
                                        var stream = await file.OpenReadAsync();
                                        var base64String = await stream.ToBase64();
                                        var photoAsBytes = Convert.FromBase64String(base64String);
                                        var fileName = file.NameWithoutExtension;
                                        // A name containing ".heic" is replaced by IMG_ and a
                                        // timestamp in milliseconds, so the stored file does not
                                        // keep the HEIC name.
                                        if (fileName.Contains(".heic") || fileName.Contains(".HEIC"))
                                            fileName = "IMG_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff");

                                        // compress photo
                                        var dataArrayCompressor = DependencyService.Get<IImageCompressorService>().ImageCompressor(photoAsBytes);

                                        if (dataArrayCompressor.Length / 0x100000 > 10)
                                        {
                                            await CoreMethods.DisplayAlert("message_title_alert".GetValue(), "alert_message_limit_file_size".GetValue(), "ok".GetValue());
                                        }
                                        else
                                        {
                                            await Task.Run(async () =>
                                            {
                                                await SetMediaFilePicker(dataArrayCompressor, fileName);
                                            });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // On older Android versions the native gallery is opened through
                                // IMediaService, and the result comes back through the
                                // "ImagesSelectedAndroid" message, subscribed in the same way as
                                // on iOS. The compression, HEIC renaming and 10 MB check match the
                                // Android 13 branch.
                                DependencyService.Get<IMediaService>().OpenGallery();
                                MessagingCenter.Unsubscribe<App, List<CusFileData>>(Application.Current as App, "ImagesSelectedAndroid");
                                MessagingCenter.Subscribe<App, List<CusFileData>>(Application.Current as App, "ImagesSelectedAndroid", async (app, fileDatas) =>
                                {
                                    if (fileDatas.Count > 0)
                                    {
                                        foreach (var fileData in fileDatas)
                                        {
                                            if (fileData == null) { continue; }

                                            var fileName = fileData.FileName;
                                            if (fileName.Contains(".heic") || fileName.Contains(".HEIC"))
                                                fileName = "IMG_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff");

                                            // compress photo
                                            var dataArrayCompressor = DependencyService.Get<IImageCompressorService>().ImageCompressor(fileData.DataArray);

                                            if (dataArrayCompressor.Length / 0x100000 > 10)
                                            {
                                                await CoreMethods.DisplayAlert("message_title_alert".GetValue(), "alert_message_limit_file_size".GetValue(), "ok".GetValue());
                                            }
                                            else
                                            {
                                                await Task.Run(async () =>
                                                {
                                                    await SetMediaFilePicker(dataArrayCompressor, fileName);
                                                });
                                            }
                                        }
                                    }
                                });
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        StorageHelper.SaveLogToDevice("CRASH App:" + exception.StackTrace);
                    }
                }
                    );
                // Completed right after the work is queued on the main thread, so the command
                // finishes before the user has picked anything.
                tcs.TrySetResult(true);
            };
            // The library button accepts any file type except names containing .wav, .mp4 or .mp3,
            // and uses the picker's file name for the stored file.
            libraryPopup.OnLibraryButton += (s, ev) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PopAsync();

                    try
                    {
                        var seletedFile = await FilePicker.PickAsync();

                        // A cancelled pick returns null and ends here without an alert.
                        if (seletedFile == null || seletedFile.FileName.Contains(".wav") || seletedFile.FileName.Contains(".mp4") || seletedFile.FileName.Contains(".mp3")) return;

                        var stream = await seletedFile.OpenReadAsync();
                        var base64String = await stream.ToBase64();
                        var data = Convert.FromBase64String(base64String);

                        // documents are stored as they are, everything else is compressed as an image
                        var okFormat = new string[] { ".pdf", ".doc", ".docx", ".txt", ".json", ".wav", ".mp4", ".mp3", ".svg", ".xls", ".xlsx", ".csv", ".mov" };

                        // The extension is lowercased before the lookup. Example: "Report.PDF"
                        // gives ".pdf" and is stored unchanged, while "scan.png" is not in the
                        // list and goes through the image compressor.
                        if (seletedFile.FileName == null || !okFormat.Contains(Path.GetExtension(seletedFile.FileName).ToLower()))
                        {
                            // compress photo
                            if (seletedFile.FileName.Contains(".heic") || seletedFile.FileName.Contains(".HEIC"))
                                seletedFile.FileName = "IMG_" + DateTime.Now.ToString("ddMMyyyyHHmmssfff");
                            var dataArrayCompressor = DependencyService.Get<IImageCompressorService>().ImageCompressor(data);

                            if (dataArrayCompressor.Length / 0x100000 > 10)
                            {
                                await CoreMethods.DisplayAlert("message_title_alert".GetValue(), "alert_message_limit_file_size".GetValue(), "ok".GetValue());
                            }
                            else
                            {
                                await Task.Run(async () =>
                                {
                                    await SetMediaFilePicker(dataArrayCompressor, seletedFile.FileName);
                                });
                            }
                        }
                        else
                        {
                            // Documents are measured on their original bytes, using the same
                            // whole-megabyte rule as images.
                            if (data.Length / 0x100000 > 10)
                            {
                                await CoreMethods.DisplayAlert("message_title_alert".GetValue(), "alert_message_limit_file_size".GetValue(), "ok".GetValue());
                            }
                            else
                            {
                                await Task.Run(async () =>
                                {
                                    await SetMediaFilePicker(data, seletedFile.FileName);
                                });
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        StorageHelper.SaveLogToDevice("CRASH App:" + exception.StackTrace);
                    }
                });
            };
            // Closing the popup without a choice also completes tcs. TrySetResult ignores every
            // call after the first, so completing tcs from several places is harmless.
            libraryPopup.OnDisapepearing += async (s, ev) =>
            {
                tcs.TrySetResult(true);
            };
            await PopupNavigation.Instance.PushAsync(libraryPopup);
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// Builds a new Media with a fresh Guid, the current user and today's year and month, and a
        /// MediaLink from it to the expense by both Expense.Id and Expense.ServerId. It stores the
        /// bytes locally and writes both rows. Returns true, or false after logging when any step
        /// throws.
        /// </summary>
        private async Task<bool> SetMediaFilePicker(byte[] data, string fileName)
        {
            try
            {
                // create Media
                Media media = new Media()
                {
                    Id = Guid.NewGuid(),
                    UserId = CurrentUser.Id,
                    AccountId = CurrentUser.Id,
                    Year = DateTime.Today.Year.ToString(),
                    Month = DateTime.Today.Month.ToString(),
                    IsActif = 1,
                    AddDate = DateTime.UtcNow,
                    EditDate = DateTime.UtcNow,
                    IsToSync = true,
                    Legend = mediaLegend,
                    Type = "expense",
                    IsDownloadFull = true,
                };
                // Cleared right after use, so a legend from an earlier signature is never applied
                // to a second file.
                mediaLegend = "";

                // create mediaLink
                MediaLink mediaLink = new MediaLink()
                {
                    Id = Guid.NewGuid(),
                    UserId = CurrentUser.Id,
                    FkColumnAppliId = Expense.Id,
                    FkColumnServerId = Expense.ServerId,
                    FkMediaAppliId = media.Id,
                    FkMediaServerId = media.ServerId,
                    LinkTable = "expense",
                    IsActif = 1,
                    AddDate = DateTime.UtcNow,
                    EditDate = DateTime.UtcNow,
                    Media = media,
                    IsToSync = true
                };

                //Sauvegarde du fichier
                await Task.Run(async () =>
                {
                    // The local path is assigned inside the background task. It is read only after
                    // the await, when the task has finished.
                    media.FilePathStorage = await StorageHelper.SaveFileToLocalStorage(data, fileName);
                    // When AutoSaveImage is on and there are bytes, a second copy is saved through
                    // SaveFile, and the time of that save is recorded in Settings.LastSaveFiles.
                    if (AppSettings.AutoSaveImage && data != null && data.Count() > 0)
                    {
                        await StorageHelper.SaveFile(data, fileName);
                        Settings.LastSaveFiles = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                    }
                });

                if (!string.IsNullOrEmpty(media.FilePathStorage))
                {
                    var paths = media.FilePathStorage.Split('/');
                    // The stored name is the last '/'-separated segment of the local path.
                    // Example: ".../files/IMG_1.jpg" gives "IMG_1.jpg". FileMime is set to that
                    // same name.
                    media.FileName = paths[paths.Length - 1];
                    media.FileMime = media.FileName;
                }

                // The link is added to the list on the main thread whether or not the rows are
                // written, so a database failure leaves an unsaved entry in the list until the next reload.
                Device.BeginInvokeOnMainThread(() => this.Expense.MediaLinks.Add(mediaLink));

                // Both objects carry new Guid Ids, so InsertOrReplace adds new rows here.
                App.LocalDb.InsertOrReplace(media);
                App.LocalDb.InsertOrReplace(mediaLink);

                // Marks the expense itself for sync as well as the new rows.
                this.Expense.IsToSync = true;

                // Raising MediaLinks marks the expense for sync through Expense_PropertyChanged.
                // This method runs inside Task.Run, so the event is raised on the main thread.
                Device.BeginInvokeOnMainThread(() => this.Expense.OnPropertyChanged("MediaLinks"));

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
                return await Task.FromResult(false);
            }
        }

        /// <summary>
        /// Opens the signature pad as a page. The attachment is created later, in
        /// SignaturePad_ContentSaved, when the pad raises ContentSaved; tcs is completed as soon as
        /// the page is pushed.
        /// </summary>
        async void Signature(object sender, TaskCompletionSource<bool> tcs)
        {
            // Nous vérifions si la pièce jointe a été envoyé sur le serveur
            await this.checkBeforeAddImage();

            Evrelor.Views.Popups.SignaturePad signaturePad = new Evrelor.Views.Popups.SignaturePad();
            // A new pad is created on each use, so the handler is attached once per pad.
            signaturePad.ContentSaved += SignaturePad_ContentSaved;
            await CoreMethods.PushPage(signaturePad);
            tcs.TrySetResult(true);
        }

        private async void SignaturePad_ContentSaved(object sender, System.IO.Stream content)
        {
            if (sender == null)
            {
                return;
            }
            // The legend must be copied before SetMedia runs, since SetMedia copies mediaLegend
            // into the new Media and then clears it.
            mediaLegend = (sender as Evrelor.Views.Popups.SignaturePad).Legend;
            // save the content
            if (content != null)
            {
                // isSignature true gives a SIG_ file name; isCamera keeps its default of false, so
                // no device copy is made.
                await Task.Run(async () => { await this.SetMedia(content, true); });
            }
        }

        /// <summary>
        /// Turns a stream from the camera, the signature pad or an edited image into a stored
        /// attachment, in the same way as SetMediaFilePicker: new Media and MediaLink rows, a local
        /// file, and the expense marked to sync. Returns true, or false after logging when any step
        /// throws.
        /// </summary>
        private async Task<bool> SetMedia(Stream content, bool isSignature, bool isCamera = false)
        {
            try
            {

                string fileName;
                if (isSignature)
                {
                    // The name is SIG_ or IMG_, then day, month, year, hours, minutes and seconds,
                    // then ".jpg", so the extension is fixed whatever the stream holds.
                    fileName = "SIG_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".jpg";
                }
                else
                {
                    fileName = "IMG_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".jpg";
                }

                // The whole stream is read into a base64 string and then disposed here, so callers
                // must not use their stream after handing it over.
                var dataImageBase64 = await content.ToBase64();
                if (content != null)
                {
                    content.Dispose();
                    content = null;
                }

                // create media
                Media media = new Media();
                media.Id = Guid.NewGuid();
                media.UserId = CurrentUser.Id;
                media.AccountId = CurrentUser.Id;
                media.Year = DateTime.Today.Year.ToString();
                media.Month = DateTime.Today.Month.ToString();
                media.IsActif = 1;
                media.Type = "expense";
                media.AddDate = DateTime.UtcNow;
                media.EditDate = DateTime.UtcNow;
                media.IsToSync = true;
                media.Legend = mediaLegend;
                media.IsDownloadFull = true;
                mediaLegend = "";

                // create mediaLink
                MediaLink mediaLink = new MediaLink();

                mediaLink.Id = Guid.NewGuid();
                mediaLink.UserId = CurrentUser.Id;
                mediaLink.FkColumnAppliId = Expense.Id;
                mediaLink.FkColumnServerId = Expense.ServerId;
                mediaLink.FkMediaAppliId = media.Id;
                mediaLink.FkMediaServerId = media.ServerId;
                mediaLink.LinkTable = "expense";
                mediaLink.IsActif = 1;
                mediaLink.AddDate = DateTime.UtcNow;
                mediaLink.EditDate = DateTime.UtcNow;
                mediaLink.Media = media;
                mediaLink.IsToSync = true;
                // The base64 string is decoded back to the bytes that are written to storage.
                byte[] data = Convert.FromBase64String(dataImageBase64);

                //Sauvegarde du fichier photo
        
                    await Task.Run(async () =>
                    {

                        media.FilePathStorage = await StorageHelper.SaveFileToLocalStorage(data, fileName);

                        // A device copy is made only for camera photos when
                        // AllowSaveTakenPhotoToDevice is on and there are bytes. A successful copy
                        // updates Settings.LastSaveFiles.
                        if (isCamera && AppSettings.AllowSaveTakenPhotoToDevice && data != null && data.Count() > 0)
                        {
                            await StorageHelper.SaveFile(data, fileName);
                            Settings.LastSaveFiles = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                        }
                    });

                if (!string.IsNullOrEmpty(media.FilePathStorage))
                {
                    var paths = media.FilePathStorage.Split('/');
                    // Same rule as in SetMediaFilePicker: the file name is the last '/'-separated
                    // segment of the local path.
                    media.FileName = paths[paths.Length - 1];
                }

                // The new link is appended to the list before its rows are written.
                this.Expense.MediaLinks.Add(mediaLink);

                App.LocalDb.InsertOrReplace(media);
                App.LocalDb.InsertOrReplace(mediaLink);
                this.Expense.IsToSync = true;

                // The "MediaLinks" notification is raised on the main thread and runs
                // Expense_PropertyChanged, which sends EXPENSE_CHANGED.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.Expense.OnPropertyChanged("MediaLinks");
                });

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
                return await Task.FromResult(false);
            }
        }

        /// <summary>
        /// Chooses how to open an attachment from its Media state, the platform and the network.
        /// Most cases open MediaDetailViewModel with the link, and offline cases that would need a
        /// download show an alert instead. tcs is completed in finally, on every path.
        /// </summary>
        private async void ViewMedia(MediaLink mediaLink, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // Cancel when document not sync
                if (mediaLink.Media != null && mediaLink.Media.isPDF && mediaLink.Media.FilePathStorage == null && !ConnectivityHelper.IsNetworkAvailable(false))
                {
                    // A PDF with no local copy cannot be fetched without a network, so the detail
                    // page is not opened.
                    await this.CoreMethods.DisplayAlert("error".GetValue(), "alert_need_enable_download_pdf".GetValue(), "ok".GetValue());
                    tcs.TrySetResult(true);
                    return;
                }

                //open details page with the selected media
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add(ContentKey.SELECTED_MEDIA, mediaLink);

                // A link whose Media was never loaded cannot be shown, so an alert is shown
                // instead of the detail page.
                if (mediaLink.Media == null)
                {
                    await this.CoreMethods.DisplayAlert("error".GetValue(), "alert_media_sync_error".GetValue(), "ok".GetValue());
                    tcs.TrySetResult(true);
                    return;
                }

                // On Android an openable file is shown from its local copy when there is one.
                // Otherwise it is opened from its server FilePath or its ImageUri, and only when
                // the network is available.
                if (mediaLink.Media.FileCanOpen && Device.RuntimePlatform == "Android")
                {
                    if (mediaLink.Media.FilePathStorage != null)
                    {
                        await this.CoreMethods.PushViewModel<MediaDetailViewModel>(parameters, animate: false);
                    }
                    else if (mediaLink.Media.FilePath != null)
                    {
                        if (ConnectivityHelper.IsNetworkAvailable(false))
                        {
                            await this.CoreMethods.PushViewModel<MediaDetailViewModel>(parameters, animate: false);
                        }
                        else
                        {
                            await this.CoreMethods.DisplayAlert("error".GetValue(), "alert_message_error_when_open_pdf_offline".GetValue(), "ok".GetValue());
                        }
                    }
                    else if (mediaLink.Media.ImageUri != null)
                    {
                        if (ConnectivityHelper.IsNetworkAvailable(false))
                        {
                            // An ImageUri is handed to the system launcher instead of the detail
                            // page.
                            var mediaLinkUri = new Uri(mediaLink.Media.ImageUri);
                            var canOpenUrl = await Launcher.CanOpenAsync(mediaLinkUri);
                            // Returning here still runs the finally block, so tcs is completed
                            // even when no app can open the link.
                            if (!canOpenUrl) return;
                            await Launcher.OpenAsync(mediaLinkUri);
                        }
                        else
                        {
                            await this.CoreMethods.DisplayAlert("error".GetValue(), "alert_message_error_when_open_pdf_offline".GetValue(), "ok".GetValue());
                        }
                    }
                }
                else if (mediaLink.Media.FileCanOpen && Device.RuntimePlatform == "iOS")
                {
                    // On iOS an openable file goes to the detail page when it has a local copy.
                    // With only an ImageUri it goes there only when online. With neither, it also
                    // goes to the detail page.
                    if (mediaLink.Media.FilePathStorage != null)
                    {
                        await this.CoreMethods.PushViewModel<MediaDetailViewModel>(parameters, animate: false);
                    }
                    else if (mediaLink.Media.ImageUri != null)
                    {
                        if (ConnectivityHelper.IsNetworkAvailable(false))
                        {
                            await this.CoreMethods.PushViewModel<MediaDetailViewModel>(parameters, animate: false);
                        }
                        else
                        {
                            await this.CoreMethods.DisplayAlert("error".GetValue(), "alert_message_error_when_open_pdf_offline".GetValue(), "ok".GetValue());
                        }
                    }
                    else
                    {
                        await this.CoreMethods.PushViewModel<MediaDetailViewModel>(parameters, animate: false);
                    }
                }
                else
                {
                    // Media that FileCanOpen does not flag, on any platform, always goes to the
                    // detail page.
                    await this.CoreMethods.PushViewModel<MediaDetailViewModel>(parameters, animate: false);
                }
            }
            catch (Exception exception)
            {
                await this.CoreMethods.DisplayAlert("error".GetValue(), exception.Message, "ok".GetValue());
                StorageHelper.SaveLogToDevice("CRASH App:" + exception.StackTrace);
            }
            finally
            {
                tcs.TrySetResult(true);
            }
        }

        /// <summary>
        /// Removes an attachment by the same rule as the delete case of OnMediaSaved, also allowing
        /// a null Media. The link is then taken off the expense's list.
        /// </summary>
        private void DeleteMedia(MediaLink mediaLink, TaskCompletionSource<bool> tcs)
        {
            // A link that reached the server stays in the database as inactive and to sync, so the
            // next sync can remove it there. Its Media is kept in the same way only when the Media
            // also has a ServerId.
            if (mediaLink.ServerId > 0)
            {
                if (mediaLink.Media != null && mediaLink.Media.ServerId > 0)
                {
                    mediaLink.Media.IsActif = 0;
                    mediaLink.Media.IsToSync = true;
                    App.LocalDb.Update(mediaLink.Media);
                }
                else if (mediaLink.Media != null)
                {
                    // Media that has no ServerId is deleted locally even while the link is kept
                    // for the server.
                    App.LocalDb.Delete(mediaLink.Media);
                }

                mediaLink.IsActif = 0;
                mediaLink.IsToSync = true;
                App.LocalDb.Update(mediaLink);
            }
            else
            {
                // A link that never got a ServerId is deleted from the database together with its
                // Media, since there is nothing on the server to tell.
                if (mediaLink.Media != null)
                {
                    App.LocalDb.Delete(mediaLink.Media);
                }
                App.LocalDb.Delete(mediaLink);
            }
            Expense.MediaLinks.Remove(mediaLink);
            // Raising "MediaLinks" runs Expense_PropertyChanged, which marks the expense for sync
            // and sends EXPENSE_CHANGED.
            this.Expense.OnPropertyChanged("MediaLinks");
            tcs.TrySetResult(true);
        }
    }
}
