/*
 * Supplies the data for a four-page guide plus a language picker. The constructor builds one Slide
 * per page and fills the picker with two translated language names. It then uses the saved
 * AppLanguage preference to set TranslateExtension's culture and the selected picker entry. The
 * page texts are translated once, in field initializers, and exposed through notifying properties.
 */
using System;
using System.Collections.ObjectModel;

using TinyMVVM;
using Xamarin.Forms.Extensions;


namespace Evrelor.ViewModels.Login
{
	public class GuideViewModel : TinyViewModel
	{
		/// <summary>
		/// The constructor replaces this collection with a freshly built one through the property
		/// setter, so SetProperty raises the change notification.
		/// </summary>
		private ObservableCollection<Slide> listItems = new ObservableCollection<Slide>();
		public ObservableCollection<Slide> ListItems
		{
			get { return listItems; }
			set { SetProperty(ref listItems, value); }
        }

        private ObservableCollection<string> listLanguage = new ObservableCollection<string>();
        public ObservableCollection<string> ListLanguage
        {
            get { return listLanguage; }
            set { SetProperty(ref listLanguage, value); }
        }
        /// <summary>
        /// Holds one of the translated strings in ListLanguage, not a culture code; the constructor
        /// picks the entry by comparing the preference to "en_US".
        /// </summary>
        private string languageSelected = "";
        public string LanguageSelected
        {
            get => languageSelected;
            set => SetProperty(ref languageSelected, value);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these lookups use whatever
        /// culture TranslateExtension had before the constructor assigns CurrentCultureInfo, and
        /// they keep those values until their property setters are called.
        /// </summary>
        private string text_title_slide1 = TranslateExtension.GetValue("text_title_slide1", null);
        private string text_label_slide1 = TranslateExtension.GetValue("text_label_slide1", null);
        private string text_next = TranslateExtension.GetValue("text_next", null);

        private string text_title_slide2 = TranslateExtension.GetValue("text_title_slide2", null);
        private string text_label_slide2 = TranslateExtension.GetValue("text_label_slide2", null);

        private string text_title_slide3 = TranslateExtension.GetValue("text_title_slide3", null);
        private string text_label_slide3 = TranslateExtension.GetValue("text_label_slide3", null);

        private string text_title_slide4 = TranslateExtension.GetValue("text_title_slide4", null);
        private string text_label_slide4 = TranslateExtension.GetValue("text_label_slide4", null);

        private string button_text_start_timer = TranslateExtension.GetValue("button_text_start_timer", null);

        public string Text_title_slide1
        {
            get => text_title_slide1;
            set => SetProperty(ref text_title_slide1, value);
        }
        public string Text_label_slide1
        {
            get => text_label_slide1;
            set => SetProperty(ref text_label_slide1, value);
        }
        public string Text_next
        {
            get => text_next;
            set => SetProperty(ref text_next, value);
        }
        public string Text_title_slide2
        {
            get => text_title_slide2;
            set => SetProperty(ref text_title_slide2, value);
        }
        public string Text_label_slide2
        {
            get => text_label_slide2;
            set => SetProperty(ref text_label_slide2, value);
        }
        public string Text_title_slide3
        {
            get => text_title_slide3;
            set => SetProperty(ref text_title_slide3, value);
        }
      
        public string Text_label_slide3
        {
            get => text_label_slide3;
            set => SetProperty(ref text_label_slide3, value);
        }
        public string Text_title_slide4
        {
            get => text_title_slide4;
            set => SetProperty(ref text_title_slide4, value);
        }
        public string Text_label_slide4
        {
            get => text_label_slide4;
            set => SetProperty(ref text_label_slide4, value);
        }
        public string Button_text_start_timer
        {
            get => button_text_start_timer;
            set => SetProperty(ref button_text_start_timer, value);
        }
        public GuideViewModel()
		{
			// Each slide sets exactly one of the four flags, in slide order: position 0 has only
			// IsSlide1 true, and position 3 has only IsSlide4 true.
			ObservableCollection<Slide> slide = new ObservableCollection<Slide>();
			slide.Add(new Slide(true, false, false, false));
			slide.Add(new Slide(false, true, false, false));
			slide.Add(new Slide(false, false, true, false));
			slide.Add(new Slide(false, false, false, true));
			ListItems = slide;

            // Index 0 holds the entry for "en_US" and index 1 the entry for "fr_FR"; the
            // LanguageSelected assignment below depends on that order and on both entries being
            // present.
            ListLanguage.Add(TranslateExtension.GetValue("en_US", null));
            ListLanguage.Add(TranslateExtension.GetValue("fr_FR", null));


            // An unset preference returns "", and every value other than "en_US", including "",
            // falls to fr-FR. For example, "en_US" gives culture en-US and ListLanguage[0], while
            // "" gives fr-FR and ListLanguage[1].
            String spref = Xamarin.Essentials.Preferences.Get("AppLanguage", "");
            System.Globalization.CultureInfo selectedCultureInfo;
            if (spref == "en_US")
            {
                selectedCultureInfo = new System.Globalization.CultureInfo("en-US");
            }
            else
            {
                selectedCultureInfo = new System.Globalization.CultureInfo("fr-FR");
                // Represents CultureInfo in fr-FR to translate with correct language
            }
            // Sets the shared culture for later TranslateExtension lookups; the two language names
            // above were already translated under the previous culture.
            TranslateExtension.CurrentCultureInfo = selectedCultureInfo;
            LanguageSelected = spref == "en_US" ? ListLanguage[0] : ListLanguage[1];
		}
	}

	/// <summary>
	/// Holds the position flags for one guide page; the constructor's four arguments map in order
	/// to IsSlide1 through IsSlide4.
	/// </summary>
	public class Slide
	{
        public bool IsSlide1 { get; set; }
        public bool IsSlide2 { get; set; }
        public bool IsSlide3 { get; set; }
        public bool IsSlide4 { get; set; }
        public Slide(bool isSlide1, bool isSlide2, bool isSlide3, bool isSlide4)
		{
			IsSlide1 = isSlide1;
			IsSlide2 = isSlide2;
			IsSlide3 = isSlide3;
			IsSlide4 = isSlide4;
		}
	}


}
