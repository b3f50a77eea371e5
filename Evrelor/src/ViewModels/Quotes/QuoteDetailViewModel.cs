using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Shared;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Quotes
{
    /// <summary>
    /// One quote or invoice read from the local database: its customer, site and status, its lines
    /// and totals, its custom fields and files. Edit opens the form; the download button opens
    /// its PDF file (downloaded from the server the first time), as a file tile does.
    /// </summary>
    public class QuoteDetailViewModel : BaseViewModel
    {
        private readonly IInvoiceService invoiceService;

        private Invoice quote;
        public Invoice Quote
        {
            get => quote;
            set => SetProperty(ref quote, value, nameof(Quote), () => OnPropertyChanged(nameof(StatusName), nameof(HasPdf), nameof(CanEdit)));
        }

        public string StatusName => Quote?.ListStatus.ElementAtOrDefault(Quote.SelectedIndex)?.Name;

        /// <summary>
        /// The quote has a PDF among its files.
        /// </summary>
        public bool HasPdf => Quote?.MediaLinks.Any(l => l.Media.isPDF) ?? false;

        public bool CanEdit => Quote != null && Settings.HasPermission(Quote.IsQuote == 1 ? MODULE_ROLE.Quote : MODULE_ROLE.Invoice, USER_PERMISSION.Edit_All);

        public string TextMedia => Settings.Terminology.GetMediaName;

        public ICommand EditQuoteCommand { get; }
        public ICommand DownloadCommand { get; }
        public ICommand ViewMediaCommand { get; }

        public QuoteDetailViewModel(IInvoiceService invoiceService)
        {
            this.invoiceService = invoiceService;
            EditQuoteCommand = new AwaitCommand(EditQuote);
            DownloadCommand = new AwaitCommand(Download);
            ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var selected = parameters?.GetValue<Invoice>(ContentKey.SELECTED_INVOICE);
            Title = (selected?.IsQuote == 1 ? "page_title_quote_detail" : "page_title_invoice_detail").GetValue();
            Show(selected);
            RegisterMessagingCenter<NewQuoteViewModel>(this, MessageKey.INVOICE_CHANGED, sender => Show(Quote));
            MessagingCenter.Subscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, OnMediaSaved);
        }

        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<NewQuoteViewModel>(this, MessageKey.INVOICE_CHANGED);
            MessagingCenter.Unsubscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED);
        }

        /// <summary>
        /// Reads the quote again with its relations.
        /// </summary>
        private void Show(Invoice selected)
        {
            Quote = selected == null ? null : invoiceService.GetInvoice(selected.Id).Result ?? selected;
        }

        private async void EditQuote(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewQuoteViewModel>(new NavigationParameters { { ContentKey.SELECTED_INVOICE, Quote } });
            tcs.SetResult(true);
        }

        private void Download(object sender, TaskCompletionSource<bool> tcs)
        {
            ViewMedia(Quote.MediaLinks.FirstOrDefault(l => l.Media.isPDF), tcs);
        }

        private async void ViewMedia(MediaLink link, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<MediaDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_MEDIA, link } });
            tcs.SetResult(true);
        }

        /// <summary>
        /// A file of this quote saved or deleted in the media page: stored for the next sync, and
        /// the quote shows the change.
        /// </summary>
        private void OnMediaSaved(MediaDetailViewModel sender, MediaLink mediaLink)
        {
            if (Quote.MediaLinks.Any(m => m.Id == mediaLink.Id))
            {
                MediaHelper.SaveMediaChange(mediaLink);
                Show(Quote);
            }
        }
    }
}
