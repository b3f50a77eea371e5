using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.ViewModels.Shared;
using TinyMVVM;
using Xamarin.Forms;

namespace Evrelor.ViewModels.Issues
{
    /// <summary>
    /// One issue (SELECTED_ISSUE, read with all it shows): its customer, site ("open map" once it
    /// has coordinates), linked equipment, custom fields, replies and files. "Add a reply" opens
    /// the reply page; the reply it sends back (REPLY_CHANGED) is stored for the next sync and
    /// shows at once.
    /// </summary>
    public class IssueDetailViewModel : BaseViewModel
    {
        private Issue issue;
        public Issue Issue
        {
            get => issue;
            set => SetProperty(ref issue, value);
        }

        public string LabelClient => Settings.Terminology.GetClientSingularName;

        public string TextEquipment => Settings.Terminology.GetEquipmentName;

        public ICommand OpenMapCommand { get; }
        public ICommand OpenEquipmentDetail { get; }
        public ICommand ViewMediaCommand { get; }
        public ICommand AddReplyCommand { get; }

        public IssueDetailViewModel()
        {
            OpenMapCommand = new AwaitCommand(OpenMap);
            OpenEquipmentDetail = new AwaitCommand<LinkIssueEquipment>(ViewEquipment);
            ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
            AddReplyCommand = new AwaitCommand(AddReply);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            Issue = parameters?.GetValue<Issue>(ContentKey.SELECTED_ISSUE) ?? new Issue();
            Title = Settings.Terminology.GetIssueSingularName + (Issue.CodeId > 0 ? " #" + Issue.CodeId : "");
            RegisterMessagingCenter<AddReplyViewModel, string>(this, MessageKey.REPLY_CHANGED, OnReplyChanged);
            RegisterMessagingCenter<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, OnMediaSaved);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<AddReplyViewModel, string>(this, MessageKey.REPLY_CHANGED);
            MessagingCenter.Unsubscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED);
        }

        /// <summary>
        /// The device's maps app at the site's coordinates.
        /// </summary>
        private async void OpenMap(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                var address = Issue.Address;
                await Xamarin.Essentials.Map.OpenAsync(address.Latitude, address.Longitude,
                    new Xamarin.Essentials.MapLaunchOptions { Name = string.IsNullOrWhiteSpace(address.Societe) ? address.FullAddress : address.Societe });
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
            tcs.SetResult(true);
        }

        private async void ViewEquipment(LinkIssueEquipment link, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<Equipments.EquipmentDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_EQUIPMENT, link.Equipment } });
            tcs.SetResult(true);
        }

        private async void ViewMedia(MediaLink link, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<MediaDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_MEDIA, link } });
            tcs.SetResult(true);
        }

        private async void AddReply(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<AddReplyViewModel>();
            tcs.SetResult(true);
        }

        /// <summary>
        /// The reply written in the reply page, by the signed-in user, stored for the next sync.
        /// </summary>
        private void OnReplyChanged(AddReplyViewModel sender, string text)
        {
            var reply = new IssueReply
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                FkIssueAppliId = Issue.Id,
                FkIssueServerId = Issue.ServerId,
                FkUserServerId = CurrentUser.Id,
                OwnerName = CurrentUser.FullName,
                Message = text,
                IsInternalUser = true,
                AddDate = DateTime.Now,
                EditDate = DateTime.Now,
                IsToSync = true
            };
            App.LocalDb.Insert(reply);
            Issue.Messages.Add(reply);
        }

        /// <summary>
        /// A file of this issue saved or deleted in the media page: stored for the next sync, and
        /// its tile shows the change.
        /// </summary>
        private void OnMediaSaved(MediaDetailViewModel sender, MediaLink mediaLink)
        {
            var match = Issue.MediaLinks.FirstOrDefault(m => m.Id == mediaLink.Id);
            if (match == null)
            {
                return;
            }
            MediaHelper.SaveMediaChange(mediaLink);
            if (mediaLink.IsDelete)
            {
                Issue.MediaLinks.Remove(match);
            }
            else
            {
                Issue.MediaLinks[Issue.MediaLinks.IndexOf(match)] = mediaLink;
            }
        }
    }
}
