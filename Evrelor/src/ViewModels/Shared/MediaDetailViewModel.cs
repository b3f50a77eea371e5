using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.Views.Shared;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Shared
{
    /// <summary>
    /// One file of an intervention, a group or an expense: an image with its details and legend,
    /// a PDF in the viewer, any other file from the server. The page works on a copy of the link;
    /// Save and Delete send the copy to the caller (MEDIA_SAVED), which stores it, and close the
    /// page. A locked file (LOCK_MEDIA) can be seen and shared only.
    /// </summary>
    public class MediaDetailViewModel : BaseViewModel
    {
        private MediaLink mediaLink;
        public MediaLink MediaLink
        {
            get => mediaLink;
            set => SetProperty(ref mediaLink, value);
        }

        private ImageSource imageDisplay;
        public ImageSource ImageDisplay
        {
            get => imageDisplay;
            set => SetProperty(ref imageDisplay, value);
        }

        private bool isCanEditMedia = true;
        public bool IsCanEditMedia
        {
            get => isCanEditMedia;
            set => SetProperty(ref isCanEditMedia, value);
        }

        private Stream pdfStream;
        public Stream PdfStream
        {
            get => pdfStream;
            set => SetProperty(ref pdfStream, value);
        }

        public ICommand ShareMediaCommand { get; }
        public ICommand EditMediaCommand { get; }
        public ICommand DeleteMediaCommand { get; }
        public ICommand SaveMediaCommand { get; }

        public MediaDetailViewModel()
        {
            ShareMediaCommand = new AwaitCommand(ShareMedia);
            EditMediaCommand = new AwaitCommand(EditMedia);
            DeleteMediaCommand = new AwaitCommand(DeleteMedia);
            SaveMediaCommand = new AwaitCommand(SaveMedia);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var link = parameters?.GetValue<MediaLink>(ContentKey.SELECTED_MEDIA);
            IsCanEditMedia = !(parameters?.GetValue<bool>(ContentKey.LOCK_MEDIA) ?? false);
            // The link's JSON leaves its Media out, so both are copied.
            var copy = link.DeepCopy();
            copy.Media = link.Media.DeepCopy();
            Title = copy.Media.FileName;
            Show(copy);
            // A server file not on the device yet is downloaded first (the caller's link learns
            // where it is).
            if (copy.Media.ServerId > 0 && (string.IsNullOrEmpty(copy.Media.FilePathStorage) || !File.Exists(copy.Media.FilePathStorage)))
            {
                UserDialogs.Instance.Loading("message_loading".GetValue()).Show();
                Task.Run(() => syncService.SyncMediaFromServer(copy.Media, false)).ContinueWith(task => Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.Loading().Hide();
                    link.Media.FilePathStorage = copy.Media.FilePathStorage;
                    Show(copy);
                }));
            }
        }

        /// <summary>
        /// Binds the link again: an image from its file, a PDF on the device in the viewer.
        /// </summary>
        private void Show(MediaLink link)
        {
            mediaLink = link;
            OnPropertyChanged(nameof(MediaLink));
            ImageDisplay = link.Media.ImageDisplay;
            PdfStream = link.Media.isOpenPDFOfline ? new MemoryStream(File.ReadAllBytes(link.Media.FilePathStorage)) : null;
        }

        /// <summary>
        /// The device's share sheet with the file; nothing while the file is not on the device
        /// (its server address carries the user's password).
        /// </summary>
        private async void ShareMedia(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                var media = MediaLink.Media;
                if (!string.IsNullOrEmpty(media.FilePathStorage) && File.Exists(media.FilePathStorage))
                {
                    await Share.RequestAsync(new ShareFileRequest { Title = media.FileName, File = new ShareFile(media.FilePathStorage) });
                }
            }
            catch (Exception exception)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + exception.StackTrace);
            }
            tcs.SetResult(true);
        }

        /// <summary>
        /// Modify opens the image editor on the file. The edited picture replaces the file and the
        /// copy goes to the caller (MEDIA_SAVED), which stores it for the next sync; the page shows
        /// the new picture.
        /// </summary>
        private async void EditMedia(object sender, TaskCompletionSource<bool> tcs)
        {
            var media = MediaLink.Media;
            if (!string.IsNullOrEmpty(media.FilePathStorage) && File.Exists(media.FilePathStorage))
            {
                var editor = new ImageEditorPage(media.FilePathStorage) { Title = media.FileName };
                editor.ContentSaved += (s, content) =>
                {
                    using (var file = File.Create(media.FilePathStorage))
                    {
                        content.CopyTo(file);
                    }
                    media.IsToSync = true;
                    MessagingCenter.Send<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, MediaLink);
                    Show(MediaLink);
                };
                await CoreMethods.PushPage(editor);
            }
            tcs.SetResult(true);
        }

        private async void DeleteMedia(object sender, TaskCompletionSource<bool> tcs)
        {
            MediaLink.IsDelete = true;
            MessagingCenter.Send<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, MediaLink);
            await CoreMethods.PopViewModel();
            tcs.SetResult(true);
        }

        /// <summary>
        /// Sends the copy with its new legend; the caller stores it.
        /// </summary>
        private async void SaveMedia(object sender, TaskCompletionSource<bool> tcs)
        {
            MessagingCenter.Send<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, MediaLink);
            await CoreMethods.PopViewModel();
            tcs.SetResult(true);
        }
    }
}
