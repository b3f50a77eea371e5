// Stand-in for what the phone shows and does outside the app's pages: the home screen with the app's
// widget, the car's screen (Android Auto), the gallery an activity was started for, broadcasts and
// notification taps; drawn and driven by the same text screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Appwidget;
using Android.Content;
using AndroidX.Car.App;
using AndroidX.Car.App.Model;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class Screen
    {
        static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic", ".heif" };
        static ConditionalWeakTable<VisualElement, EntryRenderer> s_renderers = new ConditionalWeakTable<VisualElement, EntryRenderer>();

        /// <summary>The commands of the phone outside the app's pages (the help's second part).</summary>
        public const string DeviceHelp =
            "widget                  the home screen: adds the app's widget if needed and updates it (tap a row)\n" +
            "auto [off]              connect the car: Android Auto shows the app's car screen (off: disconnect)\n" +
            "broadcast <action>      send an implicit broadcast (the app's registered receivers get it)\n" +
            "notification push <key=value>...   tap a push notification with that data\n" +
            "notification local <data>          tap a local notification with that returning data\n" +
            "choose [file...]        the open gallery returns these pictures (none: cancel)";

        static readonly string[] DeviceVerbs = { "widget", "auto", "broadcast", "notification", "choose" };

        /// <summary>The car, the gallery or the home screen is in front of the app's pages.</summary>
        static bool DeviceInFront => CarHost.Connected || ActivityTaskManager.Chooser != null || ActivityTaskManager.HomeInFront;

        /// <summary>A new phone: no widget, no car, no gallery open.</summary>
        static void ResetDevice()
        {
            AppWidgetManager.Reset();
            CarHost.Reset();
            ActivityTaskManager.Reset();
            Broadcasts.Reset();
            s_renderers = new ConditionalWeakTable<VisualElement, EntryRenderer>();
        }

        /// <summary>Starts the phone on its home screen: the app's process runs, not its activity.</summary>
        public static void ShowHome() => ActivityTaskManager.ShowHome();

        static bool RunDevice(string verb, string rest)
        {
            switch (verb)
            {
                case "back":
                    return DeviceBack();
                case "up":
                    if (CarHost.Connected)
                    {
                        CarHost.Back();
                        return true;
                    }
                    return DeviceInFront ? throw new ScreenException("the app is not in front") : false;
                case "widget":
                    NoDialog();
                    ActivityTaskManager.ShowHome();
                    AppWidgetManager.UpdateHomeScreen();
                    return true;
                case "auto":
                    if (rest == "off")
                    {
                        CarHost.Disconnect();
                    }
                    else
                    {
                        try
                        {
                            CarHost.Connect();
                        }
                        catch (System.Security.SecurityException ex)
                        {
                            throw new ScreenException(ex.Message);
                        }
                    }
                    return true;
                case "broadcast":
                    if (rest.Length == 0)
                    {
                        throw new ScreenException("usage: broadcast <action>");
                    }
                    global::Android.App.Application.Context.SendBroadcast(new Intent(Unquote(rest)));
                    return true;
                case "notification":
                    Notification(rest);
                    return true;
                case "choose":
                    Choose(rest);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// "notification push k=v…" / "notification local data": away from the app (the home screen),
        /// the user taps a notification; its intent starts the app's activity.
        /// </summary>
        static void Notification(string arg)
        {
            var space = arg.IndexOf(' ');
            var kind = space < 0 ? arg : arg.Substring(0, space);
            var rest = space < 0 ? "" : arg.Substring(space + 1).Trim();
            Intent intent;
            if (kind == "push")
            {
                var data = new Dictionary<string, string>();
                foreach (var pair in rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var equals = pair.IndexOf('=');
                    if (equals <= 0)
                    {
                        throw new ScreenException("usage: notification push <key=value>...");
                    }
                    data[pair.Substring(0, equals)] = pair.Substring(equals + 1);
                }
                intent = Plugin.FirebasePushNotification.FirebasePushNotificationManager.TapIntent(data);
            }
            else if (kind == "local")
            {
                // The tapped local notification always carries NotificationId 1 here, whatever id
                // the app gave the notification it scheduled. On a phone, the tap brings back the
                // request of the notification that was actually shown, with its own id.
                intent = Plugin.LocalNotification.LocalNotificationCenter.TapIntent(new Plugin.LocalNotification.NotificationRequest { NotificationId = 1, ReturningData = Unquote(rest) });
            }
            else
            {
                throw new ScreenException("usage: notification push <key=value>... | notification local <data>");
            }
            NoDialog();
            ActivityTaskManager.ShowHome();
            global::Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// "choose file…": the open gallery adds the files to the media store and returns their
        /// documents (several as ClipData when the app allowed several); "choose" alone cancels.
        /// </summary>
        static void Choose(string arg)
        {
            var pending = ActivityTaskManager.Chooser ?? throw new ScreenException("no gallery is open");
            var paths = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Unquote).ToList();
            if (paths.Count == 0)
            {
                ActivityTaskManager.FinishChooser(Result.Canceled, null);
                return;
            }
            var missing = paths.FirstOrDefault(p => !File.Exists(p));
            if (missing != null)
            {
                throw new ScreenException("no file '" + missing + "'");
            }
            if (paths.Any(p => !ImageExtensions.Contains(Path.GetExtension(p).ToLowerInvariant())))
            {
                throw new ScreenException("the gallery shows pictures only");
            }
            var several = pending.Target.GetBooleanExtra(Intent.ExtraAllowMultiple, false);
            if (paths.Count > 1 && !several)
            {
                throw new ScreenException("the app lets the user choose one picture");
            }
            var uris = paths.Select(p =>
            {
                var media = global::Android.Provider.MediaStore.Images.Media.InsertImage(null, p, Path.GetFileName(p), null);
                var id = media.Substring(media.LastIndexOf('/') + 1);
                // Every chosen picture comes back as a media-documents URI of the form image:<id>,
                // built from the id at the end of the inserted media path. On a phone, the picker
                // app that handled the request decides the form of the URIs it returns.
                return global::Android.Provider.DocumentsContract.BuildDocumentUri("com.android.providers.media.documents", "image:" + id);
            }).ToList();
            var data = new Intent();
            if (several)
            {
                var clip = new ClipData("images", new[] { "image/*" }, new ClipData.Item(uris[0]));
                foreach (var uri in uris.Skip(1))
                {
                    clip.AddItem(new ClipData.Item(uri));
                }
                data.ClipData = clip;
            }
            else
            {
                data.Data = uris[0];
            }
            ActivityTaskManager.FinishChooser(Result.Ok, data);
        }

        /// <summary>Back on the car pops its screen; on the gallery it cancels; on the home screen it does nothing.</summary>
        static bool DeviceBack()
        {
            if (CarHost.Connected)
            {
                CarHost.Back();
                return true;
            }
            if (ActivityTaskManager.Chooser != null)
            {
                ActivityTaskManager.FinishChooser(Result.Canceled, null);
                return true;
            }
            return ActivityTaskManager.HomeInFront;
        }

        /// <summary>Draws the car, else the gallery, else the home screen.</summary>
        static void RenderDevice(Writer w)
        {
            var chooser = ActivityTaskManager.Chooser;
            if (CarHost.Connected)
            {
                RenderCar(w);
            }
            else if (chooser != null)
            {
                w.Line("== " + (chooser.Title ?? "Gallery") + " [Gallery] ==");
                w.Line("pictures (" + chooser.Target.Type + (chooser.Target.GetBooleanExtra(Intent.ExtraAllowMultiple, false) ? ", several" : "") + "): choose <file>...");
            }
            else
            {
                RenderHome(w);
            }
        }

        static void RenderHome(Writer w)
        {
            w.Line("== Home screen ==");
            var context = global::Android.App.Application.Context;
            var launch = context?.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            if (launch != null)
            {
                // Here the launch intent's Component is a .NET type, and its ActivityAttribute
                // label names the app. On Android, Component is a ComponentName, and the launcher
                // takes the label from the installed app's manifest.
                var label = launch.Component.GetCustomAttributes(typeof(ActivityAttribute), false).OfType<ActivityAttribute>().First().Label;
                var app = w.Add(Kind.Tap, launch, label, () => context.StartActivity(launch));
                w.Line("[" + app.Index + "] app " + Quote(label));
            }
            foreach (var widget in AppWidgetManager.Widgets)
            {
                w.Line("widget " + Quote(widget.Label) + ":");
                var indent = w.Indent;
                w.Indent += "  ";
                if (widget.Error != null || widget.Views == null)
                {
                    w.Line(widget.Error ?? "(loading)");
                }
                else
                {
                    RenderWidget(w, widget);
                }
                w.Indent = indent;
            }
        }

        /// <summary>The widget's views in layout order: a list's rows, or its empty view when it has none.</summary>
        static void RenderWidget(Writer w, HostedWidget widget)
        {
            var views = widget.Views;
            var emptyOf = views.EmptyViews.ToDictionary(e => e.Value, e => e.Key);
            foreach (var node in views.Nodes)
            {
                if (widget.Lists.TryGetValue(node.IdValue, out var list))
                {
                    for (var i = 0; i < list.Rows.Count; i++)
                    {
                        var (viewId, position) = (node.IdValue, i);
                        var line = list.Rows[i].Line();
                        var t = w.Add(Kind.Row, list.Rows[i], line, () => widget.Tap(viewId, position));
                        w.Line("[" + t.Index + "] row: " + line);
                    }
                    continue;
                }
                if (node.IdValue != 0 && emptyOf.TryGetValue(node.IdValue, out var listId)
                    && widget.Lists.TryGetValue(listId, out var owner) && owner.Rows.Count > 0)
                {
                    continue;
                }
                var shown = views.Shown(node);
                if (!string.IsNullOrWhiteSpace(shown))
                {
                    w.Line(shown.Trim());
                }
            }
        }

        static void RenderCar(Writer w)
        {
            var screen = CarHost.Top;
            switch (screen?.Template)
            {
                case ListTemplate list:
                    w.Line("== Android Auto: " + list.Title + " ==");
                    CarHeader(w, list.HeaderAction);
                    foreach (var row in list.SingleList.Items.OfType<Row>())
                    {
                        CarRow(w, row);
                    }
                    break;
                case PaneTemplate pane:
                    w.Line("== Android Auto: " + pane.Title + " ==");
                    CarHeader(w, pane.HeaderAction);
                    foreach (var row in pane.Pane.Rows)
                    {
                        CarRow(w, row);
                    }
                    foreach (var action in pane.Pane.Actions)
                    {
                        var t = w.Add(Kind.Button, action, action.Title, () => action.OnClickListener?.OnClick());
                        w.Line("[" + t.Index + "] action " + Quote(action.Title));
                    }
                    break;
                default:
                    w.Line("== Android Auto ==");
                    w.Line("(loading)");
                    break;
            }
        }

        /// <summary>The header's back action pops the screen; the app icon only shows.</summary>
        static void CarHeader(Writer w, AndroidX.Car.App.Model.Action header)
        {
            if (header == AndroidX.Car.App.Model.Action.Back)
            {
                var t = w.Add(Kind.Up, header, "back", CarHost.Back);
                w.Line("[" + t.Index + "] back");
            }
        }

        static void CarRow(Writer w, Row row)
        {
            var line = string.Join(" | ", new[] { row.Title }.Concat(row.Texts));
            if (row.OnClickListener == null)
            {
                w.Line(line);
                return;
            }
            var t = w.Add(Kind.Row, row, line, () => row.OnClickListener.OnClick());
            w.Line("[" + t.Index + "] row: " + line + (row.IsBrowsable ? " >" : ""));
        }

        /// <summary>
        /// The renderer the app exported for a view (Forms.Init registered it), made once for the view:
        /// what its Control draws shows after the view's line.
        /// </summary>
        static string Rendered(VisualElement element)
        {
            var type = Internals.Registrar.Registered.GetHandlerTypeForObject(element);
            // Only renderers derived from EntryRenderer are built here, and each is made once per
            // view and cached. A view whose exported renderer is of any other type adds nothing to
            // its line, whereas Xamarin.Forms would create and use that renderer as well.
            if (type == null || !typeof(EntryRenderer).IsAssignableFrom(type))
            {
                return "";
            }
            if (!s_renderers.TryGetValue(element, out var renderer))
            {
                renderer = (EntryRenderer)(type.GetConstructor(new[] { typeof(Context) }) != null
                    ? Activator.CreateInstance(type, (Context)s_activity)
                    : Activator.CreateInstance(type));
                renderer.SetElement(element);
                s_renderers.Add(element, renderer);
            }
            var control = renderer.Control;
            var shape = control?.Background as global::Android.Graphics.Drawables.GradientDrawable;
            var border = shape == null ? "" : " border=" + shape.StrokeColor + " " + shape.StrokeWidth + "px radius=" + shape.CornerRadius;
            return control == null ? "" : border + " padding=" + control.PaddingLeft + "," + control.PaddingTop + "," + control.PaddingRight + "," + control.PaddingBottom;
        }
    }
}
