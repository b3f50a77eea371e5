/*
 * Builds the address detail page: loads its XAML, then runs Init, reporting any exception to
 * Util.SendError instead of letting it escape the constructor.
 */
using System;
using Evrelor.Model;
using Evrelor.Services;
using Evrelor.Singleton;
using Evrelor.Translate;
using TinyMVVM;
using TinyMVVM.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Addresses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressDetailPage : ContentPage
    {
        public AddressDetailPage()
        {
            // This call sits outside the try, so a XAML loading failure still throws from the
            // constructor.
            InitializeComponent();

            try
            {
                Init();
            }
            catch (Exception e)
            {
                Util.SendError(e);
            }
        }
    }
}
