/*
 * Builds the item template for a list of units on the new-equipment page: each row is a
 * UniteRenderer whose visibility and content come from bindings on that row's item.
 */
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using ZXing.Net.Mobile.Forms;
using Acr.UserDialogs;

using Evrelor.Views.FieldsValues;
using Evrelor.CustomRenderer;
using Evrelor.Views.EquipmentTypes;
using Evrelor.Views.Interventions;
using Evrelor.Views.Patterns;
using Evrelor.Helpers.Utils;
using Evrelor.Models.Mocks;
using Evrelor.Models;
using Evrelor.Services;
using Evrelor.Properties;

using Xamarin.Forms.Controls;

namespace Evrelor.Views.Equipments
{
    public partial class NewEquipmentPage : ExtendContentPage
    {
        // modèle d'affichage d'une unité dans la liste
        DataTemplate CreateUniteTemplate()
        {
            // The factory lambda runs for each row the list creates, so each row gets its own
            // renderer.
            return new DataTemplate(() =>
            {
                var unite = new UniteRenderer();
                // Resolved against each item, which should therefore expose an IsVisible property.
                unite.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                // The "." path passes the whole item, not one of its properties, into
                // UniteProperty.
                unite.SetBinding(UniteRenderer.UniteProperty, ".");
                return unite;
            });
        }
    }
}
