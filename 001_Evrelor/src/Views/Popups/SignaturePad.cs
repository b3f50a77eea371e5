using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using SignaturePadView = global::SignaturePad.Forms.SignaturePadView;
using SignatureImageFormat = global::SignaturePad.Forms.SignatureImageFormat;

namespace Evrelor.Views.Popups
{
    /// <summary>
    /// A page to sign on, with a legend. Save hands the signature (a picture, null when nothing is
    /// drawn) to ContentSaved, with this page as sender for its Legend, and closes the page;
    /// Cancel closes it.
    /// </summary>
    public class SignaturePad : ContentPage
    {
        readonly SignaturePadView pad;
        readonly Entry legendEntry;

        public event EventHandler<Stream> ContentSaved;

        public string Legend => legendEntry.Text;

        public SignaturePad()
        {
            Title = "label_text_signature".GetValue();
            pad = new SignaturePadView
            {
                BackgroundColor = Color.White,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StrokeColor = Color.Black,
                StrokeWidth = 3
            };
            legendEntry = new Entry { FontSize = 14, Placeholder = "label_text_legend_2".GetValue() };
            var cancelButton = new Button { Text = "label_text_cancel".GetValue(), HorizontalOptions = LayoutOptions.FillAndExpand };
            cancelButton.Clicked += async (sender, e) => await Navigation.PopAsync();
            var saveButton = new Button { Text = "button_text_save".GetValue(), HorizontalOptions = LayoutOptions.FillAndExpand };
            saveButton.Clicked += Save_Clicked;
            Content = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.WhiteSmoke,
                Children =
                {
                    new Frame { Padding = 0, BorderColor = Color.Gray, HasShadow = false, Content = pad },
                    legendEntry,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancelButton, saveButton } }
                }
            };
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            var content = await pad.GetImageStreamAsync(SignatureImageFormat.Png);
            ContentSaved?.Invoke(this, content);
            await Navigation.PopAsync();
        }
    }
}
