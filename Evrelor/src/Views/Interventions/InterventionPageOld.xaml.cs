/*
 * Loads the page from its XAML and then gives the customer signature control the same stroke width
 * and colour as InterventionPage does; the constructor is the page's only code-behind logic.
 */
using Plugin.Connectivity;
using Plugin.Messaging;
using Xamarin.Forms;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.SfPdfViewer.XForms;
using SignaturePad.Forms;
using System.Xml.Serialization;
using FFImageLoading;
using ZXing;
using Evrelor.Sync.DalLike;

using Rg.Plugins.Popup.Extensions;
using Evrelor.ViewModels.Interventions;
using Evrelor.Entities;
using Xamarin.Forms.Maps;
using Evrelor.Views.Products;
using System.IO.Compression;
using Evrelor.Library;
using Evrelor.Views.Projects;
using Evrelor.Views.Media;
using Evrelor.Views.Modals;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionPageOld : ContentPage
    {
        public InterventionPageOld()
        {
            // This runs before the stroke settings because it creates the signatureCustomer field
            // from the markup, and setting properties on that field earlier would fail on null.
            InitializeComponent();

            // Configure SignaturePad
            signatureCustomer.StrokeWidth = 6;
            signatureCustomer.StrokeColor = Color.FromHex("#fa9c1e");
        }
    }
}
