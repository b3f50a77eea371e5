/*
 * A four-slide login guide: a Next button steps the collection view forward, a picker switches the
 * app between English and French and refreshes the slide texts, and another button swaps the app's
 * main page for the workspace URL step.
 */
using System;
using System.Globalization;
using Evrelor.ViewModels.Login;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GuidePage : ContentPage
    {
        public GuidePage()
        {
            InitializeComponent();
        }

        void NextLoginPageBtn_Clicked(System.Object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // Assigning MainPage replaces the root page outright rather than pushing onto it.
            Xamarin.Forms.Application.Current.MainPage = ViewModelResolver.ResolveViewModel<WorkspaceURLViewModel>();

            (sender as View).IsEnabled = true;
        }

        void NextBtn_Clicked(System.Object sender, System.EventArgs e)
        {
            (sender as View).IsEnabled = false;
            // Only positions 0 to 2 advance; position 3, the fourth slide, stays put.
            if(collectionV.Position>=0 && collectionV.Position<3)
            {
                collectionV.Position = collectionV.Position + 1;
            }
            (sender as View).IsEnabled = true;
        }

        void picker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            int index = (sender as Picker).SelectedIndex;
            // Index 0 stores "en_US"; any other index, including -1 when nothing is selected,
            // stores "fr_FR".
            Preferences.Set("AppLanguage", (index == 0) ? "en_US" : "fr_FR");
            // The culture name uses a hyphen, unlike the underscore form saved in the preference.
            CultureInfo cultureinfo = (index == 0) ? new CultureInfo("en-US") : new CultureInfo("fr-FR");
            TranslateExtension.CurrentCultureInfo = cultureinfo;
            // The cast throws if BindingContext is not a GuideViewModel.
            GuideViewModel viewModel = (GuideViewModel)this.BindingContext;
            // Each bound string is fetched again under the new culture so the slides show the
            // chosen language.
            viewModel.Text_title_slide1 = TranslateExtension.GetValue("text_title_slide1");
            viewModel.Text_label_slide1 = TranslateExtension.GetValue("text_label_slide1");
            viewModel.Text_next = TranslateExtension.GetValue("text_next");
            viewModel.Text_title_slide2 = TranslateExtension.GetValue("text_title_slide2");
            viewModel.Text_label_slide2 = TranslateExtension.GetValue("text_label_slide2");
            viewModel.Text_title_slide3 = TranslateExtension.GetValue("text_title_slide3");
            viewModel.Text_label_slide3 = TranslateExtension.GetValue("text_label_slide3");
            viewModel.Text_title_slide4 = TranslateExtension.GetValue("text_title_slide4");
            viewModel.Text_label_slide4 = TranslateExtension.GetValue("text_label_slide4");
            viewModel.Button_text_start_timer = TranslateExtension.GetValue("button_text_start_timer");
        }
    }
}
