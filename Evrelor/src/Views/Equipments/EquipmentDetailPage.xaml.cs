/*
 * Shows or hides the sections of an equipment detail page each time its binding context changes.
 * Three sections follow a converter's text for a named field, and two follow whether the view
 * model's intervention and unit lists are empty.
 */
using Evrelor.Helpers.Converters;
using Evrelor.Models;
using Evrelor.ViewModels.Equipments;
using Evrelor.ViewModels.Jobs;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentDetailPage : ContentPage
    {
        public EquipmentDetailPage()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Runs whenever a new context is bound, so visibility always follows the current
        /// equipment.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A non-empty converter result for the "Marque" key shows the section, and an empty
            // string hides it. The next two checks apply the same rule to "Client" and "Adresse".
            if (new EmptyComponenentToShowConverter().Convert(this.BindingContext, typeof(string), "Marque", null).ToString() != "")
            {
                this.gameView.IsVisible = true;
            }
            else
            {
                this.gameView.IsVisible = false;
            }

            if (new EmptyComponenentToShowConverter().Convert(this.BindingContext, typeof(string), "Client", null).ToString() != "")
            {
                this.clientView.IsVisible = true;
            }
            else
            {
                this.clientView.IsVisible = false;
            }

            if (new EmptyComponenentToShowConverter().Convert(this.BindingContext, typeof(string), "Adresse", null).ToString() != "")
            {
                this.addressView.IsVisible = true;
            }
            else
            {
                this.addressView.IsVisible = false;
            }

            if (this.BindingContext != null)
            {
                // A failed cast or a null in the chain is swallowed, which leaves both sections as
                // they were.
                try
                {
                    EquipmentDetailViewModel viewModel = (EquipmentDetailViewModel)this.BindingContext;

                    // These sections are only hidden here and are never set back to visible.
                    if (((List<Intervention>)viewModel.FullJob.Equipment.Interventions).Count == 0)
                    {
                        this.interventionView.IsVisible = false;
                    }

                    if (((List<Unite>)viewModel.FullJob.Equipment.Unites).Count == 0)
                    {
                        this.unitesView.IsVisible = false;
                    }
                }
                catch { }
            }
            
        }
    }
}
