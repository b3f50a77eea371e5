// Stand-in for the Android renderers of Xamarin.Forms views: the screen's text drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Android.OS;
using Messier16.Forms.Controls;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class Screen
    {
        enum Kind
        {
            Button, Toolbar, Up, Tab, Row, Tap, Entry, Picker, DatePicker, TimePicker, Switch, CheckBox, Radio, Slider, Menu, Signature, Schedule,
        }

        sealed class Target
        {
            public int Index;
            public Kind Kind;
            public object Element;
            public string Text;
            public Action Tap;
        }

        sealed class Writer
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly List<Target> Targets = new List<Target>();
            public readonly List<Element> Refreshables = new List<Element>();
            public readonly List<Cell> Cells = new List<Cell>();
            public string Indent = "";

            public void Line(string line) => Text.Append(Indent).Append(line).Append('\n');

            public Target Add(Kind kind, object element, string text, Action tap = null)
            {
                var target = new Target { Index = Targets.Count + 1, Kind = kind, Element = element, Text = text ?? "", Tap = tap };
                Targets.Add(target);
                return target;
            }
        }

        /// <summary>The current screen as text; interactive views carry the index commands use.</summary>
        public static string Render()
        {
            if (Looper.MainLooper != null && Looper.MainLooper.IsCurrentThread)
            {
                SyncPages();
            }
            var w = new Writer();
            if (DeviceInFront)
            {
                RenderDevice(w);
            }
            else if (s_closed)
            {
                w.Line("(app closed)");
            }
            else if (s_app?.MainPage == null)
            {
                w.Line("(no page)");
            }
            else
            {
                var popup = PopupPages().LastOrDefault();
                if (popup != null)
                {
                    w.Line("== [" + popup.GetType().Name + "] (popup) ==");
                    RenderPageContent(w, popup);
                }
                else
                {
                    RenderPages(w, Chain());
                }
            }
            lock (s_gate)
            {
                foreach (var dialog in s_dialogs.Skip(Math.Max(0, s_dialogs.Count - 1)))
                {
                    w.Line(dialog.ToString());
                }
                var loading = Loading();
                if (loading != null)
                {
                    w.Line("LOADING: " + loading);
                }
                foreach (var notice in s_notices.Concat(UserDialogToasts().Select(t => "TOAST: " + t)).Concat(OpenedByCommand()))
                {
                    w.Line(notice);
                }
                foreach (var crash in s_newCrashes)
                {
                    w.Line("CRASH: " + crash);
                }
            }
            s_targets = w.Targets;
            s_refreshables = w.Refreshables;
            SendCellsAppearing(w);
            return w.Text.ToString();
        }

        static void RenderPages(Writer w, List<Page> chain)
        {
            var leaf = chain.Last();
            var nav = chain.OfType<NavigationPage>().LastOrDefault();
            var inNav = nav?.CurrentPage;
            var bar = inNav != null && NavigationPage.GetHasNavigationBar(inNav);
            w.Line("== " + (bar && !string.IsNullOrEmpty(inNav.Title) ? inNav.Title + " " : "") + "[" + leaf.GetType().Name + "] ==");
            if (bar)
            {
                if (nav.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(inNav))
                {
                    var up = w.Add(Kind.Up, nav, "up");
                    w.Line("[" + up.Index + "] up");
                }
                else if (nav.Navigation.NavigationStack.Count == 1 && inNav.IconImageSource != null)
                {
                    // A root page's icon sits where the up arrow would and sends the same Home item.
                    var up = w.Add(Kind.Up, nav, "up");
                    w.Line("[" + up.Index + "] up " + Quote(ImageName(inNav.IconImageSource)) + Missing(inNav.IconImageSource));
                }
                var titleView = NavigationPage.GetTitleView(inNav);
                if (titleView != null)
                {
                    RenderView(w, titleView, false);
                }
                var items = chain.SkipWhile(p => p != inNav).Concat(new Page[] { nav }).SelectMany(p => p.ToolbarItems).Distinct()
                    .OrderBy(t => t.Order == ToolbarItemOrder.Secondary ? 1 : 0).ToList();
                foreach (var item in items)
                {
                    var text = !string.IsNullOrEmpty(item.Text) ? item.Text : ImageName(item.IconImageSource);
                    var t = w.Add(Kind.Toolbar, item, text);
                    w.Line("[" + t.Index + "] " + (item.Order == ToolbarItemOrder.Secondary ? "menu" : "toolbar") + " \"" + text + "\"" + (item.IsEnabled ? "" : " (disabled)") + Missing(item.IconImageSource));
                }
            }
            foreach (var tabs in chain.OfType<TabbedPage>())
            {
                foreach (var child in tabs.Children)
                {
                    var t = w.Add(Kind.Tab, child, child.Title);
                    w.Line("[" + t.Index + "] tab \"" + child.Title + "\"" + (child == tabs.CurrentPage ? " (selected)" : ""));
                }
            }
            if (chain.Any(p => p.IsBusy))
            {
                w.Line("BUSY");
            }
            RenderPageContent(w, leaf);
        }

        static void RenderPageContent(Writer w, Page leaf)
        {
            switch (leaf)
            {
                case ContentPage content when content.Content != null:
                    RenderView(w, content.Content, false);
                    break;
                case TemplatedPage templated:
                    foreach (var child in ((IElementController)templated).LogicalChildren)
                    {
                        RenderElement(w, child, false);
                    }
                    break;
            }
        }

        static void RenderElement(Writer w, Element element, bool inRow)
        {
            if (element is View view)
            {
                RenderView(w, view, inRow);
            }
        }

        static bool Enabled(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement ve && !ve.IsEnabled)
                {
                    return false;
                }
                if (e is Cell cell && !cell.IsEnabled)
                {
                    return false;
                }
            }
            return true;
        }

        static string Disabled(Element element) => Enabled(element) ? "" : " (disabled)";

        static string Quote(string text) => "\"" + (text ?? "") + "\"";

        /// <summary>Prints one view and, for containers, its visible children in order.</summary>
        static void RenderView(Writer w, View view, bool inRow)
        {
            if (view == null || !view.IsVisible)
            {
                return;
            }
            if (view is ScrollView scroll)
            {
                AttachScroll(scroll);
            }
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null && !(view is Button) && !(view is ImageButton))
            {
                RenderRow(w, view, Kind.Tap, "tap", () => tap.SendTapped(view), view);
                return;
            }
            switch (view)
            {
                // The whole label becomes one target that fires only the first span's tap
                // recognizer it finds, whereas Xamarin.Forms on Android lets each span with its
                // own recognizer be tapped on its own.
                case Label label:
                    // A link inside the text (a span with its own tap) makes the label tappable, also
                    // inside a tappable row (a line of its own there).
                    var spanTap = label.FormattedText?.Spans.SelectMany(s => s.GestureRecognizers.OfType<TapGestureRecognizer>()).FirstOrDefault();
                    if (spanTap != null)
                    {
                        RenderRow(w, label, Kind.Tap, "tap", () => spanTap.SendTapped(label), label);
                        return;
                    }
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrWhiteSpace(text) && !inRow)
                    {
                        w.Line(text.Trim());
                    }
                    return;
                case Button button:
                    {
                        var name = !string.IsNullOrEmpty(button.Text) ? button.Text : ImageName(button.ImageSource);
                        var t = w.Add(Kind.Button, button, name);
                        w.Line("[" + t.Index + "] button " + Quote(name) + Disabled(button) + Background(button) + Missing(button.ImageSource));
                        return;
                    }
                case ImageButton imageButton:
                    {
                        var t = w.Add(Kind.Button, imageButton, ImageName(imageButton.Source));
                        w.Line("[" + t.Index + "] imagebutton " + Quote(t.Text) + Disabled(imageButton) + Background(imageButton) + Missing(imageButton.Source));
                        return;
                    }
                case SearchBar search:
                    {
                        var t = w.Add(Kind.Entry, search, search.Placeholder);
                        w.Line("[" + t.Index + "] search " + Quote(search.Placeholder) + ": " + search.Text + Disabled(search));
                        return;
                    }
                case InputView input when input is Entry || input is Editor:
                    {
                        var t = w.Add(Kind.Entry, input, input.Placeholder);
                        var value = input is Entry entry && entry.IsPassword ? new string('*', (input.Text ?? "").Length) : input.Text;
                        w.Line("[" + t.Index + "] " + (input is Entry ? "entry " : "editor ") + Quote(input.Placeholder) + ": " + value
                            + Disabled(input) + (input.IsReadOnly ? " (read-only)" : "") + Rendered(input));
                        return;
                    }
                case Picker picker:
                    {
                        var t = w.Add(Kind.Picker, picker, picker.Title);
                        var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                        w.Line("[" + t.Index + "] picker " + Quote(picker.Title) + ": " + selected + Disabled(picker));
                        return;
                    }
                case DatePicker date:
                    {
                        var t = w.Add(Kind.DatePicker, date, "date");
                        w.Line("[" + t.Index + "] date: " + date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format) + Disabled(date));
                        return;
                    }
                case TimePicker time:
                    {
                        var t = w.Add(Kind.TimePicker, time, "time");
                        w.Line("[" + t.Index + "] time: " + DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format) + Disabled(time));
                        return;
                    }
                case Switch toggle:
                    {
                        var t = w.Add(Kind.Switch, toggle, "switch");
                        w.Line("[" + t.Index + "] switch: " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle));
                        return;
                    }
                case CheckBox box:
                    {
                        var t = w.Add(Kind.CheckBox, box, "checkbox");
                        w.Line("[" + t.Index + "] checkbox: " + (box.IsChecked ? "[x]" : "[ ]") + Disabled(box));
                        return;
                    }
                case RadioButton radio:
                    {
                        var t = w.Add(Kind.Radio, radio, radio.Content?.ToString());
                        w.Line("[" + t.Index + "] radio " + Quote(t.Text) + ": " + (radio.IsChecked ? "(o)" : "( )") + Disabled(radio));
                        return;
                    }
                case Slider slider:
                    {
                        var t = w.Add(Kind.Slider, slider, "slider");
                        w.Line("[" + t.Index + "] slider: " + slider.Value.ToString(CultureInfo.InvariantCulture) + Disabled(slider));
                        return;
                    }
                case Stepper stepper:
                    {
                        var t = w.Add(Kind.Slider, stepper, "stepper");
                        w.Line("[" + t.Index + "] stepper: " + stepper.Value.ToString(CultureInfo.InvariantCulture) + Disabled(stepper));
                        return;
                    }
                case RatingBar rating:
                    {
                        var t = w.Add(Kind.Slider, rating, "rating");
                        w.Line("[" + t.Index + "] rating " + rating.Rating + "/" + rating.MaxRating + Disabled(rating));
                        return;
                    }
                case SignaturePad.Forms.SignaturePadView signature:
                    {
                        var t = w.Add(Kind.Signature, signature, "signature");
                        w.Line("[" + t.Index + "] signature: " + signature.Strokes.Count() + " stroke(s)" + Disabled(signature));
                        return;
                    }
                case Syncfusion.SfImageEditor.XForms.SfImageEditor imageEditor:
                    {
                        // The image editor takes the screen's sign as the signature pad does.
                        var t = w.Add(Kind.Signature, imageEditor, "image editor");
                        w.Line("[" + t.Index + "] image editor: " + System.IO.Path.GetFileName(ImageName(imageEditor.Source)) + ", " + imageEditor.Strokes.Count() + " stroke(s)" + Disabled(imageEditor));
                        return;
                    }
                case Maps.Map map:
                    {
                        // A map shows as its pins, each a line that a tap raises Clicked on.
                        var region = map.VisibleRegion;
                        w.Line("map: " + map.Pins.Count + " pin(s)" + (map.IsShowingUser ? ", showing you" : "")
                            + (region == null ? "" : ", around " + region.Center.Latitude.ToString(CultureInfo.InvariantCulture) + ","
                                + region.Center.Longitude.ToString(CultureInfo.InvariantCulture) + " (" + region.Radius.Kilometers.ToString(CultureInfo.InvariantCulture) + " km)"));
                        foreach (var pin in map.Pins.ToList())
                        {
                            var line = string.Join(" | ", new[] { pin.Label, pin.Address }.Where(s => !string.IsNullOrEmpty(s)));
                            var t = w.Add(Kind.Tap, pin, line, () => pin.SendTap());
                            w.Line("[" + t.Index + "] pin: " + line);
                        }
                        return;
                    }
                case Image image when image.Source != null:
                    w.Line("image: " + System.IO.Path.GetFileName(ImageName(image.Source)) + Missing(image.Source));
                    return;
                case WebView web:
                    w.Line("web: " + (web.Source as UrlWebViewSource)?.Url);
                    return;
                case Syncfusion.SfSchedule.XForms.SfSchedule schedule:
                    RenderSchedule(w, schedule);
                    return;
                case Syncfusion.SfPdfViewer.XForms.SfPdfViewer pdf:
                    w.Line("pdf: " + pdf.PageCount + " page(s)");
                    return;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning)
                    {
                        w.Line("(spinner)");
                    }
                    return;
                case ProgressBar progress:
                    w.Line("progress " + Math.Round(progress.Progress * 100) + "%");
                    return;
                case ListView list:
                    RenderListView(w, list);
                    return;
                case CarouselView carousel:
                    RenderItemsView(w, carousel);
                    return;
                case ItemsView items:
                    RenderItemsView(w, items);
                    return;
                case RefreshView refresh:
                    w.Refreshables.Add(refresh);
                    if (refresh.IsRefreshing)
                    {
                        w.Line("(refreshing)");
                    }
                    RenderView(w, refresh.Content, inRow);
                    return;
                case SwipeView swipe:
                    RenderView(w, swipe.Content, inRow);
                    // The swipe items of all four sides are always listed under the content as
                    // targets, whereas a Xamarin.Forms SwipeView on Android shows a side's items
                    // only after the user swipes toward that side.
                    foreach (var item in swipe.LeftItems.Concat(swipe.RightItems).Concat(swipe.TopItems).Concat(swipe.BottomItems).OfType<SwipeItem>())
                    {
                        var t = w.Add(Kind.Menu, item, item.Text);
                        w.Line("  [" + t.Index + "] swipe " + Quote(item.Text));
                    }
                    return;
            }
            foreach (var child in Children(view))
            {
                RenderElement(w, child, inRow);
            }
            if (!(view is Layout) && !(view is ContentView) && !(view is ScrollView) && !inRow)
            {
                // Views of other stand-ins (controls from other packages): show their text if they have one.
                var text = view.GetType().GetProperty("Text", typeof(string))?.GetValue(view) as string;
                if (!string.IsNullOrWhiteSpace(text))
                {
                    w.Line(text.Trim());
                }
            }
        }

        static readonly ConditionalWeakTable<ScrollView, object> s_scrollViews = new ConditionalWeakTable<ScrollView, object>();

        /// <summary>
        /// As the Android scroll view does: a scroll the app asks for (ScrollToAsync) ends at once,
        /// the text screen showing the whole page anyway.
        /// </summary>
        static void AttachScroll(ScrollView scroll)
        {
            if (s_scrollViews.TryGetValue(scroll, out _))
            {
                return;
            }
            s_scrollViews.Add(scroll, null);
            var controller = (IScrollViewController)scroll;
            controller.ScrollToRequested += (s, e) => controller.SendScrollFinished();
        }

        /// <summary>
        /// A schedule shows its month, then each visible date with its appointments (times and
        /// subject), each a line that a tap raises CellTapped on; `swipe` moves the dates.
        /// </summary>
        static void RenderSchedule(Writer w, Syncfusion.SfSchedule.XForms.SfSchedule schedule)
        {
            CultureInfo culture;
            try
            {
                culture = string.IsNullOrEmpty(schedule.Locale) ? CultureInfo.CurrentCulture : new CultureInfo(schedule.Locale);
            }
            catch (CultureNotFoundException)
            {
                culture = CultureInfo.InvariantCulture;
            }
            var days = schedule.VisibleDates;
            var t = w.Add(Kind.Schedule, schedule, "schedule");
            w.Line("[" + t.Index + "] schedule: " + (days.Count > 0 ? days[0].ToString("MMMM yyyy", culture) : "") + Disabled(schedule));
            foreach (var day in days)
            {
                w.Line(day.ToString("ddd yyyy-MM-dd", culture));
                foreach (var appointment in schedule.AppointmentsOf(day))
                {
                    var start = appointment.StartTime;
                    var end = appointment.EndTime;
                    var times = start.Date == end.Date
                        ? start.ToString("HH:mm", CultureInfo.InvariantCulture) + "-" + end.ToString("HH:mm", CultureInfo.InvariantCulture)
                        : start.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " - " + end.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                    var line = times + " | " + appointment.Subject;
                    var a = w.Add(Kind.Tap, appointment, line, () => schedule.SendCellTapped(appointment));
                    w.Line("  [" + a.Index + "] appointment: " + line + " bg=" + ColorName(appointment.Color));
                }
            }
        }

        /// <summary>The children in reading order (grids by row, then column).</summary>
        static IEnumerable<Element> Children(View view)
        {
            var children = ((IElementController)view).LogicalChildren.ToList();
            if (view is Grid)
            {
                children = children.OrderBy(c => c is BindableObject b ? Grid.GetRow(b) : 0).ThenBy(c => c is BindableObject b ? Grid.GetColumn(b) : 0).ToList();
            }
            return children;
        }

        /// <summary>A tappable row: one line with the texts inside, then its own interactive views.</summary>
        static void RenderRow(Writer w, Element content, Kind kind, string label, Action tap, object element, string extra = null)
        {
            var texts = new List<string>();
            CollectTexts(content, texts);
            if (!string.IsNullOrEmpty(extra))
            {
                texts.Add(extra);
            }
            if (texts.Count == 0)
            {
                texts.Add("(" + FirstImage(content) + ")");
            }
            var line = string.Join(" | ", texts);
            var t = w.Add(kind, element, line, tap);
            w.Line("[" + t.Index + "] " + label + ": " + line + Disabled(content));
            var indent = w.Indent;
            w.Indent += "  ";
            if (content is View view)
            {
                foreach (var child in view is Layout || view is ContentView || view is ScrollView ? Children(view) : Enumerable.Empty<Element>())
                {
                    RenderElement(w, child, true);
                }
            }
            w.Indent = indent;
        }

        /// <summary>The file of the first image inside (Image, ImageButton or another package's image view).</summary>
        static string FirstImage(Element element)
        {
            var source = element.GetType().GetProperty("Source", typeof(ImageSource))?.GetValue(element) as ImageSource;
            if (source != null)
            {
                return ImageName(source);
            }
            return ((IElementController)element).LogicalChildren.Select(FirstImage).FirstOrDefault(n => n != "image") ?? "image";
        }

        static void CollectTexts(Element element, List<string> texts)
        {
            if (element is VisualElement ve && !ve.IsVisible)
            {
                return;
            }
            string text = null;
            switch (element)
            {
                case Label label:
                    text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    break;
                case Button _:
                case InputView _:
                case Picker _:
                    return;
                case ItemsView _:
                case ListView _:
                    return;
            }
            if (!string.IsNullOrWhiteSpace(text))
            {
                texts.Add(text.Trim());
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                CollectTexts(child, texts);
            }
        }

        static void RenderListView(Writer w, ListView list)
        {
            var controller = (IListViewController)list;
            if (list.IsPullToRefreshEnabled)
            {
                w.Refreshables.Add(list);
            }
            if (list.IsRefreshing)
            {
                w.Line("(refreshing)");
            }
            if (controller.HeaderElement is View header)
            {
                RenderView(w, header, false);
            }
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    RenderCell(w, list, group.HeaderContent, null, true);
                    for (var i = 0; i < group.Count; i++)
                    {
                        var (gi, ii) = (g, i);
                        RenderCell(w, list, group[i], () => list.NotifyRowTapped(gi, ii, group[ii]), false);
                    }
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++)
                {
                    var index = i;
                    RenderCell(w, list, items[i], () => list.NotifyRowTapped(index, items[index]), false);
                }
            }
            if (controller.FooterElement is View footer)
            {
                RenderView(w, footer, false);
            }
        }

        static ConditionalWeakTable<object, object> s_appeared = new ConditionalWeakTable<object, object>();

        /// <summary>
        /// List rows drawn for the first time raise ItemAppearing (after the render, on the main queue):
        /// the text screen is tall enough for every row.
        /// </summary>
        static void SendCellsAppearing(Writer w)
        {
            // A recycling list makes new cells at each look, so a row is known by its item.
            var fresh = w.Cells.Where(c => !s_appeared.TryGetValue(c.BindingContext ?? c, out _)).ToList();
            if (fresh.Count == 0 || Looper.MainLooper == null)
            {
                return;
            }
            foreach (var cell in fresh)
            {
                if (!s_appeared.TryGetValue(cell.BindingContext ?? cell, out _))
                {
                    s_appeared.Add(cell.BindingContext ?? cell, null);
                }
            }
            Looper.MainLooper.Post(() =>
            {
                foreach (var cell in fresh)
                {
                    if (cell.Parent is ListView list)
                    {
                        list.SendCellAppearing(cell);
                    }
                }
            });
        }

        static void RenderCell(Writer w, ListView list, Cell cell, Action tap, bool header)
        {
            if (cell == null)
            {
                return;
            }
            w.Cells.Add(cell);
            switch (cell)
            {
                case ViewCell viewCell:
                    if (viewCell.View == null || !viewCell.View.IsVisible)
                    {
                        return;
                    }
                    if (header)
                    {
                        var texts = new List<string>();
                        CollectTexts(viewCell.View, texts);
                        w.Line("-- " + string.Join(" | ", texts) + " --");
                        return;
                    }
                    RenderRow(w, viewCell.View, Kind.Row, "row", tap, cell);
                    break;
                case TextCell textCell:
                    if (header)
                    {
                        w.Line("-- " + textCell.Text + " --");
                        return;
                    }
                    var line = string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(s => !string.IsNullOrEmpty(s)));
                    var t = w.Add(Kind.Row, cell, line, tap);
                    w.Line("[" + t.Index + "] row: " + line + Disabled(cell));
                    break;
                case SwitchCell switchCell:
                    {
                        var s = w.Add(Kind.Switch, switchCell, switchCell.Text);
                        w.Line("[" + s.Index + "] switch " + Quote(switchCell.Text) + ": " + (switchCell.On ? "on" : "off") + Disabled(cell));
                        break;
                    }
                case EntryCell entryCell:
                    {
                        var e = w.Add(Kind.Entry, entryCell, entryCell.Label);
                        w.Line("[" + e.Index + "] entry " + Quote(entryCell.Label) + ": " + entryCell.Text + Disabled(cell));
                        break;
                    }
            }
            foreach (var action in cell.ContextActions)
            {
                var a = w.Add(Kind.Menu, action, action.Text);
                w.Line("  [" + a.Index + "] action " + Quote(action.Text));
            }
        }

        /// <summary>CollectionView/CarouselView: realizes the item template per item, as the native list would.</summary>
        static void RenderItemsView(Writer w, ItemsView itemsView)
        {
            var source = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var realized = s_realized.GetOrCreateValue(itemsView);
            var grouped = itemsView is GroupableItemsView g && g.IsGrouped;
            var wanted = new List<object>();
            foreach (var item in source)
            {
                wanted.Add(item);
                if (grouped && item is IEnumerable group && !(item is string))
                {
                    wanted.AddRange(group.Cast<object>());
                }
            }
            foreach (var stale in realized.Keys.Where(k => !wanted.Contains(k)).ToList())
            {
                itemsView.RemoveLogicalChild(realized[stale]);
                realized.Remove(stale);
            }
            if (source.Count == 0)
            {
                var empty = itemsView.EmptyView;
                if (empty is View emptyView)
                {
                    RenderView(w, emptyView, false);
                }
                else if (itemsView.EmptyViewTemplate != null)
                {
                    RenderView(w, Realize(itemsView, realized, itemsView.EmptyViewTemplate, empty ?? itemsView, false), false);
                }
                else if (empty != null)
                {
                    w.Line(empty.ToString());
                }
                return;
            }
            if (itemsView is CarouselView carousel)
            {
                var position = Math.Max(0, Math.Min(carousel.Position, source.Count - 1));
                w.Line("carousel " + (position + 1) + "/" + source.Count);
                RenderView(w, Realize(itemsView, realized, itemsView.ItemTemplate, source[position], false), false);
                return;
            }
            var collection = itemsView as SelectableItemsView;
            foreach (var item in source)
            {
                if (grouped && item is IEnumerable group && !(item is string))
                {
                    var groupable = (GroupableItemsView)itemsView;
                    if (groupable.GroupHeaderTemplate != null)
                    {
                        var texts = new List<string>();
                        CollectTexts(Realize(itemsView, realized, groupable.GroupHeaderTemplate, item, true), texts);
                        w.Line("-- " + string.Join(" | ", texts) + " --");
                    }
                    foreach (var child in group)
                    {
                        RenderItem(w, itemsView, collection, realized, child);
                    }
                    continue;
                }
                RenderItem(w, itemsView, collection, realized, item);
            }
        }

        static void RenderItem(Writer w, ItemsView itemsView, SelectableItemsView collection, Dictionary<object, View> realized, object item)
        {
            var view = Realize(itemsView, realized, itemsView.ItemTemplate, item, false);
            if (collection != null && collection.SelectionMode != SelectionMode.None)
            {
                var selected = collection.SelectionMode == SelectionMode.Single ? Equals(collection.SelectedItem, item) : collection.SelectedItems?.Contains(item) == true;
                RenderRow(w, view, Kind.Row, "row", () =>
                {
                    if (collection.SelectionMode == SelectionMode.Single)
                    {
                        collection.SelectedItem = item;
                    }
                    else
                    {
                        var list = collection.SelectedItems?.ToList() ?? new List<object>();
                        if (!list.Remove(item))
                        {
                            list.Add(item);
                        }
                        collection.SelectedItems = list;
                    }
                }, view, selected ? "(selected)" : null);
                return;
            }
            RenderView(w, view, false);
        }

        /// <summary>The view of one item, created once from its template and kept with the items view.</summary>
        static View Realize(ItemsView itemsView, Dictionary<object, View> realized, DataTemplate template, object item, bool header)
        {
            var key = header ? (object)new HeaderKey(item) : item ?? itemsView;
            if (realized.TryGetValue(key, out var view))
            {
                return view;
            }
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, itemsView);
            }
            var content = template?.CreateContent();
            view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            itemsView.AddLogicalChild(view);
            realized[key] = view;
            return view;
        }

        sealed class HeaderKey
        {
            readonly object _group;

            public HeaderKey(object group)
            {
                _group = group;
            }

            public override bool Equals(object obj) => obj is HeaderKey other && ReferenceEquals(other._group, _group);

            public override int GetHashCode() => RuntimeHelpers.GetHashCode(_group);
        }

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return font.Glyph;
                case null:
                    return "";
                default:
                    return "image";
            }
        }

        /// <summary>
        /// " (missing)" after a picture the app does not hold: a file that is not there, or a name
        /// that no drawable or mipmap of the app's Resources/ has (Android would show nothing).
        /// </summary>
        static string Missing(ImageSource source)
        {
            if (!(source is FileImageSource file) || string.IsNullOrEmpty(file.File))
            {
                return "";
            }
            if (System.IO.Path.IsPathRooted(file.File))
            {
                return System.IO.File.Exists(file.File) ? "" : " (missing)";
            }
            // Android resource names are lower case.
            var name = System.IO.Path.GetFileNameWithoutExtension(file.File).ToLowerInvariant();
            var resources = System.IO.Path.Combine(global::Android.Content.PM.PackageManager.AppDirectory, "Resources");
            return new[] { "drawable", "mipmap" }.Select(d => System.IO.Path.Combine(resources, d))
                .Any(d => System.IO.Directory.Exists(d) && System.IO.Directory.EnumerateFiles(d, name + ".*").Any()) ? "" : " (missing)";
        }

        static string Background(VisualElement element)
        {
            var color = element.BackgroundColor;
            return color.IsDefault ? "" : " bg=" + ColorName(color);
        }

        static Dictionary<string, string> s_colorNames;

        /// <summary>The Xamarin.Forms colour name of a colour (LightGray), else its hex (#RRGGBB or #AARRGGBB).</summary>
        public static string ColorName(Color color)
        {
            if (s_colorNames == null)
            {
                var names = new Dictionary<string, string>();
                foreach (var field in typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(Color)))
                {
                    var hex = ((Color)field.GetValue(null)).ToHex();
                    if (!names.ContainsKey(hex) && field.Name != "Default" && field.Name != "Accent")
                    {
                        names[hex] = field.Name;
                    }
                }
                s_colorNames = names;
            }
            var text = color.ToHex();
            if (s_colorNames.TryGetValue(text, out var name))
            {
                return name;
            }
            return text.StartsWith("#FF", StringComparison.Ordinal) ? "#" + text.Substring(3) : text;
        }

        static string Loading()
        {
            var dialogs = Acr.UserDialogs.UserDialogs.Instance as Acr.UserDialogs.UserDialogsImplementation;
            return dialogs?.LoadingTitle;
        }

        /// <summary>The URIs the app opened (browser, mail, maps, dialer) during the last command.</summary>
        static IEnumerable<string> OpenedByCommand()
        {
            lock (Xamarin.Essentials.Launcher.Opened)
            {
                return Xamarin.Essentials.Launcher.Opened.Skip(s_openedSeen).Select(u => "OPENED: " + u).ToList();
            }
        }

        static int s_openedSeen;

        static IEnumerable<string> UserDialogToasts()
        {
            return (Acr.UserDialogs.UserDialogs.Instance as Acr.UserDialogs.UserDialogsImplementation)?.Toasts ?? new string[0];
        }
    }
}
