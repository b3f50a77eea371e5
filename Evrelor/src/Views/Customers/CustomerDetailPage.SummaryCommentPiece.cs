using Microsoft.AppCenter.Analytics;
using Evrelor.Services;
using Evrelor.ViewModels;
using Xamarin.Forms;

namespace Evrelor.Views.Customers
{
    /// <summary>
    ///   <para>Page dipslaying customers detail infos.</para>
    /// </summary>
    public partial class CustomerDetailPage : ContentPage
    {
    }
}
