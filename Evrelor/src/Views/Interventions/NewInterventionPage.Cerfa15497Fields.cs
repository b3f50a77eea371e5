/*
 * Builds a list item template that shows one Cerfa1547NewRenderer per entry of Cerfa15497KeyNames,
 * in array order. Each renderer is bound to the item the template is applied to and is told which
 * key it handles, so the array alone decides which fields appear and in what order.
 */
using Evrelor.Services;
using Evrelor.ViewModels;
using Plugin.Media.Abstractions;
using Syncfusion.SfImageEditor.XForms;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPdfViewer.XForms;
using System.Collections.Concurrent;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;
using XamStorage;
namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        /// <summary>
        /// Display order follows this array: the entry at index i becomes the i-th renderer, so
        /// reordering, adding or removing entries changes the generated form directly.
        /// </summary>
        internal static readonly string[] Cerfa15497KeyNames =
        {
            "cerfa15497_3_identification",
            "cerfa15497_3_nature_r",
            "cerfa15497_3_charge",
            "cerfa15497_3_tonnage",
            "cerfa15497_4_nature",
            "cerfa15497_4_autre",
            "cerfa15497_4_commentaire",
            "cerfa15497_6_presence_systeme",
            "cerfa15497_7_qte_fluide",
            "cerfa15497_8_equipement",
            "cerfa15497_10_fuite_yesno",
            "cerfa15497_11_denomination_si_changement",
            "cerfa15497_bottles",
            "cerfa15497_11_bsff_numero",
            "cerfa15497_10_fuite1_localisation",
            "cerfa15497_10_fuite2_localisation",
            "cerfa15497_10_fuite3_localisation",
            "cerfa15497_10_fuite1_reparation",
            "cerfa15497_10_fuite2_reparation",
            "cerfa15497_10_fuite3_reparation",
            "cerfa15497_11_qte_chargee_vierge",
            "cerfa15497_11_qte_chargee_recycle",
            "cerfa15497_11_qte_chargee_regeneree",
            "cerfa15497_11_qte_chargee_totale",
            "cerfa15497_11_qte_chargee_totale_gwp",
            "cerfa15497_11_qte_recuperee_traitement",
            "cerfa15497_11_qte_recuperee_reutilisation",
            "cerfa15497_11_qte_recuperee_totale",
            "cerfa15497_11_contenant",
            "cerfa15497_12_adr_rid_140601_denomination",
            "cerfa15497_12_adr_rid_140601_denomination_autre",
            "cerfa15497_12_adr_rid_160504_denomination",
            "cerfa15497_12_adr_rid_160504_denomination_autre",
            "cerfa15497_13_installation_destination",
            "cerfa15497_signature_name",
            "cerfa15497_signature_qualite"
        };

        private static DataTemplate CreateCerfa15497Template()
        {
            // The factory lambda runs each time the template creates a view, so every item gets
            // its own fresh set of renderers.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Spacing = 5d,
                    Margin = new Thickness(16d, 0d, 16d, 0d)
                };

                for (int index = 0; index < Cerfa15497KeyNames.Length; index++)
                {
                    var field = new Cerfa1547NewRenderer();
                    // Only the first renderer gets a 5-unit top margin; the gaps between later
                    // renderers come from the layout's Spacing of 5.
                    if (index == 0)
                    {
                        field.Margin = new Thickness(0d, 5d, 0d, 0d);
                    }
                    // The "." path binds CerfaProperty to the whole binding context, so every
                    // renderer receives the same item object.
                    field.SetBinding(Cerfa1547NewRenderer.CerfaProperty, new Binding("."));
                    // The key is set as a fixed value rather than bound, so it stays the same
                    // whatever item the template displays.
                    field.SetValue(Cerfa1547NewRenderer.KeyNameProperty, Cerfa15497KeyNames[index]);
                    layout.Children.Add(field);
                }

                return layout;
            });
        }
    }
}
