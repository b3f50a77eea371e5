/*
 * Shows the current user's interventions in groups and reloads them through the view model's
 * GetInterventionOfUserCommand in three cases: on appearing when the global refresh flag is set,
 * when a scanned value arrives over MessagingCenter, and on a back press that does not leave the
 * page. Tapping an item opens its menu page only for certain sync states. Group headers are built
 * in code, and their arrow icons follow the Expanded value of the element named groupView.
 * SelectedIndexList is compared with the group count to decide what the back button does.
 */
using Evrelor.Interfaces;
using Evrelor.Model;
using Evrelor.Model.Interventions;
using Evrelor.Model.StandardSimpleDetail;
using Evrelor.View;
using Evrelor.Views.StandardSimpleDetail;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Messaging;
using Syncfusion.SfPdfViewer.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionDetailPage : ContentPage
    {



        /// <summary>
        /// Assigned once in the constructor and also used as BindingContext, so XAML bindings and
        /// this code-behind share one instance.
        /// </summary>
        private InterventionViewModel viewModel;
        public List<int> SelectedIndexList { get; set; } = new List<int>();
        public InterventionDetailPage(InterventionViewModel viewModel)
        {
            InitializeComponent();
            // Any string sent under "ScanReturnForCollapse" becomes the view model's filter and
            // triggers a reload through ReceiveScanValue.
            MessagingCenter.Subscribe<string>(this, "ScanReturnForCollapse", ReceiveScanValue);
            BindingContext = this.viewModel = viewModel;

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // When the flag is false, the current list is kept and no reload runs;
            // OnBackButtonPressed sets it to true before popping.
            if (!Global.Instance.RefreshInterventions)
            {
                return;
            }

            this.viewModel.GetInterventionOfUserCommand.Execute(null);

        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Runs on every size allocation, reapplying a 20-unit top padding on iOS only.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(0, 20, 0, 0);
            }

        }
        async void ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            ViewModels.InterventionViewModels.InterventionItem interventionItem = e.Item as ViewModels.InterventionViewModels.InterventionItem;


            // Only Saved or NotSynched items open for editing; any other state shows the
            // ModificationDisabled alert and nothing is pushed.
            if (interventionItem.LastSynchState == SynchState.Saved || interventionItem.LastSynchState == SynchState.NotSynched)
            {
                await Navigation.PushAsync(new InterventionMenuDetailPage(interventionItem));
            }
            else
            {
                await App.Current.MainPage.DisplayAlert(Constants.InfoString, Constants.ModificationDisabled, Constants.OKString);
                return;
            }



        }

        /// <summary>
        /// group header: title with an up or down arrow following the expanded state of the group view
        /// </summary>
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs once per header, so each group gets its own label and arrow
            // buttons.
            return new DataTemplate(() =>
            {
                var header = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var title = new Label
                {
                    Margin = new Thickness(8, 0, 8, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Resolves against the group's binding context, not the page's view model.
                title.SetBinding(Label.TextProperty, "LabelTextInterventionGroup");
                header.Children.Add(title);

                // Both arrows bind to groupView's Expanded value, so the up arrow shows while a
                // group is expanded and the down arrow shows, through ReverseBoolConverter, while
                // it is collapsed.
                object groupView = this.FindByName<Element>("groupView");

                var upButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: groupView));
                upButton.Source = LoadImageResource("ic_up.png");
                header.Children.Add(upButton);

                var downButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: groupView));
                downButton.Source = LoadImageResource("ic_down.png");
                header.Children.Add(downButton);

                return header;
            });
        }

        private IValueConverter FindConverter(string key)
        {
            object converter = null;
            // Looks in page resources first, then in application resources; the method returns
            // null if neither has the key or the value is not an IValueConverter.
            if (Resources == null || !Resources.TryGetValue(key, out converter))
            {
                Application.Current?.Resources?.TryGetValue(key, out converter);
            }
            return converter as IValueConverter;
        }

        private static ImageSource LoadImageResource(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            // ProvideValue is called with no service provider, and its result is cast directly to
            // ImageSource.
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }


        /// <summary>  
        /// recieved after scan return  
        /// </summary>  
        /// <param name="obj">returned message</param>  
        private void ReceiveScanValue(string obj)
        {
            // The filter is set before the command runs, so the reload uses the scanned value.
            viewModel.Filter = obj;
            viewModel.GetInterventionOfUserCommand.Execute(null);
        }

        void Slider_DragCompleted(object sender, EventArgs e)
        {
            // The cast drops the fraction, so 42.7 becomes 42; the progress is written only when a
            // drag ends.
            viewModel.Progress = (int)((Slider)sender).Value;

        }

        /// <summary>
        /// press back button to collapse all
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            // With three groups and three selected, the page sets the refresh flag and pops; with
            // one selected, it clears the selection, reloads and stays on the page.
            if (SelectedIndexList.Count == viewModel.InterventionGroupList.Count)
            {
                Global.Instance.RefreshInterventions = true;
                Navigation.PopAsync();
            }
            else
            {
                SelectedIndexList.Clear();
                viewModel.GetInterventionOfUserCommand.Execute(null);
            }

            // Returning true always cancels the default back handling, so this page is left only
            // through the PopAsync call above.
            return true;
        }

    }
}
