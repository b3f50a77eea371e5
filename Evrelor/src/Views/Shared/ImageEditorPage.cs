using System;
using System.IO;
using System.Linq;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Shared
{
    /// <summary>
    /// The image editor on a picture's file. Save gives the edited picture (a PNG) to the page that
    /// opened it (ContentSaved) and goes back; with nothing drawn, or going back, the picture stays
    /// as it was.
    /// </summary>
    public class ImageEditorPage : ContentPage
    {
        readonly SfImageEditor editor = new SfImageEditor { WidthRequest = 300, HeightRequest = 300, BackgroundColor = Color.White };

        public event EventHandler<Stream> ContentSaved;

        public ImageEditorPage(string file)
        {
            editor.Source = ImageSource.FromFile(file);
            var save = new Button { Text = "button_text_save".GetValue(), BackgroundColor = Color.FromHex("#233E77"), TextColor = Color.White };
            save.Clicked += Save;
            Content = new StackLayout
            {
                Padding = new Thickness(16),
                Children = { editor, save }
            };
        }

        async void Save(object sender, EventArgs e)
        {
            if (editor.Strokes.Any())
            {
                ContentSaved?.Invoke(this, editor.Save());
            }
            await Navigation.PopAsync();
        }
    }
}
