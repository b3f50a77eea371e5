/*
 * Handles a tap on a section title on the new-intervention page. It marks the tapped CustomSection
 * as the selected item in the view model's ListSection. It then expands the page view that matches
 * the section's ViewId and scrolls ScrollV so that view sits at the top. For the plan and cerfa
 * sections it also calls one of two view-model methods, chosen by comparing the section's title
 * with a translated label. Any exception is only logged to the device, and nothing awaits this
 * async void handler.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extensions;
using Evrelor.ViewModels.Interventions;
using Evrelor.Helpers;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage
    {
        public async void TitleTapped(object sender, EventArgs e)
        {
            try
            {
                // The cast runs before the sender check. A BindingContext of another type throws
                // here and ends in the catch below.
                NewInterventionViewModel context = (NewInterventionViewModel)this.BindingContext;

                // A null sender returns before the section list is touched, so every IsSelected
                // keeps its value.
                if (sender == null)
                    return;

                // The tapped view's own BindingContext is the section it stands for. If sender is
                // not a View, this line throws. If the context is not a CustomSection, DataSection
                // is null, the loop below sets every flag to 0, and the ViewId read then throws
                // into the catch.
                CustomSection DataSection = (sender as View).BindingContext as CustomSection;

                foreach (CustomSection section in context.ListSection)
                {
                    // The == test is reference equality unless CustomSection overloads it. The
                    // tapped item gets 1 and all others 0, since IsSelected is an int flag.
                    if (DataSection == section)
                    {
                        section.IsSelected = 1;
                    }
                    else
                    {
                        section.IsSelected = 0;
                    }
                }

                // A C# string switch compares exactly and case-sensitively. An unknown or null
                // ViewId matches no case, so the selection is updated but nothing is expanded or
                // scrolled.
                switch (DataSection.ViewId)
                {
                    case "TitleV":
                        {
                            // Each case sets Expanded before awaiting the scroll, so the section
                            // is already open when ScrollToAsync puts it at the start of ScrollV.
                            TitleV.Expanded = true;
                            await ScrollV.ScrollToAsync(TitleV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "ClientV":
                        {
                            ClientV.Expanded = true;
                            await ScrollV.ScrollToAsync(ClientV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "SpeakersV":
                        {
                            SpeakersV.Expanded = true;
                            await ScrollV.ScrollToAsync(SpeakersV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "PlanV":
                        {
                            // A title equal to the localized label_text_planned text calls
                            // ViewPlan, and any other title calls ViewDone. Both get null sender
                            // and args because no event is passed on.
                            PlanV.Expanded = true;
                            //cases section plan voir fait
                            if (DataSection.TitleSection == TranslateExtension.GetValue("label_text_planned", null))

                                context.ViewPlan(null, null);
                            else
                                context.ViewDone(null, null);

                            await ScrollV.ScrollToAsync(PlanV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "CerfaV":
                        {
                            // The CerfaV id maps to the cerfa_view element. A title equal to the
                            // localized text_cerfa calls ViewCerfa, and any other title calls
                            // ViewCerfa1301.
                            cerfa_view.Expanded = true;
                            if (DataSection.TitleSection == TranslateExtension.GetValue("text_cerfa", null))
                                context.ViewCerfa(null, null);
                            else
                                context.ViewCerfa1301(null, null);
                            await ScrollV.ScrollToAsync(cerfa_view, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "InterventionGroupV":
                        {
                            InterventionGroupV.Expanded = true;
                            await ScrollV.ScrollToAsync(InterventionGroupV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "InterventionCategoryV":
                        {
                            InterventionCategoryV.Expanded = true;
                            await ScrollV.ScrollToAsync(InterventionCategoryV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "ContractV":
                        {
                            ContractV.Expanded = true;
                            await ScrollV.ScrollToAsync(ContractV, position: ScrollToPosition.Start, animated: true);

                            break;
                        }
                    case "TypeOfActivityV":
                        {
                            TypeOfActivityV.Expanded = true;
                            await ScrollV.ScrollToAsync(TypeOfActivityV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "VehicleV":
                        {
                            VehicleV.Expanded = true;
                            await ScrollV.ScrollToAsync(VehicleV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "CustomFieldsV":
                        {
                            CustomFieldsV.Expanded = true;
                            await ScrollV.ScrollToAsync(CustomFieldsV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "EquipmentV":
                        {
                            EquipmentV.Expanded = true;
                            await ScrollV.ScrollToAsync(EquipmentV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "ProductV":
                        {
                            ProductV.Expanded = true;
                            await ScrollV.ScrollToAsync(ProductV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                    case "MediaV":
                        {
                            MediaV.Expanded = true;
                            await ScrollV.ScrollToAsync(MediaV, position: ScrollToPosition.Start, animated: true);
                            break;
                        }
                }
            }
            catch(Exception ex)
            {
                // Only the stack trace is saved, after the crash prefix. The exception's message
                // and type are not in the log line.
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
            


        }
    }
}
