/*
 * Label that rewrites Markdown-style [text](url) links in RawText as plain text and reports the
 * text, URL and position of each link.
 */
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Controls
{
    public class HyperlinkLabel : Label
    {
        public static readonly BindableProperty RawTextProperty = BindableProperty.Create(
                              propertyName: "RawText",
                              returnType: typeof(string),
                              declaringType: typeof(HyperlinkLabel),
                              defaultValue: default(string), defaultBindingMode: BindingMode.OneWay
                              );

        public string RawText
        {
            get { return (string)GetValue(RawTextProperty); }
            set { SetValue(RawTextProperty, value); }
        }

        public string GetText(out List<HyperlinkLabelLink> links)
        {
            links = new List<HyperlinkLabelLink>();
            // When RawText is null, the method returns null and still hands back an empty,
            // non-null link list.
            if (RawText == null)
                return null;

            // Group 1 takes everything up to the first ']'. Group 2 takes a URL with no
            // whitespace, '^' or ')', so a link whose URL contains a space stays as raw text.
            string pattern = @"\[([^]]*)\]\(([^\s^\)]*)\)";
            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(RawText, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            string output = RawText;
            for (int i = 0; i < matches.Count; i++)
            {
                string match = matches[i].Groups[0].Value;
                string text = matches[i].Groups[1].Value;
                string url = matches[i].Groups[2].Value;
                // The search runs on the text already rewritten, so offsets match the returned
                // string. For example, "[a](u) and [b](v)" yields "a and b" with links at 0 and 6.
                // A repeated link finds its next copy, because the earlier copy has already been
                // replaced.
                int startIndex = output.IndexOf(match);
                if (startIndex > -1)
                {
                    output = output.Substring(0, startIndex) + text + output.Substring(startIndex + match.Length);
                    links.Add(new HyperlinkLabelLink(text, url, startIndex));
                }
            }
            return output;
        }
    }
}
