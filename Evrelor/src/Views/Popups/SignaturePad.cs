using System;
using System.IO;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Popups
{
    /// <summary>
    /// The page to sign on: the pad, its clear button and a legend. Save gives the signature's
    /// picture to the page that opened it (ContentSaved, with this page as sender) and goes back;
    /// with nothing drawn it does nothing.
    /// </summary>
    public class SignaturePad : ContentPage
    {
        readonly SignaturePadView pad = new SignaturePadView { HeightRequest = 250, StrokeWidth = 3, StrokeColor = Color.Black, BackgroundColor = Color.White };

        readonly Entry legend = new Entry { Placeholder = "label_text_legend_2".GetValue(), FontSize = 16 };

        public event EventHandler<Stream> ContentSaved;

        public string Legend => legend.Text;

        public SignaturePad()
        {
            Title = "page_title_signature".GetValue();
            var caption = new Label { Text = "signature_pad_caption_text".GetValue(), FontSize = 14, TextColor = Color.Gray };
            var clear = new Button { Text = "signature_pad_clear_text".GetValue() };
            clear.Clicked += (s, e) => pad.Clear();
            var save = new Button { Text = "button_text_save".GetValue(), BackgroundColor = Color.FromHex("#233E77"), TextColor = Color.White };
            save.Clicked += Save;
            Content = new StackLayout
            {
                Padding = new Thickness(16),
                Children = { pad, caption, clear, legend, save }
            };
        }

        async void Save(object sender, EventArgs e)
        {
            var image = await pad.GetImageStreamAsync(SignatureImageFormat.Png);
            if (image == null)
            {
                return;
            }
            ContentSaved?.Invoke(this, image);
            await Navigation.PopAsync();
        }
    }
}
