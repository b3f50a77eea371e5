/*
 * Builds a form page whose section and list templates are assigned in code after the XAML loads,
 * and asks for confirmation before leaving it. The custom back action and the back-button override
 * show the same yes/no warning, and each pops the page only when the user answers yes.
 */
using System;
using System.Timers;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Plugin.Connectivity;
using Plugin.LocalNotification;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Messaging;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewIssuePage : ExtendContentPage
    {
        public NewIssuePage()
        {
            // This must run first, because the named elements used below stay null until the XAML
            // has been loaded.
            InitializeComponent();

            // The sections' templates are methods of the page, which XAML cannot call.
            TypeOfActivityV.HeaderTemplate = CreateTypeOfActivityHeaderTemplate();
            TypeOfActivityV.ContentTemplate = new DataTemplate(CreateFilialePickerTemplate);
            // The header template object receives this page through parentValues, and its
            // LoadDataTemplate method is passed as the template's factory.
            EquipmentV.HeaderTemplate = new DataTemplate(new EquipmentHeaderTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            EquipmentV.ContentTemplate = new DataTemplate(CreateEquipmentSection);
            UnitesLayout.ItemTemplate = CreateUniteTemplate();
            MediaLayout.ItemTemplate = CreateMediaItemTemplate();

            if (EnableBackButtonOverride)
            {
                // The handler is assigned only when the override is enabled, and it asks the same
                // question as OnBackButtonPressed.
                CustomBackButtonAction = async () =>
                {
                    var answer = await DisplayAlert(
                        TranslateExtension.GetValue("message_title_warning", null),
                        TranslateExtension.GetValue("confirm_leave_edit_without_save", null),
                        TranslateExtension.GetValue("yes", null),
                        TranslateExtension.GetValue("no", null));
                    if (answer)
                        await Navigation.PopAsync();
                };
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // DisplayAlert has to be awaited, but this override must return synchronously, so the
            // dialog runs as a queued main-thread task.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert(
                    TranslateExtension.GetValue("message_title_warning", null),
                    TranslateExtension.GetValue("confirm_leave_edit_without_save", null),
                    TranslateExtension.GetValue("yes", null),
                    TranslateExtension.GetValue("no", null));
                if (answer)
                    await Navigation.PopAsync();
            });

            // Returning true always cancels the default back navigation, so the page is popped
            // only from the dialog callback, after a yes.
            return true;
        }
    }
}
