// Stand-in for Android.Appwidget and the remote views of Android.Widget (AppWidgetProvider,
// AppWidgetManager, RemoteViews, RemoteViewsService): the app's home-screen widget as the home screen
// hosts it. Its layout is read from the app's resources, its list filled by the app's factory, and a
// tap on a row sends the list's pending intent with the row's fill-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Widget;

namespace Android.Appwidget
{
    /// <summary>A receiver that turns APPWIDGET_UPDATE into OnUpdate.</summary>
    public class AppWidgetProvider : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent?.Action == AppWidgetManager.ActionAppwidgetUpdate)
            {
                var ids = intent.Extras?.GetIntArray(AppWidgetManager.ExtraAppwidgetIds);
                if (ids != null && ids.Length > 0)
                {
                    OnUpdate(context, AppWidgetManager.GetInstance(context), ids);
                }
            }
        }

        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
        }
    }

    /// <summary>The widgets on the home screen and the views their providers gave them.</summary>
    public sealed class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        public const string ExtraAppwidgetIds = "appWidgetIds";
        public const string MetaDataAppwidgetProvider = "android.appwidget.provider";

        static readonly AppWidgetManager s_instance = new AppWidgetManager();
        static readonly SortedDictionary<int, HostedWidget> s_widgets = new SortedDictionary<int, HostedWidget>();
        static int s_nextId = 1;

        public static AppWidgetManager GetInstance(Context context) => s_instance;

        public int[] GetAppWidgetIds(ComponentName provider) => s_widgets.Values.Where(w => w.Provider == provider.Type).Select(w => w.Id).ToArray();

        public void UpdateAppWidget(int appWidgetId, RemoteViews views)
        {
            if (s_widgets.TryGetValue(appWidgetId, out var widget))
            {
                widget.Apply(views);
            }
        }

        /// <summary>The collection views of those widgets ask their factory for the data again.</summary>
        public void NotifyAppWidgetViewDataChanged(int[] appWidgetIds, int viewId)
        {
            foreach (var id in appWidgetIds ?? new int[0])
            {
                if (s_widgets.TryGetValue(id, out var widget))
                {
                    widget.Reload(viewId);
                }
            }
        }

        internal static IReadOnlyCollection<HostedWidget> Widgets => s_widgets.Values;

        /// <summary>
        /// The home screen: the user adds the app's widget when none is there yet (the first receiver
        /// with a widget provider's meta-data), then the system updates every widget
        /// (APPWIDGET_UPDATE, as at each update period).
        /// </summary>
        internal static void UpdateHomeScreen()
        {
            if (s_widgets.Count == 0)
            {
                var provider = PackageManager.ReceiversFor(ActionAppwidgetUpdate)
                    .FirstOrDefault(t => PackageManager.MetaData(t, MetaDataAppwidgetProvider) != null)
                    ?? throw new InvalidOperationException("the app has no home-screen widget");
                // The provider info must exist and name the layout shown until the first update.
                var info = ResourceTable.Xml(PackageManager.MetaData(provider, MetaDataAppwidgetProvider));
                var initial = (string)info.Attribute(XNamespace.Get("http://schemas.android.com/apk/res/android") + "initialLayout")
                    ?? throw new InvalidOperationException("the widget's provider info has no initialLayout");
                ResourceTable.Xml(initial);
                s_widgets.Add(s_nextId, new HostedWidget(s_nextId, provider));
                s_nextId++;
            }
            foreach (var group in s_widgets.Values.GroupBy(w => w.Provider).ToList())
            {
                var update = new Intent(Application.Context, group.Key).SetAction(ActionAppwidgetUpdate)
                    .PutExtra(ExtraAppwidgetIds, group.Select(w => w.Id).ToArray());
                Application.Context.SendBroadcast(update);
            }
        }

        /// <summary>A new phone: no widget; the old one's list services went with its process, unwarned.</summary>
        internal static void Reset()
        {
            s_widgets.Clear();
            s_nextId = 1;
        }
    }

    /// <summary>One widget on the home screen: its views, and the rows of its collection views.</summary>
    internal sealed class HostedWidget
    {
        public HostedWidget(int id, Type provider)
        {
            Id = id;
            Provider = provider;
        }

        public int Id { get; }

        public Type Provider { get; }

        public string Label => PackageManager.Attribute<BroadcastReceiverAttribute>(Provider)?.Label ?? Provider.Name;

        public RemoteViews Views { get; private set; }

        /// <summary>Android's text when the views cannot be applied to the layout.</summary>
        public string Error { get; private set; }

        public Dictionary<int, HostedList> Lists { get; } = new Dictionary<int, HostedList>();

        /// <summary>
        /// Applies the views; a collection view bound to the same service intent as before keeps its
        /// factory (and rows), as AbsListView.setRemoteViewsAdapter does.
        /// </summary>
        public void Apply(RemoteViews views)
        {
            Views = views;
            Error = null;
            try
            {
                views.Check();
                foreach (var adapter in views.Adapters)
                {
                    if (Lists.TryGetValue(adapter.Key, out var list) && list.Key == adapter.Value.FilterKey)
                    {
                        continue;
                    }
                    list?.Dispose();
                    Lists[adapter.Key] = HostedList.Bind(adapter.Value);
                }
                foreach (var gone in Lists.Keys.Where(k => !views.Adapters.ContainsKey(k)).ToList())
                {
                    Lists[gone].Dispose();
                    Lists.Remove(gone);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Widget " + Id + ": " + ex);
                Error = "Problem loading widget";
            }
        }

        public void Reload(int viewId)
        {
            if (!Lists.TryGetValue(viewId, out var list))
            {
                return;
            }
            try
            {
                list.Load();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Widget " + Id + ": " + ex);
                Error = "Problem loading widget";
            }
        }

        /// <summary>A tap on a row: the list's pending intent template is sent with the row's fill-in intent.</summary>
        public void Tap(int viewId, int position)
        {
            var row = Lists[viewId].Rows[position];
            if (Views.Templates.TryGetValue(viewId, out var template) && row.FillIns.Count > 0)
            {
                template.Send(row.FillIns.Values.First());
            }
        }
    }

    /// <summary>A collection view's connection to the app's RemoteViewsService and the rows it gave.</summary>
    internal sealed class HostedList
    {
        Service _service;

        public string Key { get; private set; }

        public RemoteViewsService.IRemoteViewsFactory Factory { get; private set; }

        public List<RemoteViews> Rows { get; private set; } = new List<RemoteViews>();

        /// <summary>Binds the service the intent names (it must be guarded by BIND_REMOTEVIEWS) and loads the rows.</summary>
        public static HostedList Bind(Intent intent)
        {
            var type = intent.Component;
            if (type == null || !typeof(RemoteViewsService).IsAssignableFrom(type)
                || PackageManager.Attribute<ServiceAttribute>(type)?.Permission != "android.permission.BIND_REMOTEVIEWS")
            {
                throw new SecurityException("Selected service does not require android.permission.BIND_REMOTEVIEWS: " + intent);
            }
            var service = (RemoteViewsService)Activator.CreateInstance(type);
            service.OnCreate();
            var list = new HostedList { Key = intent.FilterKey, _service = service, Factory = service.OnGetViewFactory(intent) };
            list.Factory.OnCreate();
            list.Load();
            return list;
        }

        /// <summary>OnDataSetChanged, then Count rows from GetViewAt.</summary>
        public void Load()
        {
            Factory.OnDataSetChanged();
            Rows = Enumerable.Range(0, Factory.Count).Select(Factory.GetViewAt).Where(r => r != null).ToList();
        }

        public void Dispose()
        {
            Factory.OnDestroy();
            _service.OnDestroy();
        }
    }

    internal class SecurityException : Exception
    {
        public SecurityException(string message)
            : base(message)
        {
        }
    }
}

namespace Android.Widget
{
    /// <summary>
    /// Views another process (the home screen) inflates from the app's layout, with the values the
    /// app set on them by id.
    /// </summary>
    public class RemoteViews : Java.Lang.Object
    {
        List<LayoutNode> _nodes;
        readonly List<int> _used = new List<int>();

        public RemoteViews(string packageName, int layoutId)
        {
            Package = packageName;
            LayoutId = layoutId;
        }

        public string Package { get; }

        public int LayoutId { get; }

        internal Dictionary<int, string> Texts { get; } = new Dictionary<int, string>();

        internal Dictionary<int, Android.Graphics.Color> Colors { get; } = new Dictionary<int, Android.Graphics.Color>();

        internal Dictionary<int, int> Images { get; } = new Dictionary<int, int>();

        internal Dictionary<int, int> EmptyViews { get; } = new Dictionary<int, int>();

        internal Dictionary<int, Intent> Adapters { get; } = new Dictionary<int, Intent>();

        internal Dictionary<int, PendingIntent> Templates { get; } = new Dictionary<int, PendingIntent>();

        internal Dictionary<int, Intent> FillIns { get; } = new Dictionary<int, Intent>();

        /// <summary>The layout's views in document order (inflated when first needed, as on apply).</summary>
        internal List<LayoutNode> Nodes => _nodes ?? (_nodes = LayoutNode.Inflate(LayoutId));

        public void SetTextViewText(int viewId, string text) => Set(viewId, Texts, text);

        public void SetTextColor(int viewId, Android.Graphics.Color color) => Set(viewId, Colors, color);

        public void SetImageViewResource(int viewId, int srcId) => Set(viewId, Images, srcId);

        public void SetEmptyView(int viewId, int emptyViewId)
        {
            _used.Add(emptyViewId);
            Set(viewId, EmptyViews, emptyViewId);
        }

        public void SetRemoteAdapter(int viewId, Intent intent) => Set(viewId, Adapters, intent.Copy());

        public void SetPendingIntentTemplate(int viewId, PendingIntent pendingIntentTemplate) => Set(viewId, Templates, pendingIntentTemplate);

        public void SetOnClickFillInIntent(int viewId, Intent fillInIntent) => Set(viewId, FillIns, fillInIntent.Copy());

        void Set<T>(int viewId, Dictionary<int, T> values, T value)
        {
            _used.Add(viewId);
            values[viewId] = value;
        }

        /// <summary>Applying fails, as on Android, when a view the app set something on is not in the layout.</summary>
        internal void Check()
        {
            foreach (var id in _used.Distinct())
            {
                if (!Nodes.Any(n => n.IdValue == id))
                {
                    throw new InvalidOperationException("view id 0x" + id.ToString("x") + " can't be found in layout " + ResourceTable.Name(LayoutId).Name);
                }
            }
        }

        /// <summary>What a view shows: a text view its text, an image view its drawable's name.</summary>
        internal string Shown(LayoutNode node)
        {
            if (node.IsImage)
            {
                return Images.TryGetValue(node.IdValue, out var image) ? ResourceTable.Name(image).Name : node.Src;
            }
            if (node.IsText)
            {
                return Texts.TryGetValue(node.IdValue, out var text) ? text : node.Text;
            }
            return null;
        }

        /// <summary>The texts and images of the views, in layout order.</summary>
        internal string Line() => string.Join(" | ", Nodes.Select(Shown).Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim()));
    }

    /// <summary>A view of a layout file: its class, id and the text or image the file gives it.</summary>
    internal sealed class LayoutNode
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public string Kind;
        public int IdValue;
        public string Text;
        public string Src;

        public bool IsText => Kind.EndsWith("TextView", StringComparison.Ordinal) || Kind == "Button" || Kind == "EditText";

        public bool IsImage => Kind.EndsWith("ImageView", StringComparison.Ordinal);

        public static List<LayoutNode> Inflate(int layoutId)
        {
            return ResourceTable.Xml(layoutId).DescendantsAndSelf().Select(e =>
            {
                var id = ((string)e.Attribute(AndroidNs + "id"))?.Split('/').Last();
                return new LayoutNode
                {
                    Kind = e.Name.LocalName.Split('.').Last(),
                    IdValue = id == null ? 0 : ResourceTable.Id("id", id),
                    Text = ResourceTable.Resolve((string)e.Attribute(AndroidNs + "text")),
                    Src = ((string)e.Attribute(AndroidNs + "src"))?.Split('/').Last(),
                };
            }).ToList();
        }
    }

    /// <summary>A service giving a collection view of a widget its rows.</summary>
    public abstract class RemoteViewsService : Service
    {
        public abstract IRemoteViewsFactory OnGetViewFactory(Intent intent);

        public interface IRemoteViewsFactory
        {
            int Count { get; }
            bool HasStableIds { get; }
            RemoteViews LoadingView { get; }
            int ViewTypeCount { get; }
            long GetItemId(int position);
            RemoteViews GetViewAt(int position);
            void OnCreate();
            void OnDataSetChanged();
            void OnDestroy();
        }
    }
}
