/*
 * Shows download progress for three categories (interventions, media files and everything else) as
 * percentage labels and progress bars. The constructor subscribes to two ISyncService messages:
 * one supplies the expected totals, and the other reports a single finished item of a category.
 * Both handlers share counters and totals that are captured as constructor locals. The Message
 * bindable property takes a "position/total/kind" string and sets the intervention or media
 * display directly. Totals need to arrive before item updates, or percentages are computed against
 * the default totals.
 */
using Evrelor.Constants;
using Evrelor.IServices;
using Plugin.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingScreen : ContentView
    {
        /// <summary>
        /// Defaults to null, binds one way, and runs OnMessageChanged on every change of value.
        /// </summary>
        public static readonly BindableProperty MessageProperty =
                    BindableProperty.Create("Message", typeof(string), typeof(LoadingScreen), null, BindingMode.OneWay, null, OnMessageChanged);

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public LoadingScreen()
        {
            InitializeComponent();
            // Every label starts at 0% until the first message arrives.
            lblMessage.Text = TranslateExtension.GetValue("text_download_interventions", null) + "0%";
            lblMediaMessage.Text = TranslateExtension.GetValue("text_download_file", null) + "0%";
            lblOtherMessage.Text = TranslateExtension.GetValue("text_download_others", null) + "0%";
            // These fallback totals hold until TOTAL_DOWNLOAD supplies real ones. The lambdas
            // capture these locals, and nothing here resets them, so counts keep accumulating for
            // the view's lifetime.
            int otherDownloaded = 0, totalOther = 500, interDownloaded = 0, totalIntervention = 2000, fileDownloaded = 0, totalMedia = 2000;
            MessagingCenter.Subscribe<ISyncService, TotalDownload>(this, MessageKey.TOTAL_DOWNLOAD, (sender, totalDownload) => {
                // Only a positive total replaces the current one, so a zero or negative count
                // keeps the previous value and the divisors below stay non-zero.
                if (totalDownload.TotalIntervention > 0)
                {
                    totalIntervention = totalDownload.TotalIntervention;
                }
                if (totalDownload.TotalMedia > 0)
                {
                    totalMedia = totalDownload.TotalMedia;
                }
                if (totalDownload.TotalOther > 0)
                {
                    totalOther = totalDownload.TotalOther;
                }
            });
            MessagingCenter.Subscribe<ISyncService, string>(this, MessageKey.DOWNLOAD_UPDATED, (sender, args) => {
                // Labels and bars are changed only on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    switch (args)
                    {
                        // Each message adds one item, and the int cast truncates the percentage: 1
                        // of 3 gives 33%.
                        case "INTERVENTION":
                            interDownloaded++;
                            // Once the counter passes the total, the display stays at its last
                            // value instead of exceeding 100%.
                            if (interDownloaded <= totalIntervention)
                            {
                                lblMessage.Text = TranslateExtension.GetValue("text_download_interventions", null) + ((int)((interDownloaded * 1.0 / totalIntervention) * 100)).ToString() + "%";
                                pbPercentDownloaded.Progress = interDownloaded * 1.0 / totalIntervention;
                            }
                            break;
                        case "MEDIA":
                            fileDownloaded++;
                            if (fileDownloaded <= totalMedia)
                            {
                                lblMediaMessage.Text = TranslateExtension.GetValue("text_download_file", null) + ((int)((fileDownloaded * 1.0 / totalMedia) * 100)).ToString() + "%";
                                pbMediaDownloaded.Progress = fileDownloaded * 1.0 / totalMedia;
                            }
                            break;
                        // Any string other than "INTERVENTION" or "MEDIA" counts toward the others
                        // category.
                        default:
                            otherDownloaded++;
                            if (otherDownloaded <= totalOther)
                            {
                                lblOtherMessage.Text = TranslateExtension.GetValue("text_download_others", null) + ((int)((otherDownloaded * 1.0 / totalOther) * 100)).ToString() + "%";
                                pbOrtherloaded.Progress = otherDownloaded * 1.0 / totalOther;
                            }
                            break;
                    }
                });
            });
        }

        private static void OnMessageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LoadingScreen uc))
                return;
            // An empty or whitespace message puts the generic synchronizing text on the
            // interventions label and leaves the bars unchanged.
            if (string.IsNullOrWhiteSpace(newValue as string))
            {
                uc.lblMessage.Text = TranslateExtension.GetValue("content_message_synchronizing", null);
            }
            else
            {
                var message = (string)newValue;
                string[] values = message.Split('/');
                // Needs at least three integer parts and a positive total, and extra parts are
                // ignored. For example, "3/12/1" gives 25% and progress 0.25 on the media bar.
                if (values.Length > 2 && int.TryParse(values[0], out int position) && int.TryParse(values[1], out int total) && int.TryParse(values[2], out int uploadOrDownload) && total > 0)
                {
                    int percent = (int)((position * 1.0 / total) * 100);
                    string key = "";
                    // Kind 1 selects media, and any other integer updates the interventions
                    // display.
                    if (uploadOrDownload == 1)
                    {
                        key = TranslateExtension.GetValue("text_download_file", null);
                        uc.lblMediaMessage.Text = key + percent.ToString() + "%";
                        uc.pbMediaDownloaded.Progress = position * 1.0 / total;
                    }
                    else
                    {
                        key = TranslateExtension.GetValue("text_download_interventions", null);
                        uc.lblMessage.Text = key + percent.ToString() + "%";
                        uc.pbPercentDownloaded.Progress = position * 1.0 / total;
                    }
                }
                else
                {
                    // A string that does not parse this way falls back to the synchronizing text.
                    uc.lblMessage.Text = TranslateExtension.GetValue("content_message_synchronizing", null);
                }
            }
        }
    }
}
