/*
 * A Xamarin.Forms view that rebuilds its content whenever its bound UniteLink is set to a non-null
 * value, choosing a layout from the unit's FieldType: a tappable underlined link, a horizontally
 * scrolling grid built from JSON, nothing, or a formatted label. For the label, Convert splits the
 * display text on spaces and marks words containing "http" as web links. It passes every other
 * word to ProcessString, which finds email addresses and then phone numbers in the text between
 * them. CreateSpan turns each section into a Span, and typed sections get a tap recognizer bound
 * to one of three shared commands that launch mailto, tel or the URL through Launcher. Exceptions
 * in rendering and launching are written to the device log through StorageHelper, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Newtonsoft.Json;
using Evrelor.Helpers;
using Evrelor.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evrelor.Views.Interventions
{
    public class TableOrTextRenderer : ContentView
    {
        /// <summary>
        /// Two-way bindable property whose change callback casts the owning object back to this
        /// view and calls OnUniteChanged, so assigning a new UniteLink triggers a re-render.
        /// </summary>
        public static readonly BindableProperty UniteLinkProperty = BindableProperty.Create(
            propertyName: "UniteLink",
            returnType: typeof(UniteLink),
            declaringType: typeof(TableOrTextRenderer),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((TableOrTextRenderer)b).OnUniteChanged(b, o, n));

        public UniteLink UniteLink
        {
            get { return (UniteLink)GetValue(UniteLinkProperty); }
            set { SetValue(UniteLinkProperty, value); }
        }

        // The regex pattern used to determine email address
        private const string EMAIL_PATTERN = @"([a-zA-Z0-9+._-]+@[a-zA-Z0-9._-]+\.[a-zA-Z0-9_-]+)";

        /// <summary>
        /// Matches an optional "+" country code of 1 to 3 digits, a 3-digit area code either in
        /// parentheses or followed by an optional space or dash, 3 more digits, 4 final digits and
        /// an optional extension. For example "(555) 123 4567 ext. 12" matches whole, and so does
        /// "5551234567" since the separators are optional.
        /// </summary>
        private const string PHONE_PATTERN = @"(\+\d{1,3}\s?)?((\(\d{3}\)\s?)|(\d{3})(\s|-?))(\d{3}(\s|-?))(\d{4})(\s?(([E|e]xt[:|.|]?)|x|X)(\s?\d+))?";

        public void ProcessString(IList<StringSection> sections, string rawText, string pattern, TypeCommand typeCommand, bool isloop)
        {
            // Matching ignores case, and Regex.Matches returns matches in order without overlap,
            // so the substring lengths below are never negative.
            var matches = Regex.Matches(rawText, pattern, RegexOptions.IgnoreCase);
            int currentPosition = 0;
            foreach (Match match in matches)
            {
                // Add text that comes before the match
                string leadingText = rawText.Substring(currentPosition, match.Index - currentPosition);
                // In the phone pass the gaps are plain text with no further scanning.
                if (isloop)
                {
                    sections.Add(new StringSection { Text = leadingText });
                }
                else
                {
                    // Phone numbers are only looked for outside email matches, so digits inside an
                    // address stay part of the email section.
                    ProcessString(sections, leadingText, PHONE_PATTERN, TypeCommand.PHONE_NUMBER, true);
                }
                // Move cursor beyond the match
                currentPosition = match.Index + match.Length;

                // Add tappable section
                var emailSection = new StringSection
                {
                    Text = match.Value,
                    DataType = typeCommand
                };
                // The section takes the type of the current pass: EMAIL in the outer call,
                // PHONE_NUMBER in the inner one.
                sections.Add(emailSection);
            }

            // Add text after last match
            string trailingText = rawText.Substring(currentPosition);
            // With no matches the cursor is still 0, so the whole input ends up here; an empty
            // trailing string still adds an empty section.
            if (isloop)
            {
                sections.Add(new StringSection { Text = trailingText });
            }
            else
            {
                ProcessString(sections, trailingText, PHONE_PATTERN, TypeCommand.PHONE_NUMBER, true);
            }
        }

        /// <summary>
        /// Shared by every email span. CanOpenAsync gates the launch, so an unsupported URI does
        /// nothing, and a URI that cannot be built is caught and logged.
        /// </summary>
        ICommand _mailToCommand = new Command<string>(async email =>
        {
            try
            {
                var uri = new Uri($"mailto:{email}");
                var canOpen = await Launcher.CanOpenAsync(uri);
                if (canOpen)
                {
                    await Launcher.OpenAsync(uri);
                }
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
            }
        });

        /// <summary>
        /// The phone text goes into the tel URI exactly as matched, with any spaces, dashes or
        /// parentheses.
        /// </summary>
        ICommand _callToCommand = new Command<string>(async phoneNumber =>
        {
            try
            {
                var uri = new Uri($"tel:{phoneNumber}");
                var canOpen = await Launcher.CanOpenAsync(uri);
                if (canOpen)
                {
                    await Launcher.OpenAsync(uri);
                }
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
            }
        });

        /// <summary>
        /// The parameter is the whole word that contained "http", so it must parse as an absolute
        /// URI or the exception is logged.
        /// </summary>
        ICommand _openWebCommand = new Command<string>(async url =>
        {
            try
            {
                var uri = new Uri(url);
                var canOpen = await Launcher.CanOpenAsync(uri);
                if (canOpen)
                {
                    await Launcher.OpenAsync(uri);
                }
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
            }
        });

        void OnUniteChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Setting UniteLink to null leaves the previously rendered content in place.
            if (UniteLink != null)
            {
                RenderView();
            }
        }

        public enum TypeCommand
        {
            /// <summary>
            /// The default value, so sections created without a DataType render as plain text.
            /// </summary>
            NONE,
            EMAIL,
            PHONE_NUMBER,
            WEB_LINK
        }

        public class StringSection
        {
            public string Text { get; set; }
            public TypeCommand DataType { get; set; }
        }

        void RenderView()
        {
            try
            {
                // FieldType 12 falls through without touching Content, and any exception, such as
                // a null Unite, is logged and also leaves the old content shown.
                switch (UniteLink.Unite.FieldType)
                {
                    case 11: /// website
                        RenderWebsite();
                        break;
                    case 13: ///table
                        RenderTable();
                        break;
                    case 12: /// Photo not used by the apps
                        break;
                    default: ///normal
                        RenderLabel();
                        break;
                }
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
            }
        }

        void RenderLabel()
        {
            // Convert returns null for null display text, which leaves the label empty.
            Label lb = new Label()
            {
                FontSize = 16,
                FormattedText = Convert(UniteLink.UniteDisplay),
                TextColor = Color.Black
            };
            Content = lb;
        }

        void RenderWebsite()
        {
            Label lb = new Label()
            {
                FontSize = 16,
                TextColor = Color.Black,
                TextDecorations = TextDecorations.Underline,
                Text = UniteLink.UniteDisplay
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The handler reads UniteLink when tapped, not when rendered. CanOpenAsync only
            // affects the log message, because OpenAsync is attempted either way.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                StorageHelper.SaveLogToDevice("ActionFromVisu: TryOpenLink: " + UniteLink.UniteDisplay);
                try
                {
                    var uri = new Uri(UniteLink.UniteDisplay);
                    var canOpen = await Launcher.CanOpenAsync(uri);
                    if (canOpen)
                    {
                        StorageHelper.SaveLogToDevice("ActionFromVisu: OpenLink: " + UniteLink.UniteDisplay + " CanOpenLink");
                    }
                    else
                    {
                        StorageHelper.SaveLogToDevice("ActionFromVisu: OpenLink: " + UniteLink.UniteDisplay + " CanNotOpenLink");
                    }
                    await Launcher.OpenAsync(uri);
                }
                catch (Exception ee)
                {
                    StorageHelper.SaveLogToDevice("ActionFromVisu: OpenLink: " + UniteLink.UniteDisplay + " CRASH App:" + ee.StackTrace);
                    try
                    {
                        var uri = new Uri("https://" + UniteLink.UniteDisplay);
                        await Launcher.OpenAsync(uri);
                    }
                    catch (Exception eee)
                    {
                        StorageHelper.SaveLogToDevice("ActionFromVisu: OpenLink: https://" + UniteLink.UniteDisplay + " CRASH App:" + eee.StackTrace);
                    }
                }
            };
            lb.GestureRecognizers.Add(tapGestureRecognizer);
            Content = lb;
        }

        /// <summary>
        /// Expects UniteDisplay to be a JSON array of string arrays, e.g. [["A","B"],["1","2"]]
        /// gives two rows and two 140-wide columns of disabled entries inside a horizontal
        /// ScrollView. Empty or whitespace text still shows an empty grid.
        /// </summary>
        void RenderTable()
        {
            ScrollView maincontainer = new ScrollView();
            maincontainer.Orientation = ScrollOrientation.Horizontal;
            maincontainer.HorizontalOptions = LayoutOptions.FillAndExpand;
            var grid = new Grid { HorizontalOptions = LayoutOptions.StartAndExpand, ColumnSpacing = 0, RowSpacing = 0 };
            if (!string.IsNullOrWhiteSpace(UniteLink.UniteDisplay))
            {
                try
                {
                    var table = new List<List<TableValue>>();
                    try
                    {
                        // A JSON "null" deserializes to null, so rows.Count throws and the inner
                        // catch logs it. Rows parsed before a failure stay in table and are still
                        // drawn.
                        var rows = JsonConvert.DeserializeObject<List<List<string>>>(UniteLink.UniteDisplay);
                        for (int iRow = 0; iRow < rows.Count; iRow++)
                        {
                            table.Add(new List<TableValue>());
                            for (int iCol = 0; iCol < rows[iRow].Count; iCol++)
                            {
                                table[iRow].Add(new TableValue()
                                {
                                    Value = rows[iRow][iCol]
                                });
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        StorageHelper.SaveLogToDevice("CRASH App:" + e1.StackTrace);
                    }
                    for (int iRow = 0; iRow < table.Count; iRow++)
                    {
                        grid.RowDefinitions.Add(new RowDefinition());
                    }
                    if (table.Count > 0)
                    {
                        // The column count comes from the first row only.
                        for (int iCol = 0; iCol < table[0].Count; iCol++)
                        {
                            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 140 });
                        }
                    }
                    for (int iRow = 0; iRow < table.Count; iRow++)
                    {
                        for (int iCol = 0; iCol < table[iRow].Count; iCol++)
                        {
                            // A disabled Entry shows each cell centered and read-only.
                            var entryTop = new Xamarin.Forms.Entry()
                            {
                                FontSize = 16,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                TextColor = Color.Black,
                                Text = table[iRow][iCol].Value,
                                IsEnabled = false
                            };
                            grid.Children.Add(entryTop, iCol, iRow);
                        }
                    }
                }
                catch (Exception e)
                {
                    StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
                }
            }
            maincontainer.Content = grid;
            Content = maincontainer;
        }

        public FormattedString Convert(string value)
        {
            if (value == null)
            {
                return null;
            }

            var formattedString = new FormattedString();
            var list = new List<StringSection>();
            var words = value.Replace("<br />", "").Split(new char[] { ' ' });
            foreach (var word in words)
            {
                // The check is case-sensitive and matches "http" anywhere in the word, so
                // surrounding punctuation stays inside the link text.
                if (word.Contains("http"))
                {
                    list.Add(new StringSection() { Text = " " });
                    list.Add(new StringSection() { Text = word, DataType = TypeCommand.WEB_LINK });
                }
                else
                {
                    ProcessString(list, " " + word, EMAIL_PATTERN, TypeCommand.EMAIL, false);
                }
            }
            foreach (var section in list)
            {
                formattedString.Spans.Add(CreateSpan(section));
            }
            return formattedString;
        }

        /// <summary>
        /// The span's own text becomes the command parameter; NONE sections get no tap recognizer
        /// and keep default styling.
        /// </summary>
        private Span CreateSpan(StringSection section)
        {
            Span span = new Span
            {
                Text = section.Text
            };

            if (section.DataType == TypeCommand.EMAIL)
            {
                span.GestureRecognizers.Add(new TapGestureRecognizer() { Command = _mailToCommand, CommandParameter = section.Text });
                span.TextDecorations = TextDecorations.Underline;
                span.TextColor = Color.Blue;
            }
            else if (section.DataType == TypeCommand.PHONE_NUMBER)
            {
                span.GestureRecognizers.Add(new TapGestureRecognizer() { Command = _callToCommand, CommandParameter = section.Text });
                span.TextDecorations = TextDecorations.Underline;
                span.TextColor = Color.BlueViolet;
            }
            else if (section.DataType == TypeCommand.WEB_LINK)
            {
                span.GestureRecognizers.Add(new TapGestureRecognizer() { Command = _openWebCommand, CommandParameter = section.Text });
                span.TextDecorations = TextDecorations.Underline;
                span.TextColor = Color.CadetBlue;
            }

            return span;
        }
    }
}
