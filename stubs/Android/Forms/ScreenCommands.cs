// Stand-in for the user's touches and keys on Android: the screen's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.OS;
using Messier16.Forms.Controls;
using Rg.Plugins.Popup.Services;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class Screen
    {
        /// <summary>Runs one command (see <see cref="Help"/>) on the main thread, then settles.</summary>
        public static void Execute(string command)
        {
            MainLooper();
            command = (command ?? "").Trim();
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            lock (s_gate)
            {
                s_notices.Clear();
                s_newCrashes.Clear();
            }
            (Acr.UserDialogs.UserDialogs.Instance as Acr.UserDialogs.UserDialogsImplementation)?.ClearToasts();
            lock (Xamarin.Essentials.Launcher.Opened)
            {
                s_openedSeen = Xamarin.Essentials.Launcher.Opened.Count;
            }
            MainThreadContext.Renew();
            Render();
            if (s_closed && verb != "" && verb != "help" && verb != "settle" && !DeviceInFront && !DeviceVerbs.Contains(verb))
            {
                throw new ScreenException("the app is closed");
            }
            try
            {
                Run(verb, rest);
            }
            catch (Exception ex) when (!(ex is ScreenException))
            {
                // An exception out of the app's handler would crash the app on Android.
                Crash(ex);
            }
            Settle();
        }

        static void Run(string verb, string rest)
        {
            if (RunDevice(verb, rest))
            {
                return;
            }
            switch (verb)
            {
                case "":
                case "settle":
                case "help":
                    break;
                case "wait":
                    {
                        var last = rest.LastIndexOf(' ');
                        var seconds = 10;
                        var text = rest;
                        if (last > 0 && int.TryParse(rest.Substring(last + 1), out var s))
                        {
                            seconds = s;
                            text = rest.Substring(0, last);
                        }
                        if (!WaitFor(Unquote(text), seconds * 1000))
                        {
                            throw new ScreenException("'" + text + "' did not show within " + seconds + " s");
                        }
                        break;
                    }
                case "back":
                    if (!AnswerTop(null, true) && !PopupBack())
                    {
                        s_activity?.OnBackPressed();
                    }
                    break;
                case "up":
                    NoDialog();
                    s_activity?.OnOptionsItemSelected(new global::Android.Views.MenuItem(global::Android.Resource.Id.Home));
                    break;
                case "answer":
                    {
                        var dialog = Dialogs.LastOrDefault() ?? throw new ScreenException("no dialog is open");
                        var answer = Unquote(rest);
                        var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase));
                        if (button == null && dialog.Kind != "PROMPT")
                        {
                            throw new ScreenException("the dialog has no button '" + answer + "'");
                        }
                        AnswerTop(button ?? answer, false);
                        break;
                    }
                case "tap":
                    Tap(Find(rest, null));
                    break;
                case "type":
                case "type!":
                case "clear":
                    {
                        var (target, text) = verb == "clear" ? (Find(rest, new[] { Kind.Entry }), "") : FindWithValue(rest, Kind.Entry);
                        TypeText(target, text, verb == "type!");
                        break;
                    }
                case "pick":
                    {
                        var (target, value) = FindWithValue(rest, Kind.Picker, Kind.DatePicker, Kind.TimePicker);
                        Pick(target, value);
                        break;
                    }
                case "set":
                    {
                        var (target, value) = FindWithValue(rest, Kind.Slider);
                        NoDialog();
                        EnsureEnabled(target);
                        var number = double.Parse(value, CultureInfo.InvariantCulture);
                        if (target.Element is Slider slider)
                        {
                            slider.Value = number;
                        }
                        else if (target.Element is RatingBar bar)
                        {
                            // As a tap on the n-th star.
                            if (number != Math.Floor(number) || number < 1 || number > bar.MaxRating)
                            {
                                throw new ScreenException("the rating bar takes 1 to " + bar.MaxRating + " stars");
                            }
                            bar.Rating = (int)number;
                        }
                        else
                        {
                            ((Stepper)target.Element).Value = number;
                        }
                        break;
                    }
                case "toggle":
                    Toggle(Find(rest, new[] { Kind.Switch, Kind.CheckBox, Kind.Radio }));
                    break;
                case "refresh":
                    Refresh(rest);
                    break;
                case "drag":
                    Drag(rest);
                    break;
                case "swipe":
                    Swipe(rest);
                    break;
                case "scan":
                    Scan(Unquote(rest));
                    break;
                case "pickfile":
                    {
                        // The device's file chooser: the file the app's next FilePicker.PickAsync gets.
                        var path = Unquote(rest);
                        if (path.Length > 0 && !System.IO.File.Exists(path))
                        {
                            throw new ScreenException("no file '" + path + "'");
                        }
                        Xamarin.Essentials.FilePicker.NextFile = path.Length > 0 ? System.IO.Path.GetFullPath(path) : null;
                        break;
                    }
                case "gallery":
                    {
                        // The device's photo gallery: the pictures the user chooses at the app's next gallery pick.
                        var paths = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Unquote).ToArray();
                        var missing = paths.FirstOrDefault(p => !System.IO.File.Exists(p));
                        if (paths.Length == 0 || missing != null)
                        {
                            throw new ScreenException(paths.Length == 0 ? "gallery needs the pictures' files" : "no file '" + missing + "'");
                        }
                        NativeMedia.MediaGallery.Queue(paths.Select(System.IO.Path.GetFullPath).ToArray());
                        break;
                    }
                case "photo":
                    {
                        // The device's camera: the picture it takes at the app's next capture.
                        var path = Unquote(rest);
                        if (!System.IO.File.Exists(path))
                        {
                            throw new ScreenException("no file '" + path + "'");
                        }
                        Plugin.Media.CrossMedia.NextPhoto = System.IO.Path.GetFullPath(path);
                        break;
                    }
                case "sign":
                    Sign(rest);
                    break;
                default:
                    throw new ScreenException("unknown command '" + verb + "' (try help)");
            }
        }

        /// <summary>
        /// "sign [n] [x,y x,y …]": a stroke of the finger on the signature pad or image editor [n]
        /// (the first one), through the points given, else a zigzag across it.
        /// </summary>
        static void Sign(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var target = parts.Count > 0 && !parts[0].Contains(",")
                ? Find(parts[0], new[] { Kind.Signature })
                : s_targets.FirstOrDefault(t => t.Kind == Kind.Signature) ?? throw new ScreenException("no signature pad on the screen");
            var points = parts.Where(p => p.Contains(",")).Select(p =>
            {
                var xy = p.Split(',');
                return new Point(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
            }).ToList();
            if (points.Count < 2)
            {
                points = new List<Point> { new Point(10, 60), new Point(60, 10), new Point(110, 60), new Point(160, 10) };
            }
            NoDialog();
            EnsureEnabled(target);
            if (target.Element is Syncfusion.SfImageEditor.XForms.SfImageEditor imageEditor)
            {
                imageEditor.Draw(points);
                return;
            }
            ((SignaturePad.Forms.SignaturePadView)target.Element).Draw(points);
        }

        static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }

        static void NoDialog()
        {
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null)
            {
                throw new ScreenException("a dialog is open; answer it first: " + dialog);
            }
        }

        /// <summary>Answers (or dismisses, as back does) the top dialog; false if none is open.</summary>
        static bool AnswerTop(string answer, bool dismiss)
        {
            ScreenDialog dialog;
            lock (s_gate)
            {
                dialog = s_dialogs.LastOrDefault();
                if (dialog == null)
                {
                    return false;
                }
                s_dialogs.Remove(dialog);
            }
            dialog.Answer(dismiss ? dialog.Cancel : answer);
            return true;
        }

        /// <summary>
        /// Back reaches the top popup first, its window being in front: unless the popup handles it, the
        /// popup closes. False if no popup is open.
        /// </summary>
        static bool PopupBack()
        {
            var popup = PopupPages().LastOrDefault();
            if (popup == null)
            {
                return false;
            }
            if (!popup.SendBackButtonPressed())
            {
                PopupNavigation.Instance.PopAsync();
            }
            return true;
        }

        static Target Find(string arg, Kind[] kinds)
        {
            arg = Unquote(arg);
            var candidates = s_targets.Where(t => kinds == null || kinds.Contains(t.Kind)).ToList();
            if (int.TryParse(arg, out var index))
            {
                return candidates.FirstOrDefault(t => t.Index == index) ?? throw new ScreenException("no [" + index + "] of that kind on the screen");
            }
            return candidates.FirstOrDefault(t => string.Equals(t.Text, arg, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(t => t.Text.IndexOf(arg, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new ScreenException("nothing matching '" + arg + "' on the screen");
        }

        /// <summary>Splits "n value" or "label value" (the longest label that starts the argument).</summary>
        static (Target, string) FindWithValue(string arg, params Kind[] kinds)
        {
            var candidates = s_targets.Where(t => kinds.Contains(t.Kind)).ToList();
            var space = arg.IndexOf(' ');
            var first = space < 0 ? arg : arg.Substring(0, space);
            if (int.TryParse(first, out var index))
            {
                var target = candidates.FirstOrDefault(t => t.Index == index) ?? throw new ScreenException("no [" + index + "] of that kind on the screen");
                return (target, space < 0 ? "" : Unquote(arg.Substring(space + 1)));
            }
            foreach (var target in candidates.Where(t => t.Text.Length > 0).OrderByDescending(t => t.Text.Length))
            {
                foreach (var label in new[] { target.Text, Quote(target.Text) })
                {
                    if (arg.StartsWith(label + " ", StringComparison.OrdinalIgnoreCase) || string.Equals(arg, label, StringComparison.OrdinalIgnoreCase))
                    {
                        return (target, Unquote(arg.Length > label.Length ? arg.Substring(label.Length + 1) : ""));
                    }
                }
            }
            throw new ScreenException("nothing matching '" + arg + "' on the screen");
        }

        static void EnsureEnabled(Target target)
        {
            if (target.Element is Element element && !Enabled(element))
            {
                throw new ScreenException("[" + target.Index + "] is disabled");
            }
            if (target.Element is MenuItem item && !item.IsEnabled)
            {
                throw new ScreenException("[" + target.Index + "] is disabled");
            }
        }

        static void Tap(Target target)
        {
            NoDialog();
            EnsureEnabled(target);
            switch (target.Element)
            {
                case Button button:
                    ((IButtonController)button).SendPressed();
                    ((IButtonController)button).SendReleased();
                    ((IButtonController)button).SendClicked();
                    return;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendPressed();
                    ((IButtonController)imageButton).SendReleased();
                    ((IButtonController)imageButton).SendClicked();
                    return;
                case MenuItem item:
                    ((IMenuItemController)item).Activate();
                    return;
                case Page tab when target.Kind == Kind.Tab:
                    ((TabbedPage)tab.Parent).CurrentPage = tab;
                    return;
                case NavigationPage _ when target.Kind == Kind.Up:
                    s_activity?.OnOptionsItemSelected(new global::Android.Views.MenuItem(global::Android.Resource.Id.Home));
                    return;
            }
            switch (target.Kind)
            {
                case Kind.Switch:
                case Kind.CheckBox:
                case Kind.Radio:
                    Toggle(target);
                    return;
                case Kind.Entry:
                case Kind.Picker:
                case Kind.DatePicker:
                case Kind.TimePicker:
                    if (target.Element is VisualElement ve)
                    {
                        ve.FocusChangeRequested -= GrantFocus;
                        ve.FocusChangeRequested += GrantFocus;
                        XFInternals.SetFocused(ve, true);
                    }
                    return;
            }
            if (target.Tap == null)
            {
                throw new ScreenException("[" + target.Index + "] does nothing when tapped");
            }
            target.Tap();
        }

        /// <summary>
        /// A tapped view's own Focus() or Unfocus() (e.g. an entry that gives the focus back) is
        /// granted, as the native view does.
        /// </summary>
        static void GrantFocus(object sender, VisualElement.FocusRequestArgs e)
        {
            XFInternals.SetFocused((VisualElement)sender, e.Focus);
            e.Result = true;
        }

        static void TypeText(Target target, string text, bool enter)
        {
            NoDialog();
            EnsureEnabled(target);
            switch (target.Element)
            {
                case EntryCell cell:
                    cell.Text = text;
                    if (enter)
                    {
                        ((IEntryCellController)cell).SendCompleted();
                    }
                    return;
                case InputView input:
                    if (input.IsReadOnly)
                    {
                        throw new ScreenException("[" + target.Index + "] is read-only");
                    }
                    XFInternals.SetFocused(input, true);
                    // The whole text is set in one assignment, so TextChanged fires once with the
                    // final text, unlike typing on an Android keyboard, which usually changes the
                    // text one key at a time and fires TextChanged for each step.
                    input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
                    if (enter && input is Entry entry)
                    {
                        entry.SendCompleted();
                    }
                    if (enter && input is SearchBar search)
                    {
                        ((ISearchBarController)search).OnSearchButtonPressed();
                    }
                    // The focus is dropped as soon as the text is set, so Unfocused follows every
                    // type command, whereas on Android an entry the user has typed into keeps the
                    // focus until something else takes it.
                    XFInternals.SetFocused(input, false);
                    return;
            }
        }

        static void Pick(Target target, string value)
        {
            NoDialog();
            EnsureEnabled(target);
            var view = (VisualElement)target.Element;
            XFInternals.SetFocused(view, true);
            switch (view)
            {
                case Picker picker:
                    var index = picker.Items.ToList().FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                    {
                        index = picker.Items.ToList().FindIndex(i => i != null && i.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
                    }
                    if (index < 0)
                    {
                        XFInternals.SetFocused(view, false);
                        throw new ScreenException("the picker has no item '" + value + "' (items: " + string.Join(", ", picker.Items) + ")");
                    }
                    picker.SelectedIndex = index;
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(value, CultureInfo.InvariantCulture).Date;
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.Parse(value, CultureInfo.InvariantCulture);
                    break;
            }
            XFInternals.SetFocused(view, false);
        }

        static void Toggle(Target target)
        {
            NoDialog();
            EnsureEnabled(target);
            switch (target.Element)
            {
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox box:
                    box.IsChecked = !box.IsChecked;
                    break;
                case RadioButton radio:
                    radio.IsChecked = true;
                    break;
                case SwitchCell cell:
                    cell.On = !cell.On;
                    break;
            }
        }

        /// <summary>"drag &lt;row&gt; &lt;N&gt;": drags a row of an SfListView so that it becomes row number N (1-based).</summary>
        static void Drag(string arg)
        {
            var last = arg.TrimEnd().LastIndexOf(' ');
            if (last <= 0 || !int.TryParse(arg.Substring(last + 1).Trim(), out var position))
            {
                throw new ScreenException("usage: drag <n|text> <row number>");
            }
            var target = Find(arg.Substring(0, last), new[] { Kind.Row });
            NoDialog();
            EnsureEnabled(target);
            var cell = target.Element as Cell;
            var list = cell?.Parent as Syncfusion.ListView.XForms.SfListView
                ?? throw new ScreenException("[" + target.Index + "] is not a row of a list whose rows can be dragged");
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var from = rows.IndexOf(cell);
            if (position < 1 || position > rows.Count)
            {
                throw new ScreenException("the list has rows 1 to " + rows.Count);
            }
            if (from < 0 || (!list.MoveItem(from, position - 1) && from != position - 1))
            {
                throw new ScreenException("the list did not move [" + target.Index + "]");
            }
        }

        /// <summary>
        /// "swipe [n|text] left|right": a swipe across a schedule (the numbered one, else the first on
        /// the screen) shows its next (left) or previous (right) dates.
        /// </summary>
        static void Swipe(string arg)
        {
            arg = arg.Trim();
            var last = arg.LastIndexOf(' ');
            var direction = (last < 0 ? arg : arg.Substring(last + 1)).ToLowerInvariant();
            if (direction != "left" && direction != "right")
            {
                throw new ScreenException("usage: swipe [n|text] left|right");
            }
            var target = last > 0
                ? Find(arg.Substring(0, last), new[] { Kind.Schedule })
                : s_targets.FirstOrDefault(t => t.Kind == Kind.Schedule) ?? throw new ScreenException("nothing on the screen can be swiped");
            NoDialog();
            EnsureEnabled(target);
            var schedule = (Syncfusion.SfSchedule.XForms.SfSchedule)target.Element;
            if (!schedule.EnableNavigation)
            {
                throw new ScreenException("[" + target.Index + "] does not move when swiped");
            }
            if (direction == "left")
            {
                schedule.Forward();
            }
            else
            {
                schedule.Backward();
            }
        }

        /// <summary>"scan &lt;text&gt;": the open scanner's camera reads a code with that text.</summary>
        static void Scan(string text)
        {
            NoDialog();
            var scanner = Chain().OfType<ZXing.Net.Mobile.Forms.ZXingScannerPage>().LastOrDefault()
                ?? throw new ScreenException("no scanner is open");
            if (!scanner.Read(text))
            {
                throw new ScreenException("the scanner is not scanning");
            }
        }

        static void Refresh(string arg)
        {
            NoDialog();
            Element refreshable;
            if (string.IsNullOrEmpty(arg))
            {
                refreshable = s_refreshables.FirstOrDefault() ?? throw new ScreenException("nothing on the screen can be refreshed");
            }
            else
            {
                var target = Find(arg, null);
                refreshable = null;
                for (var e = target.Element as Element; e != null && refreshable == null; e = e.Parent)
                {
                    refreshable = s_refreshables.FirstOrDefault(r => r == e);
                }
                refreshable = refreshable ?? throw new ScreenException("[" + target.Index + "] is not in a list that can be refreshed");
            }
            switch (refreshable)
            {
                case ListView list:
                    list.BeginRefresh();
                    break;
                case RefreshView view:
                    view.IsRefreshing = true;
                    break;
            }
        }
    }
}
