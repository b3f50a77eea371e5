/*
 * Builds the input for one field of a Cerfa15497New model, chosen by KeyName, and keeps several
 * computed fields of that model in step while the user edits. Setting Cerfa or KeyName rebuilds
 * Content through RenderView, which picks one of seven builders: index pickers, a nature picker
 * with its factor, read-only result entries, a bottle list, a multi-choice list or a bound text
 * entry. Edits reach the model through TwoWay bindings. Unfocus handlers on the quantity entries
 * then re-sum the charged and recovered totals and multiply by the selected nature's CerfaValue,
 * raising change notifications on the model so that views bound to those results refresh. Pickers
 * store the selected index as a string, and DisplayValue turns it back into an item name.
 */
using System;
using System.Globalization;
using System.Linq;
using Evrelor.Effects;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.ViewModels.Issues;
using Xamarin.Forms;
using Xamarin.Forms.Behaviors;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using static Evrelor.ViewModels.Issues.NewIssueViewModel;

namespace Evrelor.Views.Interventions
{
    /// <summary>
    /// Each instance renders exactly one field of Cerfa. Calculations that span several fields read
    /// and write the Cerfa model only, so they stay consistent whichever renderer triggered them,
    /// as long as the renderers share that model.
    /// </summary>
    public class Cerfa1547NewRenderer : ContentView
    {
        /// <summary>
        /// Read-only entry that shows the selected nature's CerfaValue. RenderNatureR assigns it,
        /// and the nature_r branch of Input_SelectedIndexChanged writes to it. RenderView sends
        /// that key to RenderNatureR, so the field is set before any selection can fire.
        /// RenderBottle declares a local variable with the same name, which leaves this field
        /// untouched.
        /// </summary>
        ExtendedEntry valueEntry;

        public Cerfa15497New Cerfa
        {
            get { return (Cerfa15497New)GetValue(CerfaProperty); }
            set { SetValue(CerfaProperty, value); }
        }

        /// <summary>
        /// The binding mode defaults to TwoWay, and every change, including a change to null, goes
        /// to OnCerfaChanged. That method only rebuilds when a model is present.
        /// </summary>
        public static readonly BindableProperty CerfaProperty =
            BindableProperty.Create("Cerfa", typeof(Cerfa15497New), typeof(Cerfa1547NewRenderer), default(Cerfa15497New), BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((Cerfa1547NewRenderer)b).OnCerfaChanged(b, o, n));

        /// <summary>
        /// Shares the Cerfa callback, so changing the key also rebuilds the whole view for the new
        /// field.
        /// </summary>
        public static readonly BindableProperty KeyNameProperty =
            BindableProperty.Create("KeyName", typeof(string), typeof(Cerfa1547NewRenderer), default(string), BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((Cerfa1547NewRenderer)b).OnCerfaChanged(b, o, n));

        public string KeyName
        {
            get { return (string)GetValue(KeyNameProperty); }
            set { SetValue(KeyNameProperty, value); }
        }

        public Cerfa1547NewRenderer()
        {
        }

        /// <summary>
        /// Both bindable properties call this method, so setting them one after the other renders
        /// once or twice. If KeyName comes first, Cerfa is still null and nothing is built, then
        /// setting Cerfa renders once. If Cerfa comes first, the empty key falls through to
        /// RenderEntry's default path and gives an unbound entry, and setting KeyName then rebuilds
        /// it for the right field. Each render replaces Content entirely, so handlers and bindings
        /// from the previous controls go away with them.
        /// </summary>
        void OnCerfaChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if(Cerfa != null)
              RenderView();
        }

        /// <summary>
        /// Hooked only to the qte_chargee_totale entry. It recomputes TeChargeeTotaleGwp from the
        /// typed total and the current nature's factor, then notifies so that the read-only GWP
        /// view refreshes. A null Text counts as "0". Empty or unparsable text ends in GWP "0"
        /// through the fallback in CalChargeeTotale.
        /// </summary>
        private void ExtendedEntry_UnFocused(object sender, FocusEventArgs e)
        {
            if (sender is Entry entry)
            {
                var val = entry.Text ?? "0";
                TextChargeeTotaleChanged(val);
                Cerfa.OnPropertyChanged(nameof(Cerfa.TeChargeeTotaleGwp));
            }
        }

        /// <summary>
        /// Hooked to the charge entry, and follows the same pattern for Tonnage. Example: Charge
        /// "2" with a nature factor of "1430" gives 0.001 × 2 × 1430, about 2.86, stored in
        /// Tonnage. The notification lets the read-only tonnage view show the new value.
        /// </summary>
        private void ExtendedEntryCharge_UnFocused(object sender, FocusEventArgs e)
        {
            if (sender is Entry entry)
            {
                var val = entry.Text ?? "0";
                TextChargeeChanged(val);
                Cerfa.OnPropertyChanged(nameof(Cerfa.Tonnage));
            }
        }

        /// <summary>
        /// Re-sums the three charged quantities into TeChargeeTotale, using this entry's own text
        /// for the virgin part and the stored model values for the other two, then recomputes the
        /// GWP total from the new sum. Example: typed "10,5", recycled "2", regenerated null gives
        /// 10.5 + 2 + 0 = 12.5, stored as "12.5". With no nature selected, TextChargeeTotaleChanged
        /// then sets the GWP total to "0".
        /// </summary>
        private void ExtendedEntryQteChargeeVierge_UnFocused(object sender, FocusEventArgs e)
        {
            if(sender != null && Cerfa != null)
            {
                var entry = (Entry)sender;
                var val = entry?.Text ?? "0";
                try
                {
                    // A comma becomes a dot and the text is read in the invariant culture, so a
                    // value typed with either separator parses the same on every device. Only this
                    // entry's text is normalised. The other two components are parsed as stored.
                    var result = val.Replace(",", ".");
                    var val1 = float.Parse(result, CultureInfo.InvariantCulture);
                    var val2 = float.Parse(Cerfa.QteChargeeRecyclee ?? "0", CultureInfo.InvariantCulture);
                    var val3 = float.Parse(Cerfa.QteChargeeRegeneree ?? "0", CultureInfo.InvariantCulture);
                    // The float sum is formatted with the invariant culture, so the stored total
                    // uses a dot and is read back the same way by CalChargeeTotale.
                    Cerfa.TeChargeeTotale = (val1 + val2 + val3).ToString(CultureInfo.InvariantCulture);
                    TextChargeeTotaleChanged(Cerfa.TeChargeeTotale);
                }
                catch (Exception ex)
                {
                    StorageHelper.SaveLogToDevice("Pourquoi tu plantes alors ? "+ ex.StackTrace);
                    Cerfa.TeChargeeTotale = "0";
                    Cerfa.TeChargeeTotaleGwp = "0";
                }
                // These notifications run after the try/catch, so bound views refresh on both the
                // computed path and the "0" fallback path.
                Cerfa.OnPropertyChanged(nameof(Cerfa.TeChargeeTotale));
                Cerfa.OnPropertyChanged(nameof(Cerfa.TeChargeeTotaleGwp));
            }
        }

        /// <summary>
        /// Same re-summing as the virgin handler, with this entry's text in the recycled slot.
        /// Example: virgin "10", typed "2,5", regenerated "1" gives 13.5. Any parse failure resets
        /// both totals to "0".
        /// </summary>
        private void ExtendedEntryQteChargeeRecyclee_UnFocused(object sender, FocusEventArgs e)
        {
            if (sender != null)
            {
                var entry = (Entry)sender;
                var val = entry.Text ?? "0";
                try
                {
                    var result = val.Replace(",", ".");
                    var val1 = float.Parse(Cerfa.QteChargeeVierge ?? "0", CultureInfo.InvariantCulture);
                    var val2 = float.Parse(result, CultureInfo.InvariantCulture);
                    var val3 = float.Parse(Cerfa.QteChargeeRegeneree ?? "0", CultureInfo.InvariantCulture);
                    Cerfa.TeChargeeTotale = (val1 + val2 + val3).ToString(CultureInfo.InvariantCulture);
                    TextChargeeTotaleChanged(Cerfa.TeChargeeTotale);
                }
                catch (Exception ex)
                {
                    StorageHelper.SaveLogToDevice("Pourquoi tu plantes alors ? " + ex.StackTrace);
                    Cerfa.TeChargeeTotale = "0";
                    Cerfa.TeChargeeTotaleGwp = "0";
                }
                Cerfa.OnPropertyChanged(nameof(Cerfa.TeChargeeTotale));
                Cerfa.OnPropertyChanged(nameof(Cerfa.TeChargeeTotaleGwp));
            }
        }

        /// <summary>
        /// Same re-summing again, with this entry's text in the regenerated slot. The result goes
        /// through TextChargeeTotaleChanged, so the GWP total always follows the new sum or falls
        /// to "0".
        /// </summary>
        private void ExtendedEntryQteChargeeRegeneree_UnFocused(object sender, FocusEventArgs e)
        {
            if (sender != null)
            {
                var entry = (Entry)sender;
                var val = entry.Text ?? "0";
                try
                {
                    var result = val.Replace(",", ".");
                    var val1 = float.Parse(Cerfa.QteChargeeVierge ?? "0", CultureInfo.InvariantCulture);
                    var val2 = float.Parse(Cerfa.QteChargeeRecyclee ?? "0", CultureInfo.InvariantCulture);
                    var val3 = float.Parse(result, CultureInfo.InvariantCulture);
                    Cerfa.TeChargeeTotale = (val1 + val2 + val3).ToString(CultureInfo.InvariantCulture);
                    TextChargeeTotaleChanged(Cerfa.TeChargeeTotale);
                }
                catch (Exception ex)
                {
                    StorageHelper.SaveLogToDevice("Pourquoi tu plantes alors ? " + ex.StackTrace);
                    Cerfa.TeChargeeTotale = "0";
                    Cerfa.TeChargeeTotaleGwp = "0";
                }
                Cerfa.OnPropertyChanged(nameof(Cerfa.TeChargeeTotale));
                Cerfa.OnPropertyChanged(nameof(Cerfa.TeChargeeTotaleGwp));
            }
        }

        /// <summary>
        /// Adds the two recovered quantities into QteRecupereeTotale, this entry's text being the
        /// treatment part. No factor is applied here. Example: typed "3" and stored reuse "1.5"
        /// give "4.5". An empty or unparsable value gives a total of "0".
        /// </summary>
        private void ExtendedEntryQteRecupereeTraitement_UnFocused(object sender, FocusEventArgs e)
        {
            if (sender != null && Cerfa != null)
            {
                var entry = (Entry)sender;
                var val = entry?.Text ?? "0";
                try
                {
                    var result = val.Replace(",", ".");
                    var val1 = float.Parse(result, CultureInfo.InvariantCulture);
                    var val2 = float.Parse(Cerfa.QteRecupereeReutilisation ?? "0", CultureInfo.InvariantCulture);
                    Cerfa.QteRecupereeTotale = (val1 + val2).ToString(CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    StorageHelper.SaveLogToDevice("Pourquoi tu plantes alors ? " + ex.StackTrace);
                    Cerfa.QteRecupereeTotale = "0";
                }
                Cerfa.OnPropertyChanged(nameof(Cerfa.QteRecupereeTotale));
            }
        }

        /// <summary>
        /// Mirror of the treatment handler, with this entry's text as the reuse part and the stored
        /// treatment value as the other. Notification follows on both paths so that the total's
        /// view refreshes.
        /// </summary>
        private void ExtendedEntryQteRecupereeReutilisation_UnFocused(object sender, FocusEventArgs e)
        {
            if (sender != null)
            {
                var entry = (Entry)sender;
                var val = entry.Text ?? "0";
                try
                {
                    var result = val.Replace(",", ".");
                    var val1 = float.Parse(Cerfa.QteRecupereeTraitement ?? "0", CultureInfo.InvariantCulture);
                    var val2 = float.Parse(result, CultureInfo.InvariantCulture);
                    Cerfa.QteRecupereeTotale = (val1 + val2).ToString(CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    StorageHelper.SaveLogToDevice("Pourquoi tu plantes alors ? " + ex.StackTrace);
                    Cerfa.QteRecupereeTotale = "0";
                }
                Cerfa.OnPropertyChanged(nameof(Cerfa.QteRecupereeTotale));
            }
        }

        /// <summary>
        /// Chooses one builder per key. The nine picker keys share RenderPicker, and the tonnage
        /// key gets the read-only RenderChargeeEntry, so Tonnage is only displayed here and never
        /// typed. Any key not listed, including an empty one, goes to RenderEntry. Every builder
        /// assigns Content only at its end, so when one throws, the catch logs the stack trace and
        /// the previous Content stays on screen.
        /// </summary>
        void RenderView()
        {
            try
            {
                switch (KeyName)
                {
                    // Each of these keys is stored in the model as the picker's selected index in
                    // string form, which DisplayValue reads back.
                    case "cerfa15497_6_presence_systeme":
                    case "cerfa15497_7_qte_fluide":
                    case "cerfa15497_8_equipement":
                    case "cerfa15497_10_fuite_yesno":
                    case "cerfa15497_10_fuite1_reparation":
                    case "cerfa15497_10_fuite2_reparation":
                    case "cerfa15497_10_fuite3_reparation":
                    case "cerfa15497_12_adr_rid_140601_denomination":
                    case "cerfa15497_12_adr_rid_160504_denomination":
                        RenderPicker();
                        break;

                    case "cerfa15497_3_nature_r":
                        RenderNatureR();
                        break;

                    case "cerfa15497_11_qte_chargee_totale_gwp":
                        RenderChargeeTotaleGwpEntry();
                        break;

                    case "cerfa15497_3_tonnage":
                        RenderChargeeEntry();
                        break;

                    case "cerfa15497_bottles":
                        RenderCerfaBottles(); break;

                    case "cerfa15497_4_nature":
                        RenderMultiChoiceNature(); 
                        break;

                    default:
                        RenderEntry();
                        break;
                }
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Shared by every picker this class builds. The branch is chosen by KeyName, not by the
        /// sender. A SelectedIndex of -1, meaning no selection, is ignored, so clearing a picker
        /// never overwrites the model. For the index keys, picking the third item stores "2".
        /// </summary>
        void Input_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker != null && picker.SelectedIndex >= 0)
            {
                switch (KeyName)
                {
                    case "cerfa15497_6_presence_systeme":
                        this.Cerfa.PresenceSysteme = picker.SelectedIndex.ToString();
                        break;
                    case "cerfa15497_7_qte_fluide":
                        this.Cerfa.QteFluide = picker.SelectedIndex.ToString();
                        break;
                    case "cerfa15497_8_equipement":
                        this.Cerfa.Equipement = picker.SelectedIndex.ToString();
                        break;

                    case "cerfa15497_10_fuite_yesno":
                        this.Cerfa.FuiteYesNo = picker.SelectedIndex.ToString();
                        break;
                    case "cerfa15497_10_fuite1_reparation":
                        this.Cerfa.Fuite1Reparation = picker.SelectedIndex.ToString();
                        break;
                    case "cerfa15497_10_fuite2_reparation":
                        this.Cerfa.Fuite2Reparation = picker.SelectedIndex.ToString();
                        break;
                    case "cerfa15497_10_fuite3_reparation":
                        this.Cerfa.Fuite3Reparation = picker.SelectedIndex.ToString();
                        break;
                    case "cerfa15497_12_adr_rid_140601_denomination":
                        this.Cerfa.AdrRid140601Denomination = picker.SelectedIndex.ToString();
                        break;
                    case "cerfa15497_12_adr_rid_160504_denomination":
                        this.Cerfa.AdrRid160504Denomination = picker.SelectedIndex.ToString();
                        break;

                    // The nature picker stores the item's KeyName rather than its index and also
                    // updates the factor display. Both values that depend on the factor are
                    // recomputed at once. Example: total "12.5" with CerfaValue "1430" gives about
                    // 17.875 for the GWP total. A null total or charge makes CalChargeeTotale
                    // return "0".
                    case "cerfa15497_3_nature_r":
                        var item = (Cerfa15497NatureR)picker.SelectedItem;
                        if (item != null)
                        {
                            this.Cerfa.NatureR = item.KeyName;
                            this.valueEntry.Text = item.CerfaValue;
                            Cerfa.TeChargeeTotaleGwp = CalChargeeTotale(Cerfa.TeChargeeTotale, item.CerfaValue);
                            Cerfa.Tonnage = CalChargeeTotale(Cerfa.Charge, item.CerfaValue);
                            Cerfa.OnPropertyChanged(nameof(Cerfa.Tonnage));
                            Cerfa.OnPropertyChanged(nameof(Cerfa.TeChargeeTotaleGwp));
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// One check box per item of ListCerfa15497_4_nature. The check state lives in each item's
        /// Selected property through a TwoWay binding, so toggling updates that item and does not
        /// write Cerfa.Nature here.
        /// </summary>
        void RenderMultiChoiceNature()
        {
            StackLayout mainStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // The title text comes from KeyName through GetValue. An empty key gives an empty
            // title.
            Label titleLabel = new Label
            {
                FontSize = 14,
                Text = !string.IsNullOrEmpty(KeyName) ? KeyName.GetValue() : "",
                TextColor = Color.Black,
            };

            mainStackLayout.Children.Add(titleLabel);

            // A null list or a null Cerfa.Nature throws inside this loop. RenderView's catch logs
            // it, and the old Content stays because Content is only assigned after the loop.
            foreach (var nature in Cerfa.ListCerfa15497_4_nature)
            {
                var toggleStack = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(16, 0, 0, 0) };

                var checkImage = new ToggleBox
                {
                    HeightRequest = 30,
                    WidthRequest = 30,
                    CheckedImage = "ic_checked_box_black",
                    UnCheckedImage = "ic_unchecked_box_black"
                };
                // Selected is first set from Cerfa.Nature by looking for the item's Id plus one,
                // so Id 0 is looked up as "1". The TwoWay binding applied two lines below pushes
                // Selected onto IsToggled, so this value decides the initial check state, not the
                // Name test that follows.
                nature.Selected = Cerfa.Nature.Contains((nature.Id+1).ToString());
                checkImage.IsToggled = Cerfa.Nature.Contains(nature.Name);
                checkImage.SetBinding(ToggleBox.IsToggledProperty, new Binding("Selected", mode: BindingMode.TwoWay, source: nature));
                toggleStack.Children.Add(checkImage);

                Label label = new Label
                {
                    FontSize = 16,
                    Text = nature.Name,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                toggleStack.Children.Add(label);

                mainStackLayout.Children.Add(toggleStack);
            }

            Content = mainStackLayout;
        }

        /// <summary>
        /// Title label plus a picker whose items come from a per-key list on the model. The
        /// placeholder title is DisplayValue(), which is the stored choice's name or the first
        /// item's name. A stored choice is preselected by matching names before the change handler
        /// is attached.
        /// </summary>
        void RenderPicker()
        {
            StackLayout mainStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            Label titleLabel = new Label
            {
                FontSize = 14,
                Text = !string.IsNullOrEmpty(KeyName) ? KeyName.GetValue() : "",
                TextColor = Color.Black,
            };

            mainStackLayout.Children.Add(titleLabel);

            ExtendedPicker input = new ExtendedPicker
            {
                Margin = new Thickness(0, 4, 0, 0),
                Title = DisplayValue(),
                BorderColor = Color.FromHex("#c6c6c6"),
                TitleColor = Color.FromHex("#c6c6c6"),
                FontSize = 16,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                TextColor = Color.FromHex("#233e77"),
                ItemDisplayBinding = new Binding(nameof(NewIssueViewModel.Status.Name)),
                BackgroundColor = Color.White
            };
            input.Effects.Add(Effect.Resolve("Evrelor.RoundedEffect"));

            switch (KeyName)
            {
                case "cerfa15497_6_presence_systeme":
                    input.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(Cerfa.ListChoixOuiNon), BindingMode.TwoWay, source: this.Cerfa));

                    // DisplayValue turns the stored index string back into a name, and Find
                    // returns the first item with that name. Example: PresenceSysteme "1" becomes
                    // ListChoixOuiNon[1].Name, and that item is selected. When the stored value is
                    // null, nothing is selected and only the title shows.
                    if(Cerfa.PresenceSysteme != null)
                    {
                        var cer = Cerfa.ListChoixOuiNon.Find(cer => cer.Name.Equals(this.DisplayValue()));
                        if (cer != null)
                        {
                            input.SelectedItem = cer;
                        }
                    }
                    break;

                case "cerfa15497_7_qte_fluide":
                    input.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(Cerfa.ListCerfa15497_7_qte_fluide), BindingMode.TwoWay, source: this.Cerfa));

                    if (Cerfa.QteFluide != null)
                    {
                        var cer = Cerfa.ListCerfa15497_7_qte_fluide.Find(cer => cer.Name.Equals(this.DisplayValue()));
                        if (cer != null)
                        {
                            input.SelectedItem = cer;
                        }
                    }
                    break;

                case "cerfa15497_8_equipement":
                    input.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(Cerfa.ListCerfa15497_8_equipement), BindingMode.TwoWay, source: this.Cerfa));

                    if (Cerfa.Equipement != null)
                    {
                        var cer = Cerfa.ListCerfa15497_8_equipement.Find(cer => cer.Name.Equals(this.DisplayValue()));
                        if (cer != null)
                        {
                            input.SelectedItem = cer;
                        }
                    }
                    break;

                case "cerfa15497_10_fuite_yesno":
                    input.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(Cerfa.ListChoixOuiNon), BindingMode.TwoWay, source: this.Cerfa));

                    if (Cerfa.FuiteYesNo != null)
                    {
                        var cer = Cerfa.ListChoixOuiNon.Find(cer => cer.Name.Equals(this.DisplayValue()));
                        if (cer != null)
                        {
                            input.SelectedItem = cer;
                        }
                    }
                    break;

                case "cerfa15497_10_fuite1_reparation":
                    input.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(Cerfa.ListChoixRA), BindingMode.TwoWay, source: this.Cerfa));

                    if (Cerfa.Fuite1Reparation != null)
                    {
                        var cer = Cerfa.ListChoixRA.Find(cer => cer.Name.Equals(this.DisplayValue()));
                        if (cer != null)
                        {
                            input.SelectedItem = cer;
                        }
                    }
                    break;

                case "cerfa15497_10_fuite2_reparation":
                    input.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(Cerfa.ListChoixRA), BindingMode.TwoWay, source: this.Cerfa));

                    if (Cerfa.Fuite2Reparation != null)
                    {
                        var cer = Cerfa.ListChoixRA.Find(cer => cer.Name.Equals(this.DisplayValue()));
                        if (cer != null)
                        {
                            input.SelectedItem = cer;
                        }
                    }
                    break;

                case "cerfa15497_10_fuite3_reparation":
                    input.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(Cerfa.ListChoixRA), BindingMode.TwoWay, source: this.Cerfa));

                    if (Cerfa.Fuite3Reparation != null)
                    {
                        var cer = Cerfa.ListChoixRA.Find(cer => cer.Name.Equals(this.DisplayValue()));
                        if (cer != null)
                        {
                            input.SelectedItem = cer;
                        }
                    }
                    break;

                case "cerfa15497_12_adr_rid_140601_denomination":
                    input.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(Cerfa.ListAdrRid140601Denomination), BindingMode.TwoWay, source: this.Cerfa));

                    if (Cerfa.AdrRid140601DenominationAutre != null)
                    {
                        var cer = Cerfa.ListAdrRid140601Denomination.Find(cer => cer.Name.Equals(this.DisplayValue()));
                        if (cer != null)
                        {
                            input.SelectedItem = cer;
                        }
                    }
                    break;
                case "cerfa15497_12_adr_rid_160504_denomination":
                    input.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(Cerfa.ListAdrRid160504Denomination), BindingMode.TwoWay, source: this.Cerfa));

                    if (Cerfa.AdrRid160504DenominationAutre != null)
                    {
                        var cer = Cerfa.ListAdrRid160504Denomination.Find(cer => cer.Name.Equals(this.DisplayValue()));
                        if (cer != null)
                        {
                            input.SelectedItem = cer;
                        }
                    }
                    break;
            }

            // Attached after SelectedItem was set, so preselecting the stored choice does not run
            // the handler and rewrite the model with the same index.
            input.SelectedIndexChanged += Input_SelectedIndexChanged;

            mainStackLayout.Children.Add(input);

            Content = mainStackLayout;
        }

        /// <summary>
        /// Picker and factor side by side. The picker lists ListCerfa15497_NatureR by each item's
        /// KeyName, and the read-only entry beside it, the valueEntry field, shows the chosen
        /// item's CerfaValue. Unlike the other pickers, a selection here stores the item's KeyName,
        /// and the handler also recomputes Tonnage and the GWP total.
        /// </summary>
        void RenderNatureR()
        {
            StackLayout mainStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 8
            };

            StackLayout inputStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            Label titleLabel = new Label
            {
                FontSize = 14,
                Text = !string.IsNullOrEmpty(KeyName) ? KeyName.GetValue() : "",
                TextColor = Color.Black,
            };

            inputStackLayout.Children.Add(titleLabel);

            ExtendedPicker input = new ExtendedPicker
            {
                Margin = new Thickness(0, 4, 0, 0),
                Title = Cerfa.NatureR,
                BorderColor = Color.FromHex("#c6c6c6"),
                TitleColor = Color.FromHex("#c6c6c6"),
                FontSize = 16,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                TextColor = Color.FromHex("#233e77"),
                ItemDisplayBinding = new Binding(nameof(Cerfa15497NatureR.KeyName)),
                BackgroundColor = Color.White
            };
            input.Effects.Add(Effect.Resolve("Evrelor.RoundedEffect"));

            switch (KeyName)
            {
                case "cerfa15497_3_nature_r":
                    input.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(Cerfa.ListCerfa15497_NatureR), BindingMode.TwoWay, source: this.Cerfa));

                    // Preselects by exact KeyName match. A stored NatureR that matches no item
                    // leaves the picker unselected, while its title still shows the stored text.
                    if(Cerfa.NatureR != null)
                    {
                        var cer = Cerfa.ListCerfa15497_NatureR.Find(cer => cer.KeyName.Equals(Cerfa.NatureR));
                        if (cer != null)
                        {
                            input.SelectedItem = cer;
                        }
                    }
                    break;
            }

            input.SelectedIndexChanged += Input_SelectedIndexChanged;


            inputStackLayout.Children.Add(input);

            StackLayout valueStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            Label valueLabel = new Label
            {
                FontSize = 14,
                Text = "GWP du fluide",
                TextColor = Color.Black,
            };

            valueStackLayout.Children.Add(valueLabel);

            // Assigned to the field so the selection handler can later write the new factor into
            // it directly.
            valueEntry = new ExtendedEntry
            {
                Margin = new Thickness(0, 4, 0, 0),
                BorderColor = Color.FromHex("#c6c6c6"),
                FontSize = 16,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                IsEnabled = true,
                IsReadOnly = true,
                TextColor = Color.FromHex("#233e77"),
                BackgroundColor = Color.FromHex("#c6c6c6"),
            };


            // The entry is filled only when the stored nature is found. It is then bound OneWay to
            // that item's CerfaValue, so it follows that item until a new selection writes Text
            // directly. A null or unmatched NatureR leaves it empty.
            if (Cerfa.NatureR != null)
            {
                var cerNatureR = Cerfa.ListCerfa15497_NatureR.Find(cer => cer.KeyName.Equals(Cerfa.NatureR));
                if (cerNatureR != null)
                {
                    valueEntry.SetBinding(Entry.TextProperty, new Binding("CerfaValue", mode: BindingMode.OneWay, source: cerNatureR));
                    this.valueEntry.Text = cerNatureR.CerfaValue;
                }
            }

            valueStackLayout.Children.Add(valueEntry);

            mainStackLayout.Children.Add(inputStackLayout);
            mainStackLayout.Children.Add(valueStackLayout);
            
            Content = mainStackLayout;
        }

        /// <summary>
        /// Converts a charged total into the GWP total using the factor of the nature currently in
        /// Cerfa.NatureR. With no matching nature, for example before any nature is picked, the
        /// result is "0" whatever the total. It sets the model property only, and its callers raise
        /// the change notification.
        /// </summary>
        void TextChargeeTotaleChanged(string value)
        {
            try
            {
                var cerNatureR = Cerfa.ListCerfa15497_NatureR.Find(cer => cer.KeyName.Equals(Cerfa.NatureR));
                if (cerNatureR != null)
                {
                    Cerfa.TeChargeeTotaleGwp = CalChargeeTotale(value, cerNatureR.CerfaValue);
                }
                else
                {
                    Cerfa.TeChargeeTotaleGwp = "0"; 
                }
            }catch(Exception ex)
            {
                StorageHelper.SaveLogToDevice("Pourquoi tu plantes alors ? " + @ex.StackTrace);
                Cerfa.TeChargeeTotaleGwp = "0";
            }
        }

        /// <summary>
        /// Same lookup as TextChargeeTotaleChanged, applied to the charge to produce Tonnage. The
        /// result is "0" when no nature matches or the lookup throws.
        /// </summary>
        void TextChargeeChanged(string value)
        {
            try
            {
                var cerNatureR = Cerfa.ListCerfa15497_NatureR.Find(cer => cer.KeyName.Equals(Cerfa.NatureR));
                if (cerNatureR != null)
                {
                    Cerfa.Tonnage = CalChargeeTotale(value, cerNatureR.CerfaValue);
                }
                else
                {
                    Cerfa.Tonnage = "0";
                }
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("Pourquoi tu plantes alors ? " + @ex.StackTrace);
                Cerfa.Tonnage = "0";
            }

        }

        /// <summary>
        /// Shared by every calculation that applies the nature factor. It returns the quantity
        /// times the factor divided by 1000, as an invariant-culture string.
        /// </summary>
        string CalChargeeTotale(string chargeeTotale, string natureRValue)
        {
            try
            {
                // Both strings are read with either decimal separator, in the invariant culture.
                // Callers pass either a stored model value or a total that float.ToString has just
                // produced. A null, empty or unparsable input lands in the catch, and the method
                // returns "0".
                var cerNatureRValue = float.Parse(natureRValue.Replace(",", "."), CultureInfo.InvariantCulture);
                var cerChargeTotaleValue = float.Parse(chargeeTotale.Replace(",", "."), CultureInfo.InvariantCulture);

                // The float inputs are widened to double here. Example: "12,5" and "1430" give
                // 0.001 × 12.5 × 1430, about 17.875, and the last digits can vary because of
                // binary rounding.
                double res = 0.001 * cerChargeTotaleValue * cerNatureRValue;
                return res.ToString(CultureInfo.InvariantCulture) ?? "";
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("Pourquoi tu plantes alors ? " + @ex.StackTrace);
                return "0"; 
            }

        }

        /// <summary>
        /// Read-only view of TeChargeeTotaleGwp. The user never types here. The value changes when
        /// the unfocus or selection handlers set the property and raise its notification, which the
        /// binding picks up.
        /// </summary>
        void RenderChargeeTotaleGwpEntry()
        {
            StackLayout mainStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            Label titleLabel = new Label
            {
                FontSize = 14,
                Text = !string.IsNullOrEmpty(KeyName) ? KeyName.GetValue() : "",
                TextColor = Color.Black,
            };

            mainStackLayout.Children.Add(titleLabel);

            ExtendedEntry input = new ExtendedEntry
            {
                Margin = new Thickness(0, 4, 0, 0),
                BorderColor = Color.FromHex("#c6c6c6"),
                FontSize = 16,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                IsEnabled = true,
                IsReadOnly = true,
                TextColor = Color.FromHex("#233e77"),
                BackgroundColor = Color.FromHex("#c6c6c6"),
                Keyboard = Keyboard.Chat
            };

            input.Effects.Add(Effect.Resolve("Evrelor.RoundedEffect"));
            input.Effects.Add(new BottomLineEffect());
      
            input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.TeChargeeTotaleGwp), mode: BindingMode.TwoWay, source: Cerfa));

            // Sets the displayed text to the current model value at build time. It is the same
            // value the binding has just read.
            input.Text = Cerfa.TeChargeeTotaleGwp;

            mainStackLayout.Children.Add(input);

            Content = mainStackLayout;
        }

        /// <summary>
        /// Read-only view of Tonnage, built the same way as the GWP entry. It is refreshed by the
        /// charge handler and the nature picker through the model's notifications.
        /// </summary>
        void RenderChargeeEntry()
        {
            StackLayout mainStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            Label titleLabel = new Label
            {
                FontSize = 14,
                Text = !string.IsNullOrEmpty(KeyName) ? KeyName.GetValue() : "",
                TextColor = Color.Black,
            };

            mainStackLayout.Children.Add(titleLabel);

            ExtendedEntry input = new ExtendedEntry
            {
                Margin = new Thickness(0, 4, 0, 0),
                BorderColor = Color.FromHex("#c6c6c6"),
                FontSize = 16,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                IsEnabled = true,
                IsReadOnly = true,
                TextColor = Color.FromHex("#233e77"),
                BackgroundColor = Color.FromHex("#c6c6c6"),
                Keyboard = Keyboard.Chat
            };

            input.Effects.Add(Effect.Resolve("Evrelor.RoundedEffect"));
            input.Effects.Add(new BottomLineEffect());

            input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.Tonnage), mode: BindingMode.TwoWay, source: Cerfa));

            input.Text = Cerfa.Tonnage;

            mainStackLayout.Children.Add(input);

            Content = mainStackLayout;
        }

        /// <summary>
        /// Title followed by one row per item of ListCerfaBottles. A null list throws in the loop,
        /// and RenderView logs it.
        /// </summary>
        void RenderCerfaBottles()
        {
            StackLayout mainStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            Label titleLabel = new Label
            {
                FontSize = 14,
                Text = !string.IsNullOrEmpty(KeyName) ? KeyName.GetValue() : "",
                TextColor = Color.Black,
            };

            mainStackLayout.Children.Add(titleLabel);

            foreach (var bottle in Cerfa.ListCerfaBottles)
            {
                var bottleStackLayout = RenderBottle(bottle);
                mainStackLayout.Children.Add(bottleStackLayout);
            }

            Content = mainStackLayout;
        }

        /// <summary>
        /// One row per bottle: a check box, the bottle title and an amount entry. The check box and
        /// the entry's IsEnabled are both bound to the bottle's IsActif. The amount is bound TwoWay
        /// to AmountFluid through DecimalConverter. The local valueEntry here hides the class
        /// field, which this method leaves alone.
        /// </summary>
        StackLayout RenderBottle(CerfaBottle bottle)
        {
            StackLayout inputStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            CheckBox input = new CheckBox();

            input.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(CerfaBottle.IsActif), BindingMode.TwoWay, source: bottle));

            inputStackLayout.Children.Add(input);

            Label titleLabel = new Label
            {
                FontSize = 14,
                Text = bottle.BottleTitle,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand, 
            };

            inputStackLayout.Children.Add(titleLabel);

            ExtendedEntry valueEntry = new ExtendedEntry
            {
                Margin = new Thickness(10, 4, 0, 4),
                BorderColor = Color.FromHex("#c6c6c6"),
                FontSize = 16,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                IsEnabled = true,
                TextColor = Color.FromHex("#233e77"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsTextPredictionEnabled = false,
                IsSpellCheckEnabled = false,
                Keyboard = Keyboard.Numeric,
            };
            valueEntry.Effects.Add(Effect.Resolve("Evrelor.RoundedEffect"));
            valueEntry.Effects.Add(new BottomLineEffect());

            valueEntry.Behaviors.Add(new NumericValidatorBehavior());

            valueEntry.SetBinding(Entry.TextProperty, new Binding(nameof(CerfaBottle.AmountFluid), BindingMode.TwoWay, new Xamarin.Forms.Converters.DecimalConverter(), source: bottle));
            valueEntry.SetBinding(Entry.IsEnabledProperty, new Binding(nameof(CerfaBottle.IsActif), mode: BindingMode.TwoWay, source: bottle));

            // An inactive bottle starts with an empty amount. Because the binding is TwoWay, the
            // cleared text is also sent back toward AmountFluid through the converter.
            if(bottle.IsActif == 0)
            {
                valueEntry.Text = "";
            }

            inputStackLayout.Children.Add(valueEntry);

            return inputStackLayout;
        }

        /// <summary>
        /// Two passes over KeyName. The first sets the keyboard and numeric validation for the
        /// seven quantity keys. The second binds the entry to the matching model property and, for
        /// the quantity and charge keys, attaches the unfocus handler that keeps the derived totals
        /// in step. A key found in neither switch still gets an entry, but with no binding, so its
        /// text is not stored.
        /// </summary>
        void RenderEntry()
        {
            StackLayout mainStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            Label titleLabel = new Label
            {
                FontSize = 14,
                Text = !string.IsNullOrEmpty(KeyName) ? KeyName.GetValue() : "",
                TextColor = Color.Black,
            };

            mainStackLayout.Children.Add(titleLabel);

            var input = new ExtendedEntry
            {
                Margin = new Thickness(0, 4, 0, 0),
                FontSize = 16,
                CornerRadius = 5,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.FromHex("#c6c6c6"),
                BackgroundColor = Color.White,
                TextColor = Color.FromHex("#233e77"),
                PlaceholderColor = Color.FromHex("#c6c6c6"),
                Keyboard = Keyboard.Chat
            };

            switch (KeyName)
            {
                // The seven quantity fields get a numeric keyboard, no prediction or spell check,
                // and the numeric validator. Every other key keeps the chat keyboard.
                case "cerfa15497_11_qte_chargee_totale":
                case "cerfa15497_11_qte_chargee_vierge":
                case "cerfa15497_11_qte_chargee_recycle":
                case "cerfa15497_11_qte_chargee_regeneree":
                case "cerfa15497_11_qte_recuperee_totale":
                case "cerfa15497_11_qte_recuperee_traitement":
                case "cerfa15497_11_qte_recuperee_reutilisation":
                    input.IsTextPredictionEnabled = false;
                    input.IsSpellCheckEnabled = false;
                    input.Keyboard = Keyboard.Numeric;
                    input.Behaviors.Add(new NumericValidatorBehavior());
                    break;
                default:
                    input.Keyboard = Keyboard.Chat; 
                    break;
            }

            input.Effects.Add(Effect.Resolve("Evrelor.RoundedEffect"));
            input.Effects.Add(new BottomLineEffect());

            switch(KeyName)
            {
                case "cerfa15497_3_identification":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.Identification), mode: BindingMode.TwoWay, source: Cerfa));

                    if(Cerfa.Identification != null)
                    {
                        input.Text = Cerfa.Identification;
                    }

                    break;

                case "cerfa15497_3_charge":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.Charge), mode: BindingMode.TwoWay, source: Cerfa));
                    // Leaving this entry recomputes Tonnage from the charge and the selected
                    // nature's factor.
                    input.Unfocused += ExtendedEntryCharge_UnFocused;

                    if (Cerfa.Charge != null)
                    {
                        input.Text = Cerfa.Charge;
                    }

                    break;

                case "cerfa15497_3_tonnage":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.Tonnage), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.Tonnage != null)
                    {
                        input.Text = Cerfa.Tonnage;
                    }

                    break;

                case "cerfa15497_4_autre":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.Autre), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.Autre != null)
                    {
                        input.Text = Cerfa.Autre;
                    }

                    break;

                case "cerfa15497_4_commentaire":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.Commentaire), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.Commentaire != null)
                    {
                        input.Text = Cerfa.Commentaire;
                    }

                    break;

                case "cerfa15497_10_fuite1_localisation":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.Fuite1Localisation), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.Fuite1Localisation != null)
                    {
                        input.Text = Cerfa.Fuite1Localisation;
                    }

                    break;

                case "cerfa15497_10_fuite2_localisation":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.Fuite2Localisation), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.Fuite2Localisation != null)
                    {
                        input.Text = Cerfa.Fuite2Localisation;
                    }

                    break;

                case "cerfa15497_10_fuite3_localisation":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.Fuite3Localisation), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.Fuite3Localisation != null)
                    {
                        input.Text = Cerfa.Fuite3Localisation;
                    }

                    break;

                case "cerfa15497_11_qte_chargee_totale":
                    // Editing the total directly recomputes only the GWP total. The three
                    // component quantities are not changed, and the next unfocus of a component
                    // overwrites this total with their sum.
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.TeChargeeTotale),mode:BindingMode.TwoWay, new Xamarin.Forms.Converters.DecimalConverter(), source: Cerfa));
                    input.Unfocused += ExtendedEntry_UnFocused;

                    if (Cerfa.TeChargeeTotale != null)
                    {
                        input.Text = Cerfa.TeChargeeTotale;
                    }
                    break;

                case "cerfa15497_11_qte_chargee_vierge":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.QteChargeeVierge), mode: BindingMode.TwoWay, new Xamarin.Forms.Converters.DecimalConverter(), source: Cerfa));
                    // Each component entry re-sums the three charged quantities when it loses
                    // focus.
                    input.Unfocused += ExtendedEntryQteChargeeVierge_UnFocused;
                                        
                    if (Cerfa.QteChargeeVierge != null)
                    {
                        input.Text = Cerfa.QteChargeeVierge;
                    }
                    break;

                case "cerfa15497_11_qte_chargee_recycle":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.QteChargeeRecyclee), mode: BindingMode.TwoWay, new Xamarin.Forms.Converters.DecimalConverter(), source: Cerfa));
                    input.Unfocused += ExtendedEntryQteChargeeRecyclee_UnFocused;

                    if (Cerfa.QteChargeeRecyclee != null)
                    {
                        input.Text = Cerfa.QteChargeeRecyclee;
                    }
                    break;

                case "cerfa15497_11_qte_chargee_regeneree":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.QteChargeeRegeneree), mode: BindingMode.TwoWay, new Xamarin.Forms.Converters.DecimalConverter(), source: Cerfa));
                    input.Unfocused += ExtendedEntryQteChargeeRegeneree_UnFocused;

                    if (Cerfa.QteChargeeRegeneree != null)
                    {
                        input.Text = Cerfa.QteChargeeRegeneree;
                    }
                    break;

                // No handler here. The treatment and reuse handlers write this total, and the
                // binding shows it. A value typed here stays until one of those entries loses
                // focus.
                case "cerfa15497_11_qte_recuperee_totale":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.QteRecupereeTotale),mode: BindingMode.TwoWay, new Xamarin.Forms.Converters.DecimalConverter(), source: Cerfa));

                    if (Cerfa.QteRecupereeTotale != null)
                    {
                        input.Text = Cerfa.QteRecupereeTotale;
                    }
                    break;
                    
                case "cerfa15497_11_qte_recuperee_traitement":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.QteRecupereeTraitement), mode: BindingMode.TwoWay, new Xamarin.Forms.Converters.DecimalConverter(), source: Cerfa));
                    // Leaving the treatment or reuse entry rewrites QteRecupereeTotale as their
                    // sum.
                    input.Unfocused += ExtendedEntryQteRecupereeTraitement_UnFocused;
                    if (Cerfa.QteRecupereeTraitement != null)
                    {
                        input.Text = Cerfa.QteRecupereeTraitement;
                    }
                    break;

                case "cerfa15497_11_qte_recuperee_reutilisation":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.QteRecupereeReutilisation), mode: BindingMode.TwoWay, new Xamarin.Forms.Converters.DecimalConverter(), source: Cerfa));
                    input.Unfocused += ExtendedEntryQteRecupereeReutilisation_UnFocused;
                    if (Cerfa.QteRecupereeReutilisation != null)
                    {
                        input.Text = Cerfa.QteRecupereeReutilisation;
                    }
                    break;

                case "cerfa15497_11_contenant":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.Contenant), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.Contenant != null)
                    {
                        input.Text = Cerfa.Contenant;
                    }

                    break;

                case "cerfa15497_signature_name":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.SignatureName), mode:BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.SignatureName != null)
                    {
                        input.Text = Cerfa.SignatureName;
                    }
                    break;

                case "cerfa15497_signature_qualite":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.SignatureQualite), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.SignatureQualite != null)
                    {
                        input.Text = Cerfa.SignatureQualite;
                    }

                    break;

                case "cerfa15497_11_denomination_si_changement":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.DenominationSiChangement), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.DenominationSiChangement != null)
                    {
                        input.Text = Cerfa.DenominationSiChangement;
                    }

                    break;

                case "cerfa15497_11_bsff_numero":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.BsffNumero), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.BsffNumero != null)
                    {
                        input.Text = Cerfa.BsffNumero;
                    }

                    break;

                case "cerfa15497_12_adr_rid_140601_denomination_autre":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.AdrRid140601DenominationAutre), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.AdrRid140601DenominationAutre != null)
                    {
                        input.Text = Cerfa.AdrRid140601DenominationAutre;
                    }

                    break;
                case "cerfa15497_12_adr_rid_160504_denomination_autre":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.AdrRid160504DenominationAutre), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.AdrRid160504DenominationAutre != null)
                    {
                        input.Text = Cerfa.AdrRid160504DenominationAutre;
                    }

                    break;

                case "cerfa15497_13_installation_destination":
                    input.SetBinding(Entry.TextProperty, new Binding(nameof(Cerfa.InstallationDestination), mode: BindingMode.TwoWay, source: Cerfa));

                    if (Cerfa.InstallationDestination != null)
                    {
                        input.Text = Cerfa.InstallationDestination;
                    }

                    break;
            }

            mainStackLayout.Children.Add(input);

            Content = mainStackLayout;
        }

        /// <summary>
        /// Reads any value as a number and treats non-zero as true. The return value tells whether
        /// the conversion worked. Example: "3" gives result true and returns true. Null converts to
        /// 0, so result is false and it returns true. "abc" throws, so result is false and it
        /// returns false.
        /// </summary>
        public bool ConvertToBool(object value, out bool result)
        {
            try
            {
                result = Convert.ToInt32(value) != 0;
                return true;
            }
            catch
            {
                result = false;
                return false;
            }
        }

        /// <summary>
        /// Gives the text that stands for the current value of the field chosen by KeyName. Picker
        /// keys map their stored index to an item name, the nature key gives "key : factor", and
        /// text keys return the raw model value, which can be null. An empty key, an unknown key or
        /// any exception gives "".
        /// </summary>
        public string DisplayValue()
        {
            if (string.IsNullOrEmpty(KeyName))
                return "";
            try
            {
                switch (KeyName)
                {
                    case "cerfa15497_6_presence_systeme":                         
                        // An index from 1 up to Count - 1 selects that item. Anything else that
                        // parses, such as "0", "-1" or an index past the end, falls back to item
                        // 0, and so does a null value. Example with 3 items: "2" gives item 2, "5"
                        // gives item 0, "x" makes int.Parse throw, which ends in "". An empty list
                        // also throws on item 0 and gives "".
                        return this.Cerfa.PresenceSysteme != null && int.Parse(this.Cerfa.PresenceSysteme) > 0 && int.Parse(this.Cerfa.PresenceSysteme) < this.Cerfa.ListChoixOuiNon.Count ? this.Cerfa.ListChoixOuiNon[int.Parse(this.Cerfa.PresenceSysteme)].Name : this.Cerfa.ListChoixOuiNon[0].Name;
                    case "cerfa15497_7_qte_fluide":
                        return this.Cerfa.QteFluide != null && int.Parse(this.Cerfa.QteFluide) > 0 && int.Parse(this.Cerfa.QteFluide) < this.Cerfa.ListCerfa15497_7_qte_fluide.Count ? this.Cerfa.ListCerfa15497_7_qte_fluide[int.Parse(this.Cerfa.QteFluide)].Name : this.Cerfa.ListCerfa15497_7_qte_fluide[0].Name;
                    case "cerfa15497_8_equipement":
                        return this.Cerfa.Equipement != null && int.Parse(this.Cerfa.Equipement) > 0 && int.Parse(this.Cerfa.Equipement) < this.Cerfa.ListCerfa15497_8_equipement.Count ? this.Cerfa.ListCerfa15497_8_equipement[int.Parse(this.Cerfa.Equipement)].Name : this.Cerfa.ListCerfa15497_8_equipement[0].Name;
                    case "cerfa15497_10_fuite_yesno":
                        return this.Cerfa.FuiteYesNo != null && int.Parse(this.Cerfa.FuiteYesNo) > 0 && int.Parse(this.Cerfa.FuiteYesNo) < this.Cerfa.ListChoixOuiNon.Count ? this.Cerfa.ListChoixOuiNon[int.Parse(this.Cerfa.FuiteYesNo)].Name : this.Cerfa.ListChoixOuiNon[0].Name;
                    case "cerfa15497_10_fuite1_reparation":
                        return this.Cerfa.Fuite1Reparation != null && int.Parse(this.Cerfa.Fuite1Reparation) > 0 && int.Parse(this.Cerfa.Fuite1Reparation) < this.Cerfa.ListChoixRA.Count ? this.Cerfa.ListChoixRA[int.Parse(this.Cerfa.Fuite1Reparation)].Name : this.Cerfa.ListChoixRA[0].Name;
                    case "cerfa15497_10_fuite2_reparation":
                        return this.Cerfa.Fuite2Reparation != null && int.Parse(this.Cerfa.Fuite2Reparation) > 0 && int.Parse(this.Cerfa.Fuite2Reparation) < this.Cerfa.ListChoixRA.Count ? this.Cerfa.ListChoixRA[int.Parse(this.Cerfa.Fuite2Reparation)].Name : this.Cerfa.ListChoixRA[0].Name;
                    case "cerfa15497_10_fuite3_reparation":
                        return this.Cerfa.Fuite3Reparation != null && int.Parse(this.Cerfa.Fuite3Reparation) > 0 && int.Parse(this.Cerfa.Fuite3Reparation) < this.Cerfa.ListChoixRA.Count ? this.Cerfa.ListChoixRA[int.Parse(this.Cerfa.Fuite3Reparation)].Name : this.Cerfa.ListChoixRA[0].Name;
                    case "cerfa15497_12_adr_rid_140601_denomination":
                        return this.Cerfa.AdrRid140601Denomination != null && int.Parse(this.Cerfa.AdrRid140601Denomination) > 0 && int.Parse(this.Cerfa.AdrRid140601Denomination) < this.Cerfa.ListAdrRid140601Denomination.Count ? this.Cerfa.ListAdrRid140601Denomination[int.Parse(this.Cerfa.AdrRid140601Denomination)].Name : this.Cerfa.ListAdrRid140601Denomination[0].Name;
                    case "cerfa15497_12_adr_rid_160504_denomination":
                        return this.Cerfa.AdrRid160504Denomination != null && int.Parse(this.Cerfa.AdrRid160504Denomination) > 0 && int.Parse(this.Cerfa.AdrRid160504Denomination) < this.Cerfa.ListAdrRid160504Denomination.Count ? this.Cerfa.ListAdrRid160504Denomination[int.Parse(this.Cerfa.AdrRid160504Denomination)].Name : this.Cerfa.ListAdrRid160504Denomination[0].Name;
                    case "cerfa15497_3_nature_r":
                        var cerNatureR = Cerfa.ListCerfa15497_NatureR.Find(cer => cer.KeyName.Equals(Cerfa.NatureR));
                        if (cerNatureR != null)
                        {
                            // Example: NatureR "A" whose item has CerfaValue "1430" gives "A :
                            // 1430". An unmatched or null NatureR gives "".
                            return Cerfa.NatureR + " : " + cerNatureR.CerfaValue;
                        }
                        else
                        {
                            return "";
                        }
                    case "cerfa15497_3_identification":
                        return Cerfa.Identification;
                    case "cerfa15497_3_charge":
                        return Cerfa.Charge;
                    case "cerfa15497_3_tonnage":
                        return Cerfa.Tonnage;
                    case "cerfa15497_4_autre":
                        return Cerfa.Autre;
                    case "cerfa15497_4_commentaire":
                        return Cerfa.Commentaire;
                    case "cerfa15497_10_fuite1_localisation":
                        return Cerfa.Fuite1Localisation;
                    case "cerfa15497_10_fuite2_localisation":
                        return Cerfa.Fuite2Localisation;
                    case "cerfa15497_10_fuite3_localisation":
                        return Cerfa.Fuite3Localisation;
                    case "cerfa15497_11_qte_chargee_totale":
                        return Cerfa.TeChargeeTotale;
                    case "cerfa15497_11_qte_chargee_totale_gwp":
                        return Cerfa.TeChargeeTotaleGwp;
                    case "cerfa15497_11_qte_chargee_vierge":
                        return Cerfa.QteChargeeVierge;
                    case "cerfa15497_11_qte_chargee_recycle":
                        return Cerfa.QteChargeeRecyclee;
                    case "cerfa15497_11_qte_chargee_regeneree":
                        return Cerfa.QteChargeeRegeneree;
                    case "cerfa15497_11_qte_recuperee_totale":
                        return Cerfa.QteRecupereeTotale;
                    case "cerfa15497_11_qte_recuperee_traitement":
                        return Cerfa.QteRecupereeTraitement;
                    case "cerfa15497_11_qte_recuperee_reutilisation":
                        return Cerfa.QteRecupereeReutilisation;
                    case "cerfa15497_11_contenant":
                        return Cerfa.Contenant;
                    case "cerfa15497_signature_name":
                        return Cerfa.SignatureName;
                    case "cerfa15497_signature_qualite":
                        return Cerfa.SignatureQualite;
                    default:
                        return "";
                }
            }
            catch
            {
                return "";
            }
        }

    }
}
