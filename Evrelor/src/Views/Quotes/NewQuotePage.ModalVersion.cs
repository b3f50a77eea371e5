using Evrelor.ViewModels.Quotes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Quotes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewQuotePage : Xamarin.Forms.Controls.ExtendContentPage
	{
		public NewQuotePage()
		{
			InitializeComponent ();

            #if __IOS__
                        Animated = true;
            #endif
                        Title = "Nouveau Devis";
		}

        public async void ClosePage(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync(true);
        }

        public void EditProduct(object sender, ItemTappedEventArgs e)
        {
            ((NewQuoteViewModel)BindingContext).EditRowCommand.Execute(e.Item);
        }
    }
}
