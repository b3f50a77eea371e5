/*
 * Xamarin.Forms resource dictionary whose entries are declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme : ResourceDictionary
	{

        public DarkTheme()
        {
            // Loads the XAML-declared entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
