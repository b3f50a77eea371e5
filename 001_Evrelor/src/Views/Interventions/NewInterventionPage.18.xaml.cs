namespace Evrelor.Views.Interventions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using DLToolkit.Forms.Controls;
    using FFImageLoading.Forms;
    using Evrelor.API;
    using Evrelor.Helper.Model;
    using Evrelor.SDK.Model;
    using Evrelor.ViewModels;
    using Evrelor.ViewModels.Interventions;
    using Evrelor.Views.OtherActivity;
    using Evrelor.Views.Tasks;
    using Plugin.Messaging;
    using Rg.Plugins.Popup.Extensions;
    using SignaturePad.Forms;
    using Syncfusion.SfListView.XForms;
    using Xamarin.Forms;
    using Xamarin.Forms.Controls;

    public partial class NewInterventionPage : ExtendContentPage
    {
        List<InterventionPlanModel> Planning_Mission;
        public string PlanningMission { get; set; }


#if GoogleLocation
        public Location DefaultLocation;
#endif

        public NewInterventionPage()
        {
            try
            {
                BindingContext = new AddInterventionViewModel(false);
                InitializeComponent();
                AddInterventionViewModel.addInterventionViewModel = (AddInterventionViewModel)BindingContext;
                AddInterventionViewModel.addInterventionViewModel.SignedByName = Constants.settings.Name;
                CreateAdressTab();
                CreateInterventionPlanTab();
                AddInterventionViewModel.addInterventionViewModel.ClientName = clientText.Text;

                StatusGrid.IsVisible = Constants.IsStatusfromAdmin();


            }
            catch (Exception ex)
            {

                Helper.Models.Logger.Log(ex);
            }
        }
        public void CreateInterventionPlanTab()
        {
            try
            {
                this.IterventionPlanTab.ItemsSource = Evrelor.Resx.AppResource.InterventionPlanList;


            }
            catch (Exception ex)
            {

                Helper.Models.Logger.Log(ex);
            }
        }

        private View CreatePlanListTaskView()
        {
            var planTaskRepeater = new RepeaterView
            {
                Margin = new Thickness(16, 10, 16, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 8,
                VerticalOptions = LayoutOptions.Start,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemTemplate = new DataTemplate(CreatePlanTaskItemView)
            };
            planTaskRepeater.SetBinding(RepeaterView.ItemsSourceProperty, "PlanListTask");

            return new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0d,
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    planTaskRepeater
                }
            };
        }

        private void CreateAdressTab()
        {
            try
            {
                List<string> tabs = new List<string>();
                tabs.Add(Resx.AppResource.LocationOfIntervention);
                tabs.Add(Resx.AppResource.ServiceAddress);
                if (Helper.Constants.settings.AdressShippingHideShow)
                {
                    tabs.Add(Resx.AppResource.ShippingAddress);
                }
                if (Helper.Constants.settings.AdressInvoiceHideShow)
                {
                    tabs.Add(Resx.AppResource.InvoicingAddress);
                }
                if (Helper.Constants.settings.AdressSurveryHideShow)
                {
                    tabs.Add(Resx.AppResource.SurveyAddress);
                }

                var repeater = new RepeaterView<string>
                {
                    Margin = new Thickness(15, 15),
                    ItemsSource = tabs,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 8,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Always
                };
                repeater.ItemTemplate = new DataTemplate(() =>
                {
                    var stackLayoutMain = new StackLayout
                    {
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 0,
                        VerticalOptions = LayoutOptions.Start
                    };
                    var lblAdress = new Label
                    {
                        FontSize = 16,
                        TextColor = (Color)Application.Current.Resources["TitleTextColor"],
                        Margin = new Thickness(15, 10),
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        LineBreakMode = LineBreakMode.TailTruncation,
                    };
                    lblAdress.SetBinding(Label.TextProperty, new Binding { Path = "." });

                    var imgAdress = new ImageButtonView
                    {
                        WidthRequest = 50,
                        HeightRequest = 50,
                        IsUploading = false,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        IsVisible = false,
                        Margin = new Thickness(15, 10),
                    };
                    var imgFullScreen = new ImageFullScreenView
                    {
                        WidthRequest = 50,
                        HeightRequest = 50,
                        IsUploading = false,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        IsVisible = false,
                        Margin = new Thickness(15, 10),
                    };
                    lblAdress.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() => GetAddressClient(lblAdress.Text))
                    });
                    var frame = new Frame
                    {
                        OutlineColor = Color.FromHex("#79CFEB"),
                        Margin = new Thickness(18, 6),
                        CornerRadius = 20,
                        HasShadow = false,
                        Content = lblAdress
                    };

                    var getAdressButton = new GenericCTAButtonView
                    {
                        Title = (Evrelor.Resx.AppResource.AddAnAddress).ToString(),
                        BackgroundColor = Color.FromHex("#0000"),
                        TitleColor = Color.Green,
                        Margin = new Thickness(15, 0),
                        Command = new Command(() =>
                        {
                            GetAddressClient(lblAdress.Text);
                        })
                    };
                    stackLayoutMain.Children.Add(
                        new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Spacing = 0d,
                            VerticalOptions = LayoutOptions.Start,
                            Children =
                            {
                                frame,
                                new StackLayout
                                {
                                    Orientation = StackOrientation.Vertical,
                                    Children =
                                    {
                                        imgAdress,
                                        imgFullScreen
                                    },
                                    BindingContext = "{Binding Source={x:Reference __CtrlRepeater}, Path=ListAdress}",
                                },
                                getAdressButton
                            }
                        }
                    );
                    return stackLayoutMain;
                });
                this.AdressTab.ItemsSource = tabs;

            }
            catch (Exception ex)
            {

                Helper.Models.Logger.Log(ex);
            }
        }

        public async void GetAddressClient(string type)
        {
            try
            {
                await Task.Run(async () =>
                {
                    bool isCompanyModule = false;
                    bool IsHideShow = false;
                    if (Constants.settings.AppModeType != Xamarin.Essentials.DeviceIdiom.Phone)
                    {
                        isCompanyModule = true;
                    }
                    if (type == Constants.settings.Adress1LibelleAdress)
                    {
                        IsHideShow = true;
                    }
                    if (type == Constants.settings.Adress2LibelleAdress)
                    {
                        if (Constants.settings.AdressShippingHideShow) IsHideShow = true;
                    }
                    if (type == Constants.settings.Adress3LibelleAdress)
                    {
                        if (Constants.settings.AdressInvoiceHideShow) IsHideShow = true;
                    }
                    if (type == Constants.settings.Adress4LibelleAdress)
                    {
                        if (Constants.settings.AdressSurveryHideShow) IsHideShow = true;
                    }
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        if (IsHideShow)
                        {
                            var x = AddressCoordinateRelatedToInterventionPage.getInstance(isCompanyModule, InterventionsViewModel.getInstance().ShipAddressInfos, InterventionsViewModel.getInstance().InvoiceAddressInfos, InterventionsViewModel.getInstance().SurveyAddressInfos, type, clientText.Text);
                            AddressCoordinateRelatedToInterventionPage.AddressCoordinateRelatedToInterventionPageViewModel.IsCompanyMode = isCompanyModule;
                            AddressCoordinateRelatedToInterventionPage.AddressCoordinateRelatedToInterventionPageViewModel.ClientAddress = clientText.Text;
                            AddressCoordinateRelatedToInterventionPage.AddressCoordinateRelatedToInterventionPageViewModel.AdressClientType = type;
                            AddressCoordinateRelatedToInterventionPage.AddressCoordinateRelatedToInterventionPageViewModel.ShipAddressInfos = InterventionsViewModel.getInstance().ShipAddressInfos;
                            AddressCoordinateRelatedToInterventionPage.AddressCoordinateRelatedToInterventionPageViewModel.InvoiceAddressInfos = InterventionsViewModel.getInstance().InvoiceAddressInfos;
                            AddressCoordinateRelatedToInterventionPage.AddressCoordinateRelatedToInterventionPageViewModel.SurveyAddressInfos = InterventionsViewModel.getInstance().SurveyAddressInfos;
                            Navigation.PushAsync(x, true);

                        }
                    });
                });
            }
            catch (Exception ex)
            {
                Helper.Models.Logger.Log(ex);
            }
        }

        void Adress_Text_Changed(object sender, EventArgs e)
        {
            try
            {
                this.AdressTitle.Text = this.Adress.Text;
                AddInterventionViewModel.addInterventionViewModel.ListAdress[0] = AddInterventionViewModel.addInterventionViewModel.Adress;
            }
            catch (Exception ex)
            {

                Helper.Models.Logger.Log(ex);
            }
        }

        private void ArticleText_TextChanged(object sender, EventArgs e)
        {
            try
            {
                ArticleTitle.Text = ArticleText.Text;
            }
            catch (Exception ex)
            {

                Helper.Models.Logger.Log(ex);
            }
        }

        private void Article_Text_Changed(object sender, EventArgs e)
        {
            try
            {
                AddInterventionViewModel.addInterventionViewModel.Article = ArticleText.Text;
            }
            catch (Exception ex)
            {
                Helper.Models.Logger.Log(ex);
            }
        }

        private void Article_Reference_TextChanged(object sender, EventArgs e)
        {
            try
            {
                AddInterventionViewModel.addInterventionViewModel.ArticleRef = ArticleRefText.Text;
            }
            catch (Exception ex)
            {
                Helper.Models.Logger.Log(ex);
            }
        }
        private void Date_Time_Text_Changed(object sender, EventArgs e)
        {
            TimingTitleLabel.Text = DateTime.Parse(TimingLabel.Text).ToString("dd/MM/yyyy à HH:mm");
        }
        protected void MessageErreurException(string message)
        {
            UserDialogs.Instance.Alert(new AlertConfig
            {
                BackgroundColor = Color.White,
                CancelText = Resx.AppResource.OK.ToUpper(),
                Message = message,
                Title = Resx.AppResource.Warning,
                OnAction = () =>
                {
                    return;
                }
            });
        }
        private void Client_Text_Changed(object sender, EventArgs e)
        {
            try
            {
                ClientTitle.Text = clientText.Text;
            }
            catch (Exception ex)
            {

                Helper.Models.Logger.Log(ex);
            }
        }
        private void object_selected_Customer(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection != null && e.CurrentSelection.Count > 0)
            {
                if (listView.SelectedItem is CustomerModel selectedItem)
                {
                    clientText.Text = selectedItem.ClientName;

                    AddInterventionViewModel.addInterventionViewModel.ClientName = selectedItem.ClientName;
                    AddInterventionViewModel.addInterventionViewModel.CustomerId = selectedItem.CustomerId;

                    var mapInfos = (selectedItem != null && !string.IsNullOrEmpty(selectedItem.ClientAddressMapPoint) && selectedItem.ClientAddressMapPoint.Split(',') != null && selectedItem.ClientAddressMapPoint.Split(',').Length == 2)
                       ? selectedItem.ClientAddressMapPoint.Split(',') : null;

                    if (mapInfos != null && mapInfos.Length == 2)
                    {
#if GoogleLocation
                        var distance = Constants.Distance(Convert.ToDouble(mapInfos[0].Replace(".", ",")), Convert.ToDouble(mapInfos[1].Replace(".", ",")), errorLat, errorLon);
#else 

                        var distance = Constants.Distance(Convert.ToDouble(mapInfos[0].Replace(".", ",")), Convert.ToDouble(mapInfos[1].Replace(".", ",")));
#endif
                        var errorValue = Constants.settings.OffsetCustomer ?? 0;

                        if (distance > errorValue && Evrelor.Resx.AppResource.ValidCustomerSeletectedDistance != null)
                        {
                            MessageErreurException(Evrelor.Resx.AppResource.ValidCustomerSeletectedDistance);
                        }
                    }
                }
                if (!AddInterventionViewModel.addInterventionViewModel.IsInterventionLetter)
                {
                    ((ExtendNavigationPage)Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]).GoBack();
                    Navigation.PopAsync();
                }
                listView.SelectedItem = null;

            }
        }

        private void Done_Clicked(object sender, EventArgs e)
        {
            if (this.listView.IsItemSourceGrouped)
            {
                this.listView.FilterText = this.BuscarBox.Text;
            }
            else
            {
                this.listView.DataSource.Filter = filterText;
                this.listView.DataSource.RefreshFilter();
            }

        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            this.BuscarBox.Focus();
        }

        private bool filterText(object item)
        {
            if (BuscarBox.Text == null)
                return true;

            var order = item as CustomerModel;

            return ((order.ClientName.ToLower().Contains(Constants.RemoveDiacritics(BuscarBox.Text)))
                    || (order.ClientName.ToLower().Contains(Constants.RemoveDiacritics(BuscarBox.Text))));
        }

        void listView_MenuItemClicked(System.Object sender, Xamarin.Forms.MenuItemClickedEventArgs e)
        {
        }

        void Handle_Tapped(object sender, Xamarin.Forms.TappedEventArgs e)
        {
            if (sender is Xamarin.Forms.Grid grid)
            {
                var model = grid.BindingContext as InterventionPlanModel;
                var commentary = this.PlanListTask.Children[2];
                Task.Run(async () =>
                {
                    if (grid.ClassId == null)
                    {
                        model.IsChecked = true;

                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            commentary.IsVisible = true;
#pragma warning disable 612
                            grid.BackgroundColor = Color.FromHex("#EDEDED");
#pragma warning restore 612
                            var checkboxtask = grid.Children[2] as Xamarin.Forms.CheckBox;
                            checkboxtask.IsChecked = true;

                        });


                    }
                    else
                    {
                        model.IsChecked = false;
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            commentary.IsVisible = false;
#pragma warning disable 612
                        grid.BackgroundColor = Color.White;
#pragma warning restore 612
                            var checkboxtask = grid.Children[2] as Xamarin.Forms.CheckBox;
                            checkboxtask.IsChecked = false;

                        });
                    }
                });

            }
        }
    }
}
