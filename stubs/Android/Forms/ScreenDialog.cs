// Stand-in for the native dialogs Xamarin.Forms and Android show (alert, action sheet, prompt):
// one model the text Screen prints and answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>A dialog on top of the page, answered with one of its buttons (or a prompt's text).</summary>
    public sealed class ScreenDialog
    {
        readonly Action<string> _answer;

        public ScreenDialog(string kind, string title, string message, IEnumerable<string> buttons, string cancel, Action<string> answer)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => !string.IsNullOrEmpty(b)).ToList();
            Cancel = cancel;
            _answer = answer;
        }

        /// <summary>ALERT, ACTION SHEET or PROMPT.</summary>
        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        /// <summary>What dismissing the dialog (back) answers.</summary>
        public string Cancel { get; }
        /// <summary>For prompts: placeholder and initial text of the input.</summary>
        public string Placeholder { get; set; }
        public string InitialValue { get; set; }

        internal void Answer(string answer) => _answer(answer);

        public override string ToString()
        {
            var text = Kind;
            if (!string.IsNullOrEmpty(Title))
            {
                text += " " + Title;
            }
            if (!string.IsNullOrEmpty(Message))
            {
                text += " / " + Message;
            }
            if (Kind == "PROMPT")
            {
                text += " \"" + Placeholder + "\": " + InitialValue;
            }
            return text + string.Concat(Buttons.Select(b => " [" + b + "]"));
        }

        internal static ScreenDialog FromAlert(AlertArguments args)
        {
            return new ScreenDialog("ALERT", args.Title, args.Message, new[] { args.Accept, args.Cancel }, args.Cancel,
                answer => args.SetResult(answer != null && answer == args.Accept && args.Cancel != answer));
        }

        internal static ScreenDialog FromActionSheet(ActionSheetArguments args)
        {
            var buttons = new List<string> { args.Destruction };
            buttons.AddRange(args.Buttons ?? Enumerable.Empty<string>());
            buttons.Add(args.Cancel);
            return new ScreenDialog("ACTION SHEET", args.Title, null, buttons, args.Cancel, args.SetResult);
        }

        internal static ScreenDialog FromPrompt(PromptArguments args)
        {
            return new ScreenDialog("PROMPT", args.Title, args.Message, new[] { args.Accept, args.Cancel }, args.Cancel,
                answer => args.SetResult(answer == args.Cancel ? null : answer == args.Accept ? args.InitialValue ?? "" : answer))
            {
                Placeholder = args.Placeholder,
                InitialValue = args.InitialValue,
            };
        }
    }
}
