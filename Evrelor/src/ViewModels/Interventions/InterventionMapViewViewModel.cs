/*
 * View model for a page that shows a collection of interventions on a map and opens the detail
 * page of one of them. InitAsync fills the collection, either from a list passed in navigation or
 * from the service. OnPageCreated subscribes to messaging-center messages and OnPopped removes
 * some of them. The change messages only raise a flag, a settings message rebuilds the title, and
 * an App message opens the intervention whose id is held in preferences. EditIntervention loads
 * that intervention on a background task, then hides the loader and navigates on the main thread.
 */
using Acr.UserDialogs;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Services;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Interventions
{
    public class InterventionMapViewViewModel : BaseViewModel
    {
        private bool isDeniedLocation;
        private CancellationTokenSource cts;
        /// <summary>
        /// The translated format string gets the current terminology's singular intervention name;
        /// the SETTINGS_CHANGED handler rebuilds the title the same way.
        /// </summary>
        private string titleInterventionMap = string.Format("page_title_intervention_map".TranslateExtension(), Settings.Terminology.GetInterventionSingularName);
        public string TitleInterventionMap { get => titleInterventionMap; set => SetProperty(ref titleInterventionMap, value); }
        public ObservableCollection<Intervention> Interventions { get; set; }
        /// <summary>
        /// Starts true, and is set to true again whenever the detail or new-intervention view model
        /// sends INTERVENTION_CHANGED.
        /// </summary>
        public bool interventionChanged = true;
        public ICommand CloseViewCommand { get; set; }
        public readonly IInterventionService interventionService;

        public InterventionMapViewViewModel(IInterventionService interventionService) {
            this.interventionService = interventionService;
            // AwaitCommand passes the handler a TaskCompletionSource, and the handler must
            // complete it.
            CloseViewCommand = new AwaitCommand(CloseView);
        }

        /// <summary>
        /// The fallback branch waits on the service call with .Result, so the page blocks until
        /// today's interventions are loaded.
        /// </summary>
        public override void InitAsync(TinyMVVM.NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            // The map works on a deep copy, so edits here do not touch the caller's list; opened
            // without a list (from the menu, or for the widget's intervention), it shows the user's
            // interventions of today, as the list does.
            this.Interventions = parameters?.GetValue<ObservableCollection<Intervention>>(ContentKey.LIST_INTERVENTION)?.DeepCopy()
                ?? interventionService.GetInterventions(DateTime.Today, AppSettings.MobileShowNotDone, 0).Result.ToObservableCollection();
        }

        public override void OnPageCreated() {
            base.OnPageCreated();
            // Permet de surveiller les changements dans la page detail
            MessagingCenter.Subscribe<InterventionDetailViewModel>(this, MessageKey.INTERVENTION_CHANGED, OnInterventionChanged);
            MessagingCenter.Subscribe<NewInterventionViewModel>(this, MessageKey.INTERVENTION_CHANGED, OnInterventionChanged);
            MessagingCenter.Subscribe<App>(this, MessageKey.INTERVENTION_DETAIL, OnOpenInterventionDetail);
            // Removing any earlier handler first means that a second OnPageCreated call still
            // leaves just one settings handler.
            MessagingCenter.Unsubscribe<SyncDataService>(this, MessageKey.SETTINGS_CHANGED);
            MessagingCenter.Subscribe<SyncDataService>(this, MessageKey.SETTINGS_CHANGED, (sender) =>
            {
                // The settings message is sent by the sync service, so the bound title is updated
                // through the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    TitleInterventionMap = string.Format("page_title_intervention_map".TranslateExtension(), Settings.Terminology.GetInterventionSingularName);
                });
            });
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<InterventionDetailViewModel>(this, MessageKey.INTERVENTION_CHANGED);
            MessagingCenter.Unsubscribe<NewInterventionViewModel>(this, MessageKey.INTERVENTION_CHANGED);
            MessagingCenter.Unsubscribe<App>(this, MessageKey.INTERVENTION_DETAIL);
        }

        /// <summary>
        /// The TaskCompletionSource is completed only after the page is popped.
        /// </summary>
        private async void CloseView(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PopViewModel();
            tcs.TrySetResult(true);
        }

        private void OnInterventionChanged(object sender) { 
            this.interventionChanged = true;
        }

        public void OnOpenInterventionDetail(object sender)
        {
            try
            {
                // An empty or whitespace value means no detail page is pending, so nothing
                // happens.
                var idInter = Preferences.Get("interventionId", "");
                if (!string.IsNullOrWhiteSpace(idInter))
                {
                    // The stored id is cleared before it is parsed. If the text is not a valid
                    // Guid, the constructor throws, the catch below logs it, and the same text is
                    // not retried.
                    Preferences.Set("interventionId", "");
                    // Only Id is set, because EditIntervention reads only sender.Id to fetch the
                    // full intervention. No command awaits this TaskCompletionSource.
                    EditIntervention(new Intervention() { Id = new Guid(idInter) }, new TaskCompletionSource<bool>());
                }
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
            }
        }

        public void EditIntervention(Intervention sender, TaskCompletionSource<bool> tcs)
        {
            // The loader is hidden only inside the continuation, so it stays visible until the
            // fetch ends, whatever its outcome.
            UserDialogs.Instance.Loading("message_loading".TranslateExtension()).Show();
            Task.Run(async () =>
            {
                var result = await interventionService.GetIntervention(sender.Id);
                return result;
            }).ContinueWith((task) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    UserDialogs.Instance.Loading().Hide();
                    // If the result is null, no page is pushed, but the TaskCompletionSource is
                    // still completed.
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        try
                        {
                            if (task.Result != null) 
                            {
                                var parameters = new TinyMVVM.NavigationParameters { 
                                    { ContentKey.SELECTED_INTERVENTION, task.Result }
                                };

                                await CoreMethods.PushViewModel<InterventionDetailViewModel>(parameters, animate: true);
                            }
                        }
                        catch (Exception e)
                        {
                            await CoreMethods.DisplayAlert("error".TranslateExtension(), e.Message, "ok".TranslateExtension());
                            StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
                        }
                    }
                    else if (task.IsFaulted)
                    {
                        // The fault arrives wrapped in an AggregateException; GetBaseException
                        // gives the inner exception's message for the alert.
                        await CoreMethods.DisplayAlert("error".TranslateExtension(), task.Exception.GetBaseException().Message, "ok".TranslateExtension());
                    }
                    // This runs for every task status, including cancellation, after any alert or
                    // push has been awaited.
                    tcs.TrySetResult(true);
                });
            });
        }

    }
}
