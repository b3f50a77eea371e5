// Stand-in for Syncfusion.SfPdfViewer.XForms (not served here): only the members Evrelor's XAML sets.
// The viewer reads the document it is given and counts its pages; the text screen shows that count.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    /// <summary>
    /// Shows the PDF document of InputFileStream.
    /// </summary>
    public class SfPdfViewer : View
    {
        public static readonly BindableProperty InputFileStreamProperty = BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null,
            propertyChanged: (b, o, n) => ((SfPdfViewer)b).Load((Stream)n));

        public static readonly BindableProperty PreserveSignaturePadOrientationProperty = BindableProperty.Create(nameof(PreserveSignaturePadOrientation), typeof(bool), typeof(SfPdfViewer), false);

        static readonly BindablePropertyKey PageCountPropertyKey = BindableProperty.CreateReadOnly(nameof(PageCount), typeof(int), typeof(SfPdfViewer), 0);

        public static readonly BindableProperty PageCountProperty = PageCountPropertyKey.BindableProperty;

        /// <summary>
        /// The document to show, read from its start.
        /// </summary>
        public Stream InputFileStream
        {
            get => (Stream)GetValue(InputFileStreamProperty);
            set => SetValue(InputFileStreamProperty, value);
        }

        /// <summary>
        /// Keeps a signature's orientation when the page turns (no signatures on the text screen).
        /// </summary>
        public bool PreserveSignaturePadOrientation
        {
            get => (bool)GetValue(PreserveSignaturePadOrientationProperty);
            set => SetValue(PreserveSignaturePadOrientationProperty, value);
        }

        /// <summary>
        /// The number of pages of the loaded document; 0 without one.
        /// </summary>
        public int PageCount => (int)GetValue(PageCountProperty);

        /// <summary>
        /// Counts the page objects ("/Type /Page") of the document.
        /// </summary>
        void Load(Stream stream)
        {
            var count = 0;
            if (stream != null)
            {
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }
                var content = new MemoryStream();
                stream.CopyTo(content);
                var text = Encoding.GetEncoding(28591).GetString(content.ToArray());
                count = Regex.Matches(text, @"/Type\s*/Page(?![A-Za-z])").Count;
            }
            SetValue(PageCountPropertyKey, count);
        }
    }
}
