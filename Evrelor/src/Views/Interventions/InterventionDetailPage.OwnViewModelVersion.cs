/*
 * Shows one intervention by binding the XAML page to a view model built from it, and passes the
 * page's favorite-toggle event on to that view model.
 */
using System;
using System.Diagnostics;
using Evrelor.Resources;
using Evrelor.Services;
using Evrelor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionDetailPage : ContentPage
    {
        #region MEMBERS
        public InterventionDetailViewModel viewModel;
        #endregion

        #region CONSTRUCTOR
        public InterventionDetailPage(Intervention intervention)
        {
            Debug.WriteLine("InterventionDetailPage - Constructor");
            InitializeComponent();
            // The same instance is kept in the field and set as BindingContext, so ToggleFavorite
            // changes the object the XAML bindings read from.
            BindingContext = viewModel = new InterventionDetailViewModel(intervention);
        }
        #endregion

        #region ACTIONS
        void ToggleFavorite(object sender, System.EventArgs e) => viewModel.ToggleFavorite();
        #endregion
    }
}
