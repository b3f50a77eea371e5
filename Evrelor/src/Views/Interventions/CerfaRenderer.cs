/*
 * Builds the on-screen input for one form field each time a new Cerfa15497 object is bound to the
 * view. Setting Cerfa triggers the property-changed callback, which checks FieldType and calls one
 * of four builders: a picker, a picker paired with a read-only value box, a read-only text box, or
 * an editable text box by default. Each builder replaces Content entirely and binds its controls
 * to the field's CerfaValue. A picker selection writes back into the field and flags it for sync.
 * For certain keys, a selection or leaving an entry also broadcasts a CERFA_CHANGED message
 * through MessagingCenter. The valueEntry field is shared state: RenderNatureR creates it and the
 * picker handler updates it.
 */
using Evrelor.Constants;
using Evrelor.Effects;
using Evrelor.Helpers;
using Evrelor.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Controls;

namespace Evrelor.Views.Interventions
{
    /// <summary>
    /// Used to render a cerfa field
    /// </summary>
    public class CerfaRenderer : ContentView
    {
        /// <summary>
        /// Registered TwoWay with a null default. The callback casts the bindable back to
        /// CerfaRenderer and rebuilds the view, so each new field object assigned here replaces the
        /// rendered controls. As usual for bindable properties, assigning the same instance again
        /// does not raise the callback.
        /// </summary>
        public static readonly BindableProperty CerfaProperty =
            BindableProperty.Create(nameof(Cerfa), typeof(Cerfa15497), typeof(CerfaRenderer), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) =>
                {
                    ((CerfaRenderer)b).OnCerfaChanged(b, o, n);
                });

        /// <summary>
        /// Bindable property to add validation control and other things
        /// </summary>
        public Cerfa15497 Cerfa
        {
            get { return (Cerfa15497)GetValue(CerfaProperty); }
            set { SetValue(CerfaProperty, value); }
        }

        /// <summary>
        /// Assigned only inside RenderNatureR. Input_SelectedIndexChanged writes its Text for the
        /// nature_r key, so that path relies on RenderNatureR having built this box first.
        /// </summary>
        ExtendedEntry valueEntry;
        /// <summary>
        /// CerfaRenderer constructor to set view
        /// </summary>
        public CerfaRenderer()
        {
            // View will be rendered from OnCerfaChanged method
        }

        /// <summary>
        /// Ignores the old and new arguments and reads Cerfa directly. A null value builds nothing
        /// and leaves the previous Content on screen.
        /// </summary>
        void OnCerfaChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Checking whether formValue is null or not.
            if (Cerfa != null)
            {
                // Calling method to render CeraRenderer based on input field type
                RenderView();
            }

        }

        void RenderView()
        {
            // Any exception thrown while building is written to the device log with its stack
            // trace and then swallowed. The control keeps whatever Content it had before the
            // failed build, or none.
            try
            {
                // switch on element Field Type
                switch (Cerfa.FieldType)
                {
                    // FieldType is a numeric code: 1 gives a plain picker, 2 the nature picker
                    // with its GWP box, 3 the read-only total. Any other value, including 0, falls
                    // through to the editable entry.
                    case 1://"Picker":

                            RenderPicker();
                        
                        break;

                    case 2://"NatureR":
                        RenderNatureR();
                        break;

                    case 3://"ChargeeTotaleGWP":
                        RenderChargeeTotaleGwpEntry();
                        break;

                    default: //Entry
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
        /// Shared by the pickers from both RenderPicker and RenderNatureR. It ignores index -1,
        /// which the picker reports when nothing is selected, so clearing a selection does not
        /// overwrite the stored value.
        /// </summary>
        void Input_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker != null)
            {
                if (picker.SelectedIndex >= 0)
                {
                    // For the nature key, CerfaValue receives the selected item's KeyName,
                    // matching how RenderNatureR preselects by KeyName. The neighbouring box shows
                    // that item's own CerfaValue. The message lets other listeners react to the
                    // new fluid.
                    if (Cerfa.KeyName == CerfaKey.cerfa15497_3_nature_r)
                    {
                        Cerfa15497NatureR cerfaNatureR = (Cerfa15497NatureR)picker.SelectedItem;
                        if (cerfaNatureR != null)
                        {
                            Cerfa.CerfaValue = cerfaNatureR.KeyName;
                            valueEntry.Text = cerfaNatureR.CerfaValue;
                            MessagingCenter.Send(this, MessageKey.CERFA_CHANGED, Cerfa);
                        }
                    }
                    else
                    {
                        // Other pickers store the zero-based position as text, so choosing the
                        // third entry stores "2" rather than the item's Name. RenderPicker
                        // preselects by comparing Name with DisplayValue, not by this index.
                        Cerfa.CerfaValue = picker.SelectedIndex.ToString();
                    }
                    

                    // Set for every valid selection, whichever branch ran above.
                    Cerfa.IsToSync = true;
                }
                
            }

        }

        /// <summary>
        /// Lays out a title label above an ExtendedPicker. Items are shown through their Name
        /// property, and DisplayValue is used as the picker's title text.
        /// </summary>
        void RenderPicker()
        {
            Models.Cerfa15497 dynamicField = Cerfa;
            StackLayout dynamicStackLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };

            Label LabelContext = new Label
            {
                FontSize = 14,
                Text = dynamicField.Title,
                TextColor = Color.Black,
            };
            dynamicStackLayout.Children.Add(LabelContext);
            ExtendedPicker entryInput = new ExtendedPicker
            {
                
                Margin = new Thickness(0, 4, 0, 0),
                Title = dynamicField.DisplayValue,
                BorderColor = Color.FromHex("#c6c6c6"),
                TitleColor = Color.FromHex("#c6c6c6"),
                FontSize = 16,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                TextColor = Color.FromHex("#233e77"),
                ItemDisplayBinding = new Binding("Name"),
                BackgroundColor = Color.White,
            };
            // Effect.Resolve looks the effect up by its registered group and export name.
            entryInput.Effects.Add(Effect.Resolve("Evrelor.RoundedEffect"));

            #region SET LIST SOURCE & PRESELECT
            // Each key binds ItemsSource to a different list property on the field object. Yes/no
            // questions share ListChoixOuiNon. Preselection only runs when CerfaValue is non-null,
            // and it picks the item whose Name exactly equals DisplayValue. A key not listed here
            // leaves the picker with no items.
            switch (dynamicField.KeyName)
            {
                case CerfaKey.cerfa15497_4_nature:
                    entryInput.SetBinding(Picker.ItemsSourceProperty, new Binding("ListCerfa15497_4_nature", BindingMode.TwoWay, source: dynamicField));
                    if (dynamicField.CerfaValue != null)
                    {
                        // Find returns null when no Name matches. The selection is then left empty
                        // and the title text is shown instead.
                        var selected = dynamicField.ListCerfa15497_4_nature.Find(cer => cer.Name.Equals(dynamicField.DisplayValue));

                        if (selected != null)
                            entryInput.SelectedItem = selected;
                        
                    }
                    break;

                case CerfaKey.cerfa15497_6_presence_systeme:
                    entryInput.SetBinding(Picker.ItemsSourceProperty, new Binding("ListChoixOuiNon", BindingMode.TwoWay, source: dynamicField));
                    if (dynamicField.CerfaValue != null)
                    {
                        var selected = dynamicField.ListChoixOuiNon.Find(cer => cer.Name.Equals(dynamicField.DisplayValue));

                        if (selected != null)
                            entryInput.SelectedItem = selected;
                        
                    }
                    break;

                case CerfaKey.cerfa15497_7_qte_fluide:
                    entryInput.SetBinding(Picker.ItemsSourceProperty, new Binding("ListCerfa15497_7_qte_fluide", BindingMode.TwoWay, source: dynamicField));
                    if (dynamicField.CerfaValue != null)
                    {
                        var selected = dynamicField.ListCerfa15497_7_qte_fluide.Find(cer => cer.Name.Equals(dynamicField.DisplayValue));

                        if (selected != null)
                            entryInput.SelectedItem = selected;
                        
                    }
                    break;

                case CerfaKey.cerfa15497_8_equipement:
                    entryInput.SetBinding(Picker.ItemsSourceProperty, new Binding("ListCerfa15497_8_equipement", BindingMode.TwoWay, source: dynamicField));
                    if (dynamicField.CerfaValue != null)
                    {
                        var selected = dynamicField.ListCerfa15497_8_equipement.Find(cer => cer.Name.Equals(dynamicField.DisplayValue));

                        if (selected != null)
                            entryInput.SelectedItem = selected;
                    }
                    break;

                case CerfaKey.cerfa15497_10_fuite_yesno:
                    entryInput.SetBinding(Picker.ItemsSourceProperty, new Binding("ListChoixOuiNon", BindingMode.TwoWay, source: dynamicField));
                    if (dynamicField.CerfaValue != null)
                    {
                        var selected = dynamicField.ListChoixOuiNon.Find(cer => cer.Name.Equals(dynamicField.DisplayValue));

                        if (selected != null)
                            entryInput.SelectedItem = selected;
                    }
                    break;

                // The three repair questions share one choice list, so they show the same options.
                case CerfaKey.cerfa15497_10_fuite1_reparation:
                case CerfaKey.cerfa15497_10_fuite2_reparation:
                case CerfaKey.cerfa15497_10_fuite3_reparation:
                    entryInput.SetBinding(Picker.ItemsSourceProperty, new Binding("ListChoixRA", BindingMode.TwoWay, source: dynamicField));
                    if (dynamicField.CerfaValue != null)
                    {
                        var selected = dynamicField.ListChoixRA.Find(cer => cer.Name.Equals(dynamicField.DisplayValue));

                        if (selected != null)
                            entryInput.SelectedItem = selected;
                    }
                    break;

                case CerfaKey.cerfa1301_nature_locaux_1:
                    entryInput.SetBinding(Picker.ItemsSourceProperty, new Binding("ListCerfa1301_nature_locaux_1", BindingMode.TwoWay, source: dynamicField));
                    if (dynamicField.CerfaValue != null)
                    {
                        var selected = dynamicField.ListCerfa1301_nature_locaux_1.Find(cer => cer.Name.Equals(dynamicField.DisplayValue));

                        if (selected != null)
                            entryInput.SelectedItem = selected;
                    }

                    break;

                case CerfaKey.cerfa1301_nature_locaux_2:
                    entryInput.SetBinding(Picker.ItemsSourceProperty, new Binding("ListCerfa1301_nature_locaux_2", BindingMode.TwoWay, source: dynamicField));
                    if (dynamicField.CerfaValue != null)
                    {
                        var selected = dynamicField.ListCerfa1301_nature_locaux_2.Find(cer => cer.Name.Equals(dynamicField.DisplayValue));

                        if (selected != null)
                            entryInput.SelectedItem = selected;
                    }

                    break;

                case CerfaKey.cerfa1301_nature_locaux_qualite:
                    entryInput.SetBinding(Picker.ItemsSourceProperty, new Binding("ListCerfa1301_nature_locaux_qualite", BindingMode.TwoWay, source: dynamicField));

                    if (dynamicField.CerfaValue != null)
                    {
                        var selected = dynamicField.ListCerfa1301_nature_locaux_qualite.Find(cer => cer.Name.Equals(dynamicField.DisplayValue));

                        if (selected != null)
                            entryInput.SelectedItem = selected;
                    }
                    break;

                default:
                    
                    break;
            }
            #endregion SET LIST SOURCE & PRESELECT
            // Subscribed only after preselection. That way, setting SelectedItem during the build
            // does not write back into CerfaValue or mark the field for sync.
            entryInput.SelectedIndexChanged += Input_SelectedIndexChanged;

            dynamicStackLayout.Children.Add(entryInput);
            Content = dynamicStackLayout;
        }

        /// <summary>
        /// Places two columns side by side: the nature picker on the left and a read-only GWP box
        /// on the right. Unlike RenderPicker, items are displayed and matched by KeyName, and the
        /// picker title is the raw CerfaValue.
        /// </summary>
        void RenderNatureR()
        {
            Models.Cerfa15497 dynamicField = Cerfa;

            StackLayout dynamicStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 8 };
            #region PICKER
            StackLayout dynamicStackPicker = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
            Label LabelContext = new Label
            {
                FontSize = 14,
                Text = dynamicField.Title,
                TextColor = Color.Black,
            };
            
            dynamicStackPicker.Children.Add(LabelContext);
            ExtendedPicker entryInput = new ExtendedPicker
            {
                Margin = new Thickness(0, 4, 0, 0),
                Title = dynamicField.CerfaValue,
                BorderColor = Color.FromHex("#c6c6c6"),
                TitleColor = Color.FromHex("#c6c6c6"),
                FontSize = 16,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                TextColor = Color.FromHex("#233e77"),
                ItemDisplayBinding = new Binding("KeyName"),
                BackgroundColor = Color.White,
            };
            entryInput.Effects.Add(Effect.Resolve("Evrelor.RoundedEffect"));



            #region SET LIST SOURCE & PRESELECT
            // Only the nature_r key gets an item list here. Any other key reaching this builder
            // shows an empty picker, although the GWP lookup below still runs.
            switch (dynamicField.KeyName)
            {
                case CerfaKey.cerfa15497_3_nature_r:
                    entryInput.SetBinding(Picker.ItemsSourceProperty, new Binding("ListCerfa15497_NatureR", BindingMode.TwoWay, source: dynamicField));
                    if (dynamicField.CerfaValue != null)
                    {
                        // The match is on KeyName against CerfaValue, because the selection
                        // handler stores the chosen KeyName in CerfaValue.
                        var selected = dynamicField.ListCerfa15497_NatureR.Find(cer => cer.KeyName.Equals(dynamicField.CerfaValue));

                        if (selected != null)
                            entryInput.SelectedItem = selected;
                    }
                    break;

                
                default:
                    
                    break;
            }
            #endregion SET LIST SOURCE & PRESELECT
            // Subscribed after preselection so the initial SelectedItem assignment does not raise
            // a change message or set IsToSync.
            entryInput.SelectedIndexChanged += Input_SelectedIndexChanged;

            dynamicStackPicker.Children.Add(entryInput);
            #endregion PICKER

            StackLayout dynamicStackGWP = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
            Label gwpLabelContext = new Label
            {
                FontSize = 14,
                Text = "GWP du fluide",
                TextColor = Color.Black,
            };
            dynamicStackGWP.Children.Add(gwpLabelContext);

            // Kept in the field so later picker selections can update the displayed GWP. It is
            // read-only and grey, so the user cannot type into it.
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

            // Repeats the lookup done for the picker to find the item whose GWP should be shown.
            // If CerfaValue is null or matches no KeyName, the box starts empty.
            if (dynamicField.CerfaValue != null)
            {
                var selected = dynamicField.ListCerfa15497_NatureR.Find(cer => cer.KeyName.Equals(dynamicField.CerfaValue));

                if (selected != null)
                {
                    // OneWay from the selected nature item's own CerfaValue. The box therefore
                    // follows that item's value, not the field's stored KeyName.
                    valueEntry.SetBinding(Entry.TextProperty, new Binding("CerfaValue", BindingMode.OneWay, source: selected));
                    valueEntry.Text = selected.CerfaValue;
                }
                    
            }
            dynamicStackGWP.Children.Add(valueEntry);

            dynamicStackLayout.Children.Add(dynamicStackPicker);
            dynamicStackLayout.Children.Add(dynamicStackGWP);

            Content = dynamicStackLayout;
        }

        /// <summary>
        /// Shows the field's CerfaValue in a grey read-only box with a title label above it. The
        /// user can only see the value through the TwoWay binding, not edit it here.
        /// </summary>
        void RenderChargeeTotaleGwpEntry()
        {
            Models.Cerfa15497 dynamicField = Cerfa;
            StackLayout dynamicStackLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };

            Label LabelContext = new Label
            {
                FontSize = 14,
                Text = dynamicField.Title,
                TextColor = Color.Black,
            };
            dynamicStackLayout.Children.Add(LabelContext);
            ExtendedEntry entryInput = new ExtendedEntry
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
                Keyboard = Keyboard.Chat,
            };

            entryInput.Effects.Add(Effect.Resolve("Evrelor.RoundedEffect"));
            entryInput.Effects.Add(new BottomLineEffect());

            // The binding source is the field object itself. Any change to its CerfaValue is
            // reflected in the box.
            entryInput.SetBinding(Entry.TextProperty, new Binding("CerfaValue", BindingMode.TwoWay, source: dynamicField));
            entryInput.Effects.Add(new BottomLineEffect());
            // When the value is non-null, it is written to Text explicitly after the binding is
            // set, so the box shows the stored value when first rendered.
            if (dynamicField.CerfaValue != null)
            {
                entryInput.Text = dynamicField.CerfaValue;
            }
            dynamicStackLayout.Children.Add(entryInput);

            Content = dynamicStackLayout;
        }

        /// <summary>
        /// Builds an editable bordered entry with a title label above it. The entry is bound TwoWay
        /// to CerfaValue, so typed text goes straight back into the field object.
        /// </summary>
        void RenderEntry()
        {
            Models.Cerfa15497 dynamicField = Cerfa;
            StackLayout dynamicStackLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
            Label LabelContext = new Label
            {
                
                FontSize = 14,
                Text = dynamicField.Title,
                TextColor = Color.Black,
            };
            dynamicStackLayout.Children.Add(LabelContext);
            BorderEntry entryInput = new BorderEntry
            {
                Margin = new Thickness(0, 4, 0, 0),
                FontSize = 16,
                CornerRadius=5,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                HorizontalOptions=LayoutOptions.FillAndExpand,
                BorderColor = Color.FromHex("#c6c6c6"),
                BackgroundColor = Color.White,
                TextColor = Color.FromHex("#233e77"),
                PlaceholderColor=Color.FromHex("#c6c6c6"),
                Keyboard = Keyboard.Chat,
            };

            // Quantity fields get a numeric keyboard. The initializer's Chat keyboard is set again
            // for every other key.
            switch (dynamicField.KeyName)
            {
                case CerfaKey.cerfa15497_11_qte_chargee_vierge:
                case CerfaKey.cerfa15497_11_qte_chargee_recycle:
                case CerfaKey.cerfa15497_11_qte_chargee_regeneree:
                case CerfaKey.cerfa15497_11_qte_recuperee_totale:
                case CerfaKey.cerfa15497_11_qte_recuperee_traitement:
                case CerfaKey.cerfa15497_11_qte_recuperee_reutilisation:
                    entryInput.Keyboard = Keyboard.Numeric;
                    break;

                // Only the total charged quantity also listens for losing focus, so that leaving
                // it broadcasts the field change.
                case CerfaKey.cerfa15497_11_qte_chargee_totale:
                    entryInput.Unfocused += ExtendedEntry_UnFocused;
                    entryInput.Keyboard = Keyboard.Numeric;
                    break;

                default:
                    entryInput.Keyboard = Keyboard.Chat;
                    break;
            }

            entryInput.Effects.Add(Effect.Resolve("Evrelor.RoundedEffect"));

            // TwoWay means each edit updates the field's CerfaValue as the user types, not only
            // when focus is lost.
            entryInput.SetBinding(Entry.TextProperty, new Binding("CerfaValue", BindingMode.TwoWay, source: dynamicField));
            entryInput.Effects.Add(new BottomLineEffect());
            if (dynamicField.CerfaValue != null)
            {
                entryInput.Text = dynamicField.CerfaValue;
            }
            dynamicStackLayout.Children.Add(entryInput);

            Content = dynamicStackLayout;
        }

        /// <summary>
        /// Runs when the total-quantity entry loses focus. A null Text is stored as an empty
        /// string, so listeners never receive a null CerfaValue from this path. The message is sent
        /// even when sender is null or the key differs.
        /// </summary>
        private void ExtendedEntry_UnFocused(object sender, FocusEventArgs e)
        {
            if (sender != null)
            {
                
                if (Cerfa.KeyName == CerfaKey.cerfa15497_11_qte_chargee_totale)
                {
                    string qteChargee = ((Entry)sender).Text ?? "";
                    Cerfa.CerfaValue = qteChargee;
                }
            }
            MessagingCenter.Send(this, MessageKey.CERFA_CHANGED, Cerfa);
        }

        /// <summary>
        /// Try-style conversion: the method returns false only when Convert.ToInt32 throws. A null
        /// value converts to 0 and gives result false with a return of true. The string "1" gives
        /// true, and the string "abc" fails. A double such as 2.5 is rounded to 2, so result is
        /// true.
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
                result = default(bool);
                return false;
            }
        }
    }
}
