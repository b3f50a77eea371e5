/*
 * Lets the user type a workspace name into an entry whose width follows its content, measured by a
 * platform text-width service from DependencyService. An empty entry shows the underscore
 * placeholder, is sized to it, and leaves the Next button grey and disabled. Typing resizes the
 * entry to the text and enables the button. Focus changes scroll the surrounding scroll view.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Login
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WorkspaceURLPage : ContentPage
    {
        /// <summary>
        /// Shown while the entry is empty; its measured width sets the empty entry's size.
        /// </summary>
        string placeHolder = "__________";
		public WorkspaceURLPage ()
		{
			InitializeComponent ();
            WorkspaceEntry.Placeholder = placeHolder;
            // Must follow InitializeComponent, which creates WorkspaceEntry.
            WorkspaceEntry.WidthRequest = DependencyService.Get<Evrelor.IServices.ICalculateTextWidth>().calculateWidth(placeHolder);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            WorkspaceEntry.Focus();

        }

        private void WorkspaceEntry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property notifications, including the WidthRequest set below, are ignored
            // here.
            if (e.PropertyName.Equals("Text"))
            {
                if (string.IsNullOrEmpty(WorkspaceEntry.Text))
                {
                    WorkspaceEntry.Placeholder = placeHolder;
                    WorkspaceEntry.WidthRequest = DependencyService.Get<Evrelor.IServices.ICalculateTextWidth>().calculateWidth(placeHolder);
                    NextBtn.BackgroundColor = Color.LightGray;
                    NextBtn.IsEnabled = false;
                }
                else
                {
                    WorkspaceEntry.WidthRequest = DependencyService.Get<Evrelor.IServices.ICalculateTextWidth>().calculateWidth(WorkspaceEntry.Text ?? "");
                    NextBtn.BackgroundColor = Color.FromHex("#233e77");
                    NextBtn.IsEnabled = true;
                }
            }
        }

        private void WorkspaceEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // The scroll is not awaited and is unanimated.
            WorkspaceURLScrollView.ScrollToAsync(0, 0, false);
        }

        private void WorkspaceEntry_Focused(object sender, FocusEventArgs e)
        {
            // With an empty entry the view is left where it is.
            if (!string.IsNullOrEmpty(WorkspaceEntry.Text))
            {
                WorkspaceURLScrollView.ScrollToAsync(DomainLbl, ScrollToPosition.Start, false);
            }
        }
    }
}
