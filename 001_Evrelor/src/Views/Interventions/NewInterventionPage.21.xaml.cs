using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Evrelor.Data;
using Evrelor.Extensions;
using Evrelor.Models.Attachments;
using Evrelor.Models.ExpenseReports;
using Evrelor.Models.MapTitles;
using Evrelor.Models.Master;
using Evrelor.Models.Positioning;
using Evrelor.ViewModels.Interventions;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using TinyMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewInterventionPage : ExtendContentPage
    {
        private bool _onAppearingDone;
        public NewInterventionPage()
        {
            ExtendedViewModel.InitCommand.Execute(null);
            BindingContext = ExtendedViewModel = new NewInterventionViewModel(Navigation);
            ExtendedViewModel.Navigation = Navigation;
            ExtendedViewModel.ExpensesReportNavigation = ExpensesReportNavigation;

            InitializeComponent();
            // Removing any earlier subscription for this page first keeps a second subscription
            // from firing ExOnFocus twice per focus.
            MessagingCenter.Unsubscribe<NoteView>(this, "Focus");
            MessagingCenter.Unsubscribe<TitleView>(this, "Focus");

            MessagingCenter.Subscribe<NoteView>(this, "Focus", sender =>
            {
                // Messages can arrive after the binding context is cleared, so they are ignored
                // then.
                if (BindingContext != null)
                {
                    ExtendedViewModel.ExOnFocus(EntryCell.Note, (sender.BindingContext as PlanVisitNote).Label, (sender.BindingContext as PlanVisitNote).Note);
                }
            });

            MessagingCenter.Subscribe<TitleView>(this, "Focus", sender =>
            {
                if (BindingContext != null)
                {
                    ExtendedViewModel.ExOnFocus(EntryCell.Title, null, sender.Title.Text);
                }
            });
         }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing fires again whenever the page returns to the foreground or a popup
            // closes, so this flag keeps the totals, photo lookup and popups to the first
            // appearance only.
            if (_onAppearingDone) return;

            _onAppearingDone = true;

            if (CrossConnectivity.Current.IsConnected)
            {
                if (ExtendedViewModel.UserTicket.Inter.InterventionDetails != null)
                {
                    // Quantities of every detail except those of type 5 are summed; for quantities
                    // 2 and 3 plus a type-5 line of 4, the total is 5.
                    ExtendedViewModel.InterventionTotal =
                        ExtendedViewModel.UserTicket.Inter.InterventionDetails
                            .Where((InterventionDetail arg) => arg.Type != 5)
                            .Sum((InterventionDetail d) => d.Quantity);
                }

                if (ExtendedViewModel.UserTicket.Inter.Attachments != null)
                {
                    var attachment =
                            ExtendedViewModel.UserTicket.Inter.Attachments
                                .FirstOrDefault((Attachment arg) => arg.Type == AttachmentType.Picture);
                    if (attachment != null)
                    {
                        // Caching is off so the image is fetched again from the server each time
                        // rather than served from an older cached copy.
                        var src = $"{Services.ApiService.CurrentHost}/{Services.ApiService.Company}/Picture.aspx?context=intercom&id={attachment.Id}";

                        ImgSrc = new UriImageSource
                        {
                            CachingEnabled = false,
                            Uri = new Uri(src)
                        };
                    }
                }

                ExtendedViewModel.CheckIfClosingIntervention();


                if (ExtendedViewModel.IsAnomaly)
                {
                    foreach (var anonmaly in ExtendedViewModel.Anomalies)
                    {
                        // Only anomalies still in progress on the intervention are updated; an id
                        // with no in-progress match is skipped, so an anomaly is never moved to
                        // Done twice.
                        var ano = ExtendedViewModel.UserTicket.Inter.Anomalies.FirstOrDefault((Anomaly arg) => arg.Id == anonmaly.Id && arg.Status == AnomalyStatus.InProgress);
                        if (ano != null)
                        {
                            // The status change and link fields are copied onto the intervention's
                            // own anomaly entry, so they travel with the intervention rather than
                            // staying only in the view model's list.
                            ano.Status = AnomalyStatus.Done;
                            ano.LinkClub = anonmaly.LinkClub;
                            ano.LinkProspect = anonmaly.LinkProspect;
                            ano.EquipmentCanRemain = anonmaly.EquipmentCanRemain;
                        }
                    }

                    // The popup is opened only after the matching anomalies are marked Done, so it
                    // shows the updated states.
                    OpenAnomalyPopup();
                }
                else
                {
                    // With no anomalies to show, the busy state ends here; otherwise it ends when
                    // the popup is cancelled.
                    StopUi();
                }

            }
            else
            {
                // Without a network the closing check still runs, but totals, photo and anomaly
                // handling are skipped.
                ExtendedViewModel.CheckIfClosingIntervention();
                OpenNoNetworkPopup();
            }

        }

        private void OpenAnomalyPopup()
        {
            var popup = new AnomalyListExtended(this, ExtendedViewModel.Anomalies)
            {
                IsSignOnly = true
            };
            PopupNavigation.PushAsync(popup);

            popup.NavigationRequested += async (page) =>
            {
                // The short waits let the popup finish its touch handling before navigating, and
                // let the pushed page show before the popup is removed beneath it.
                await Task.Delay(100);
                ExtendedViewModel.AnomalyNavigation(page);
                await Task.Delay(500);
                await PopupNavigation.RemovePageAsync(popup);
            };

            // Cancelling the popup must end the busy state, since StopUi was not called when the
            // popup opened.
            popup.Cancel += () => StopUi();
        }

        private void OpenNoNetworkPopup()
        {
            PopupNavigation.PushAsync(new Popups.NoNetworkPopup());
        }

        /// <summary>
        /// The template builds a fresh header each time it is used: a top separator, a title row
        /// with expand and collapse indicators, and a bottom separator.
        /// </summary>
        private DataTemplate CreateCommentHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var separatorColor = Color.FromHex("#CCCCCC");

                var container = new StackLayout
                {
                    Spacing = 0
                };

                container.Children.Add(new BoxView
                {
                    BackgroundColor = separatorColor,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                var header = new StackLayout
                {
                    Spacing = 0,
                    BackgroundColor = Color.WhiteSmoke,
                    HeightRequest = 38,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var commentTitle = new Xamarin.Forms.Extensions.TranslateExtension();
                // The title is resolved once, when the header is built, so a later language change
                // does not update it.
                commentTitle.SetValue(Xamarin.Forms.Extensions.TranslateExtension.KeyProperty, "label_text_comment");

                header.Children.Add(new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = ((IMarkupExtension)commentTitle).ProvideValue(null) as string,
                    Margin = new Thickness(10, 0, 10, 0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                });

                var upImage = new Xamarin.Forms.Extensions.ImageResourceExtension();
                upImage.SetValue(Xamarin.Forms.Extensions.ImageResourceExtension.KeyProperty, "ic_up.png");

                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = ((IMarkupExtension)upImage).ProvideValue(null) as ImageSource,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The up arrow shows while the comment section is expanded, and the down arrow
                // below shows when it is collapsed; both are disabled, so they only indicate
                // state.
                collapseButton.SetBinding(IsVisibleProperty, new Binding("Expanded", source: commentPlanV));
                header.Children.Add(collapseButton);

                // A converter in the page's own resources wins over the application-wide one with
                // the same key.
                var reverseBoolConverter = (Resources != null && Resources.TryGetValue("ReverseBoolConverter", out var pageConverter)
                    ? pageConverter
                    : Application.Current.Resources["ReverseBoolConverter"]) as IValueConverter;

                var downImage = new Xamarin.Forms.Extensions.ImageResourceExtension();
                downImage.SetValue(Xamarin.Forms.Extensions.ImageResourceExtension.KeyProperty, "ic_down.png");

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = ((IMarkupExtension)downImage).ProvideValue(null) as ImageSource,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                expandButton.SetBinding(IsVisibleProperty, new Binding("Expanded", converter: reverseBoolConverter, source: commentPlanV));
                header.Children.Add(expandButton);

                container.Children.Add(header);

                container.Children.Add(new BoxView
                {
                    BackgroundColor = separatorColor,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                return container;
            });
        }
    }
}
