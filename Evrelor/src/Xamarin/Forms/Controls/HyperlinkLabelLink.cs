namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A link HyperlinkLabel found in its text: the shown text, its URL and where it starts.
    /// </summary>
    public class HyperlinkLabelLink
    {
        public HyperlinkLabelLink(string text, string url, int start)
        {
            Text = text;
            Url = url;
            Start = start;
        }

        public string Text { get; }

        public string Url { get; }

        public int Start { get; }
    }
}
