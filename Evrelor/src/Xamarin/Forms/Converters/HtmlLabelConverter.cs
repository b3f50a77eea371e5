/*
 * Turns a plain string into a FormattedString of spans. Web links, e-mail addresses and phone
 * numbers become underlined, coloured spans whose tap opens them through the platform launcher.
 * Convert splits the text into space-separated tokens. Absolute URIs containing a dot become
 * links, and every other token goes through ProcessString. ProcessString first cuts out e-mail
 * matches, then scans the text between them for phone numbers. CreateSpan then maps each resulting
 * section to a span and attaches the matching command. Conversion is one-way: ConvertBack throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Evrelor.Helpers;
using Xamarin.Essentials;

namespace Xamarin.Forms.Converters
{
    public class HtmlLabelConverter : IValueConverter
    {
        private const string EMAIL_PATTERN = @"([a-zA-Z0-9+._-]+@[a-zA-Z0-9._-]+\.[a-zA-Z0-9_-]+)";
        private const string PHONE_PATTERN =
            @"(\+\d{1,3}\s?)?((\(\d{3}\)\s?)|(\d{3})(\s|-?))(\d{3}(\s|-?))(\d{4})(\s?(([E|e]xt[:|.|]?)|x|X)(\s?\d+))?";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null input yields null rather than an empty FormattedString.
            if (value == null)
                return null;
            
            var fs = new FormattedString();
            var sections = new List<StringSection>();

            // Breaks are dropped and each newline is padded with spaces, so it splits off as its
            // own token and is kept as span text.
            string[] tokenizerSentence = ((string)value)
                .Replace("<br />", "")
                .Replace("\n", " \n ")
                .Split(' ');

            foreach (var sentence in tokenizerSentence)
            {
                if (sentence.Contains(".") && Uri.IsWellFormedUriString(sentence, UriKind.Absolute))
                {
                    sections.Add(new StringSection
                    {
                        Text = sentence,
                        DataType = TypeCommand.WEB_LINK
                    });
                }
                else
                {
                    // The space consumed by Split is put back in front of the token before
                    // matching.
                    ProcessString(sections, " " + sentence, EMAIL_PATTERN, TypeCommand.EMAIL, false);
                }
            }

            foreach (var section in sections)
                fs.Spans.Add(CreateSpan(section));

            return fs;
        }

        /// <summary>
        /// Sections with DataType NONE get a plain span. The other three types each get an
        /// underline, their own colour and a tap command that receives the section text.
        /// </summary>
        private Span CreateSpan(StringSection section)
        {
            var span = new Span() {Text = section.Text};

            if (section.DataType == TypeCommand.EMAIL)
            {
                span.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = _mailToCommand,
                    CommandParameter = section.Text
                });

                span.TextDecorations = TextDecorations.Underline;
                span.TextColor = Color.Blue;
            }
            else if (section.DataType == TypeCommand.PHONE_NUMBER)
            {
                span.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = _callToCommand,
                    CommandParameter = section.Text
                });

                span.TextDecorations = TextDecorations.Underline;
                span.TextColor = Color.BlueViolet;
            }
            else if (section.DataType == TypeCommand.WEB_LINK)
            {
                span.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = _openWebCommand,
                    CommandParameter = section.Text
                });

                span.TextDecorations = TextDecorations.Underline;
                span.TextColor = Color.CadetBlue;
            }


            return span;
        }

        public void ProcessString(IList<StringSection> sections, string rawText, string pattern, TypeCommand typeCommand,
            bool isloop)
        {
            var matches = Regex.Matches(rawText, pattern, RegexOptions.IgnoreCase);

            var currentPos = 0;
            foreach (Match match in matches)
            {
                var plainText = rawText.Substring(currentPos, match.Index - currentPos);

                if (isloop)
                {
                    sections.Add(new StringSection() {Text = plainText});
                }
                else
                {
                    ProcessString(sections, plainText, PHONE_PATTERN, TypeCommand.PHONE_NUMBER, true);
                }

                // Advancing past the match keeps the next gap from repeating matched text.
                currentPos = match.Index + match.Length;

                var section = new StringSection()
                {
                    Text = match.Value,
                    DataType = typeCommand
                };
                sections.Add(section);
            }

            // The text after the last match, or the whole input when nothing matched, is handled
            // like any gap.
            var remaingText = rawText.Substring(currentPos);
            if (isloop)
            {
                sections.Add(new StringSection() {Text = remaingText});
            }
            else
            {
                ProcessString(sections, remaingText, PHONE_PATTERN, TypeCommand.PHONE_NUMBER, true);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The three commands are per-instance fields shared by every span this converter creates.
        /// Mail and phone launches happen only when CanOpenAsync reports a handler, and failures
        /// are written to the device log instead of propagating.
        /// </summary>
        readonly ICommand _mailToCommand = new Command<string>(async email =>
        {
            try
            {
                var uri = new Uri($"mailto:{email}");
                var can = await Launcher.CanOpenAsync(uri);
                if (can)
                {
                    await Launcher.OpenAsync(uri);
                }
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice(String.Concat("CRASH App:", e.StackTrace));
            }
        });

        readonly ICommand _callToCommand = new Command<string>(async phoneNumber =>
        {
            try
            {
                var uri = new Uri($"tel:{phoneNumber}");
                var can = await Launcher.CanOpenAsync(uri);
                if (can)
                {
                    await Launcher.OpenAsync(uri);
                }
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice(String.Concat("CRASH App:", e.StackTrace));
            }
        });

        readonly ICommand _openWebCommand = new Command<string>(async url =>
        {
            StorageHelper.SaveLogToDevice(string.Concat("ActionHtmlLabel: TryWithUrl: ", url));
            try
            {
                var uri = new Uri(url);
                var can = await Launcher.CanOpenAsync(uri);
                if (can)
                {
                    StorageHelper.SaveLogToDevice(String.Concat("ActionHtmlLabel: OpenLink: ", url, " CanOpenLink"));
                }
                else
                {
                    StorageHelper.SaveLogToDevice(String.Concat("ActionHtmlLabel: OpenLink: ", url, " CanNotOpenLink"));
                }

                // The link is opened even when CanOpenAsync returned false; that result is only
                // logged.
                await Launcher.OpenAsync(uri);
            }
            catch (UriFormatException e)
            {
                StorageHelper.SaveLogToDevice(String.Concat("ActionHtmlLabel: OpenLink: ", url, " CRASH App:", e.StackTrace));
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice(string.Concat("ActionHtmlLabel: OpenLink: ", url, " CRASH App:", e.StackTrace));
                try
                {
                    var uri = new Uri("https://" + url);
                    await Launcher.OpenAsync(uri);
                }
                catch (Exception ex)
                {
                    StorageHelper.SaveLogToDevice(String.Concat("ActionHtmlLabel: OpenLink: ", "https://", url, " CRASH App:", ex.StackTrace));
                }
            }
        });

        /// <summary>
        /// One piece of converted text; for plain text DataType stays NONE, the enum default.
        /// </summary>
        public class StringSection
        {
            public string Text { get; set; }
            public TypeCommand DataType { get; set; }
        }

        public enum TypeCommand
        {
            NONE,
            EMAIL,
            PHONE_NUMBER,
            WEB_LINK,
        }
    }
}
