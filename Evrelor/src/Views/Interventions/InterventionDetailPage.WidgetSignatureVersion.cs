/*
 * Drives the screen that shows one intervention and closes it. The constructor binds an
 * InterventionModel; for an intervention that is not fresh, it shows the stored products and
 * disables the signature pad. OnAppearing and OnDisappearing attach and detach handlers in pairs,
 * and the IsNav flag keeps the widget image subscription alive while a child page pushed from here
 * is on top. The command methods pass the same bound model to the camera, video, widget and job
 * pages. SaveCommand marks a fresh intervention with products as completed, handles its signed
 * PDF, sends the data and pops the page; every member casts BindingContext to InterventionModel,
 * so it must stay that type.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Evrelor.Extensions;
using Evrelor.Helpers;
using Evrelor.Library;
using Evrelor.Model;
using Evrelor.Resources;
using Evrelor.Views.Customers;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionDetailPage : ContentPage
    {
        #region IsNav
        /// <summary>
        /// Set before pushing a child page, so that OnDisappearing keeps the widget image
        /// subscription alive while the child is on top. It is reset when the page appears again,
        /// so later disappearances without navigation remove the subscription.
        /// </summary>
        private bool IsNav { get; set; }
        #endregion
        
        /// <summary>
        /// Everything in setup runs inside one try, so a failure in InitializeComponent or binding
        /// shows an alert and the page is still created, possibly half initialised.
        /// </summary>
        public InterventionDetailPage(InterventionModel interventionModel)
        {
            try
            {
                InitializeComponent();

                BindingContext = interventionModel;

                #region !IsFreshIntervention
                // An intervention that is not fresh shows its saved product list, and its
                // signature pad is disabled so nothing new can be drawn on it.
                if (!interventionModel.IsFreshIntervention)
                {
                    productsView.ItemsSource = interventionModel.InterventionProductModels;
                    signatureView.IsEnabled = false;
                }
                #endregion
            }
            catch (System.Exception exc)
            {
                UserDialogs.Instance.Alert(exc.Message);
            }
        }

        #region OnAppearing
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // IsNav is true only when returning from a child page pushed here; OnDisappearing left
            // the handler attached in that case, so adding it again would register it twice and
            // run AddPhotoFromWidget twice per click.
            if (!IsNav)
            {
                #region AddImageClicked
                WidgetNotificationCenter.AddImageClicked += WidgetNotificationCenter_AddImageClicked;
                #endregion
            }

            // Cleared so that the next disappearance without a child push detaches the widget
            // handler.
            IsNav = false;

            #region OnAppearing Methods

            // Attached only for fresh interventions, with the same condition used for removal in
            // OnDisappearing, so the handler is added and removed in pairs.
            if (((InterventionModel)BindingContext).IsFreshIntervention)
            {
                ((InterventionModel)BindingContext).PropertyChanged += PageWidgetHelper.InterventionDetailPage_PropertyChanged;
            }

            // Re-attached on every appearance, unlike the widget subscription, because
            // OnDisappearing removes it every time.
            Intervention_Detail_Page_Header_TaskName_Entry.Completed += WidgetHelper.TaskName_Completed;

            // Runs the Completed handler once, with null sender and args, so its effect applies
            // without waiting for the user to finish the entry; the handler therefore has to
            // accept null arguments.
            WidgetHelper.TaskName_Completed(null, null);

            #endregion
        }
        #endregion

        #region AddImageClicked
        /// <summary>
        /// Stores the clicked widget's local ID on the bound model first, because
        /// AddPhotoFromWidget receives only the model and reads what it needs from it.
        /// </summary>
        private async void WidgetNotificationCenter_AddImageClicked(Widget.Notifications.NotificationModel obj)
        {
            ((InterventionModel)BindingContext).InterventionWidgetLocalID = obj.WidgetLocalID;

            await WidgetOperation.AddPhotoFromWidget((InterventionModel)BindingContext);
        }
        #endregion

        #region OnDisappearing
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Mirrors the check in OnAppearing: while a child page pushed from here is on top, the
            // subscription stays so widget clicks still reach this page.
            if (!IsNav)
            {
                #region AddServiceClicked
                WidgetNotificationCenter.AddImageClicked -= WidgetNotificationCenter_AddImageClicked;
                #endregion
            }

            #region OnDisappearing Methods

            if (((InterventionModel)BindingContext).IsFreshIntervention)
            {
                ((InterventionModel)BindingContext).PropertyChanged -= PageWidgetHelper.InterventionDetailPage_PropertyChanged;
            }

            Intervention_Detail_Page_Header_TaskName_Entry.Completed -= WidgetHelper.TaskName_Completed;

            #endregion
        }
        #endregion

        #region Templates
        /// <summary>
        /// Header of the products list with its expand and collapse arrows
        /// </summary>
        private DataTemplate CreateProductsHeaderTemplate()
        {
            // The factory lambda runs each time the template is used, so each header gets its own
            // label and buttons.
            return new DataTemplate(() =>
            {
                var headerLayout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var titleLabel = new Label
                {
                    Margin = new Thickness(8, 0, 8, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                titleLabel.SetBinding(Label.TextProperty, "TextProducts");
                headerLayout.Children.Add(titleLabel);

                // Both arrows are disabled so they act only as state indicators and don't take
                // taps themselves.
                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    Source = GetImageResource("ic_up.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The collapse arrow follows productsView.Expanded directly, and the expand arrow
                // binds the same property through the converter from FindConverter, so both switch
                // together when Expanded changes.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: productsView));
                headerLayout.Children.Add(collapseButton);

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    Source = GetImageResource("ic_down.png"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: productsView));
                headerLayout.Children.Add(expandButton);

                return headerLayout;
            });
        }

        /// <summary>
        /// Builds the image markup extension in code and calls ProvideValue with a null service
        /// provider, so the lookup by key must work without one.
        /// </summary>
        private static ImageSource GetImageResource(string key)
        {
            var imageResource = new ImageResourceExtension();
            imageResource.SetValue(ImageResourceExtension.KeyProperty, key);
            return (ImageSource)((IMarkupExtension)imageResource).ProvideValue(null);
        }

        /// <summary>
        /// Looks in this page's resources first and falls back to the application resources; the
        /// indexer there throws if the key is in neither dictionary.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
            {
                return (IValueConverter)pageValue;
            }

            return (IValueConverter)Application.Current.Resources[key];
        }
        #endregion

        #region Events

        #region Products
        /// <summary>
        /// Products Header View(SmallestLineView) Tapped
        /// </summary>
        private void Products_Header_View_Tapped(object sender, System.EventArgs e)
        {
            ControlsHelper.ExpandAndCollapse(productsView);
        }
        #endregion

        #region Footer

        #region Customer
        /// <summary>
        /// Navigate to customer info
        /// </summary>
        private async void Customer_Location_Call_SendMail_Path(object sender, System.EventArgs e)
        {
            // Set before any push so that OnDisappearing keeps the widget subscription while the
            // customer page is shown.
            IsNav = true;

            // Shell-style route with a query, e.g. CustomerServerId 42 gives
            // "CustomerDetailPage?id=42".
            var page = $"{nameof(CustomerDetailPage)}?id={((InterventionModel)BindingContext).CustomerServerId}";

            var senderStackLayout = (StackLayout)sender;

            // The ClassId of the tapped StackLayout picks the target: "customer" navigates by
            // route, and the others push a CustomerDetailPage opened on a given section; the
            // sender must be a StackLayout, or the cast throws.
            switch (senderStackLayout.ClassId)
            {
                case "customer":
                    await App.Navigation.PushAsync(page);
                    break;
                case "location":
                    await App.Navigation.PushChildAsync(new CustomerDetailPage(((InterventionModel)BindingContext).CustomerServerId, LT.Location));
                    break;
                case "phone":
                    await App.Navigation.PushChildAsync(new CustomerDetailPage(((InterventionModel)BindingContext).CustomerServerId, LT.Phone));
                    break;
                case "email":
                    await App.Navigation.PushChildAsync(new CustomerDetailPage(((InterventionModel)BindingContext).CustomerServerId, LT.SendMail));
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Deadline
        private void Intervention_Detail_Page_Luanch_Footer_Deadline_StackLayout_Tapped(object sender, System.EventArgs e)
        {

        }
        #endregion

        #region Description
        private void Intervention_Detail_Page_Launch_Footer_Description_StackLayout_Tapped(object sender, System.EventArgs e)
        {

        }
        #endregion

        #endregion

        #region Draw
        /// <summary>
        /// SignatureView_DrawCompleted
        /// </summary>
        private void SignatureView_DrawCompleted(object sender, DrawCompletedEventArgs e)
        {
            ((InterventionModel)BindingContext).SignatureStream = e.Stream;
        }
        #endregion

        #endregion

        #region Commmands

        #region RefreshEvent
        /// <summary>
        /// For a fresh intervention, attaches the property-changed handler and reads the matching
        /// card rows from the local database.
        /// </summary>
        public async Task RefreshEvent()
        {
            if (((InterventionModel)BindingContext).IsFreshIntervention)
            {
                ((InterventionModel)BindingContext).PropertyChanged += PageWidgetHelper.InterventionDetailPage_PropertyChanged;

                if (((InterventionModel)BindingContext).IsFreshIntervention)
                {
                    // The table name is the model type name plus "Card", so the query reads
                    // InterventionModelCard rows whose Id equals the bound model's Id.
                    var interventionCards = await App.Database.GetInterventionsCard($"select * FROM {nameof(InterventionModel)}Card Where Id = {((InterventionModel)BindingContext).Id}");
                }
            }
        }
        #endregion

        #region BackCommand
        /// <summary>
        /// Back
        /// </summary>
        private void BackCommand()
        {
            // Pops through the parent page's navigation, not this page's, and is not awaited, so
            // the method returns before the pop finishes.
            this.GetParentPage().Navigation.PopAsync();
        }
        #endregion

        #region TakeAPhotoCommand
        /// <summary>
        /// Add photo
        /// </summary>
        private async void TakeAPhotoCommand()
        {
            // HasUnevenRows is set after capture so the image rows size to their content.
            await MediaOperation.TakeAPhotoFromCameraForDetail((InterventionModel)BindingContext);

            #region IsFreshIntervention
            ListView_Intervention_Images.HasUnevenRows = true;
            #endregion
        }
        #endregion

        #region ImageMenu
        /// <summary>
        /// On menu item tapped intervention page
        /// </summary>
        private async void OnMenuItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only "Delete" and "Draw" do anything; "Draw" passes this page so the image editor
            // can be opened from it, and any other MenuItemType is ignored.
            var selectedImage = (MenuItemViewModel)e.Item;

            switch (selectedImage.MenuItemType)
            {
                case "Delete":
                    await GeneralHelper.DeleteMediaAndFile((MenuItemViewModel)e.Item);
                    break;
                case "Draw":
                    await GeneralHelper.NavigateImageEditor((MenuItemViewModel)e.Item, this);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region AddVideoCommand
        /// <summary>
        /// Add a video to list
        /// </summary>
        private async void AddVideoCommand()
        {
            await MediaOperation.TakeAVideoFromCameraForDetail((InterventionModel)BindingContext);

            #region IsFreshIntervention
            ListView_Intervention_Videos.HasUnevenRows = true;
            #endregion
        }
        #endregion

        #region AddAudioCommand
        /// <summary>
        /// AddAudioCommand
        /// </summary>
        private async void AddAudioCommand()
        {
            // Shows a fixed alert only; nothing is recorded or added to the model.
            await UserDialogs.Instance.AlertAsync("Şuanlık ses kaydı özelliği mevcut değil.");
        }
        #endregion

        #region AddWidget
        /// <summary>
        /// AddWidget
        /// </summary>
        private async void AddWidget()
        {
            // Set before pushing WidgetListPage so that AddImageClicked raised while that page is
            // on top still reaches this page's handler.
            IsNav = true;

            await Navigation.PushChildAsync(new WidgetListPage((InterventionModel)BindingContext));
        }
        #endregion

        #region AddJob
        /// <summary>
        /// Add a job to list
        /// </summary>
        private async void AddJobCommand()
        {
            // Same as AddWidget: the flag keeps the widget subscription while JobListPage is
            // shown.
            IsNav = true;

            await Navigation.PushChildAsync(new JobListPage((InterventionModel)BindingContext));
        }
        #endregion

        #region SaveCommand
        /// <summary>
        /// Save New Intervention
        /// </summary>
        private async void SaveCommand()
        {
            try
            {
                var interventionModel = (InterventionModel)BindingContext;

                #region Closing The Intervention
                // Three paths: products with a fresh intervention go through completion and PDF
                // handling; products with an existing intervention go straight to saving; no
                // products asks for confirmation and returns if declined.
                if (interventionModel.InterventionProductModels.Count > 0)
                {
                    if (interventionModel.IsFreshIntervention)
                    {
                        // The status is set before the PDF is generated and before the server
                        // save.
                        interventionModel.StatusType = (int)StatusType.Completed;

                        #region Pdf and Signature Process
                        if (interventionModel.SignatureStream != null)
                        {
                            // The returned name is used both for the upload and for the local save
                            // below.
                            var pdfNameWithGuid = await interventionModel.GeneratePdf();

                            await interventionModel.UplaodPdf(pdfNameWithGuid);

                            #region PdfSaveCommand
                            // A local async void function that captures interventionModel and
                            // pdfNameWithGuid; it reports its own errors because its caller can't
                            // await it.
                            async void PdfSaveCommand(string pdfPath)
                            {
                                try
                                {
                                    var pdfDocument = new PdfDocument(pdfPath);

                                    DependencyServices.SaveAndView saveObject = new DependencyServices.SaveAndView();

                                    // Android saves through the SaveAndView dependency service
                                    // with a file name and MIME type, and iOS saves the document
                                    // directly; on other platforms InvoicePdfSaved is left
                                    // unchanged.
                                    switch (Xamarin.Forms.Device.RuntimePlatform)
                                    {
                                        case Xamarin.Forms.Device.Android:
                                            saveObject.Save("Fatura.pdf", "application/pdf", pdfDocument.Save(), pdfNameWithGuid);
                                            interventionModel.InvoicePdfSaved = true;
                                            break;
                                        case Xamarin.Forms.Device.iOS:
                                            pdfDocument.Save("Invoice.pdf", pdfNameWithGuid);
                                            interventionModel.InvoicePdfSaved = true;
                                            break;
                                    }

                                }
                                catch (System.Exception exc)
                                {
                                    #region UserDialog
                                    UserDialogs.Instance.Alert(exc.Message, LT.Error);
                                    #endregion
                                }
                            }
                            #endregion

                            #region Question if the user allows it from Application
                            var confirmResult = await UserDialogs.Instance.ConfirmAsync(LT.InterventionSaveCommandMessageSave, LT.Information);

                            if (confirmResult)
                            {
                                // Runs without being awaited, so InterventionSaveData below can
                                // start before the local save finishes and sets InvoicePdfSaved.
                                PdfSaveCommand(pdfNameWithGuid);
                            }
                            else
                            {
                                interventionModel.InvoicePdfSaved = false;
                            }
                            #endregion

                        }
                        else
                        {
                            #region UserDialog
                            // With no signature, the user confirms saving without one; declining
                            // returns before the server save and the pop, but StatusType has
                            // already been set to Completed on the bound model.
                            var confirmResult = await UserDialogs.Instance.ConfirmAsync(LT.InterventionSaveCommandMessageNoSignature, LT.Information);

                            if (!confirmResult)
                            {
                                return;
                            }
                            #endregion
                        }
                        #endregion
                    }
                }
                else 
                {
                    #region UserDialog
                    // Declining here returns without saving; accepting saves the intervention with
                    // no products.
                    var confirmResult = await UserDialogs.Instance.ConfirmAsync(LT.InterventionSaveCommandMessageNoProduct, LT.Information);

                    if (!confirmResult)
                    {
                        return;
                    }
                    #endregion
                }
                #endregion

                // Reached when products exist and no dialog was declined, or when the user
                // confirmed saving without products.
                await HttpRequest.InterventionSaveData(interventionModel);

                #region Close The Window
                // The page is popped only after the save completes; an exception from the save
                // skips the pop and is shown by the catch below.
                await this.GetParentPage().Navigation.PopAsync();
                #endregion
            }
            catch (System.Exception exc)
            {
                #region UserDialog
                UserDialogs.Instance.Alert(exc.Message, LT.Error);
                #endregion
            }
        }
        #endregion

        #endregion
    }
}
