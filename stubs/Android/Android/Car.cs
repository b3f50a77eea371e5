// Stand-in for AndroidX.Lifecycle and AndroidX.Car.App (the Android for Cars App Library): the app's
// car app service, its session and its screens as the phone's Android Auto host drives them, with the
// lifecycle events, the templates the screens give and the intents they start.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace AndroidX.Lifecycle
{
    /// <summary>
    /// Imitates the car app library and its lifecycle types so the launcher can play the phone's
    /// car host. CarHost builds the app's car app service and session, pushes the first screen and
    /// dispatches lifecycle events, and each screen's template is kept in Screen.Template.
    /// Everything runs inside the app's process, and StartCarApp and CarToast only add notice
    /// lines.
    /// </summary>
    public interface ILifecycleObserver
    {
    }

    public interface ILifecycleEventObserver : ILifecycleObserver
    {
        void OnStateChanged(ILifecycleOwner source, Lifecycle.Event e);
    }

    public interface ILifecycleOwner
    {
        Lifecycle Lifecycle { get; }
    }

    public abstract class Lifecycle : Java.Lang.Object
    {
        public abstract State CurrentState { get; }

        public abstract void AddObserver(ILifecycleObserver observer);

        public abstract void RemoveObserver(ILifecycleObserver observer);

        public sealed class State : Java.Lang.Object
        {
            State(string name, int order)
            {
                Name = name;
                Order = order;
            }

            internal string Name { get; }
            internal int Order { get; }

            public static State Destroyed { get; } = new State("DESTROYED", 0);
            public static State Initialized { get; } = new State("INITIALIZED", 1);
            public static State Created { get; } = new State("CREATED", 2);
            public static State Started { get; } = new State("STARTED", 3);
            public static State Resumed { get; } = new State("RESUMED", 4);

            public override string ToString() => Name;
        }

        public sealed class Event : Java.Lang.Object
        {
            Event(string name, State target)
            {
                Name = name;
                Target = target;
            }

            internal string Name { get; }

            /// <summary>The state the owner is in after the event.</summary>
            internal State Target { get; }

            public static Event OnCreate { get; } = new Event("ON_CREATE", State.Created);
            public static Event OnStart { get; } = new Event("ON_START", State.Started);
            public static Event OnResume { get; } = new Event("ON_RESUME", State.Resumed);
            public static Event OnPause { get; } = new Event("ON_PAUSE", State.Started);
            public static Event OnStop { get; } = new Event("ON_STOP", State.Created);
            public static Event OnDestroy { get; } = new Event("ON_DESTROY", State.Destroyed);

            public override string ToString() => Name;
        }
    }

    /// <summary>A lifecycle its owner moves; an observer added late gets the events it missed.</summary>
    public class LifecycleRegistry : Lifecycle
    {
        readonly ILifecycleOwner _owner;
        readonly List<ILifecycleObserver> _observers = new List<ILifecycleObserver>();
        State _state = State.Initialized;

        public LifecycleRegistry(ILifecycleOwner provider)
        {
            _owner = provider;
        }

        public override State CurrentState => _state;

        public override void AddObserver(ILifecycleObserver observer)
        {
            _observers.Add(observer);
            // Adding the same observer twice lists it twice, so it gets every later event twice;
            // the library's registry ignores a second add of an observer it already holds.
            foreach (var e in new[] { Event.OnCreate, Event.OnStart, Event.OnResume }.Where(e => e.Target.Order <= _state.Order))
            {
                (observer as ILifecycleEventObserver)?.OnStateChanged(_owner, e);
            }
        }

        public override void RemoveObserver(ILifecycleObserver observer) => _observers.Remove(observer);

        public void HandleLifecycleEvent(Event e)
        {
            _state = e.Target;
            // Each observer gets only this one event, and only if it implements
            // ILifecycleEventObserver; the library also adapts DefaultLifecycleObserver and sends
            // the steps in between. Handling OnResume from Initialized gives observers only
            // ON_RESUME here, where the library sends ON_CREATE, ON_START and ON_RESUME.
            foreach (var observer in _observers.ToList())
            {
                (observer as ILifecycleEventObserver)?.OnStateChanged(_owner, e);
            }
        }
    }
}

namespace AndroidX.Car.App
{
    using AndroidX.Car.App.Model;
    using AndroidX.Car.App.Validation;
    using Lifecycle = global::AndroidX.Lifecycle.Lifecycle;
    using LifecycleRegistry = global::AndroidX.Lifecycle.LifecycleRegistry;
    using ILifecycleOwner = global::AndroidX.Lifecycle.ILifecycleOwner;

    /// <summary>The app's service the car host binds: it checks the host and makes the session.</summary>
    public abstract class CarAppService : Service
    {
        public abstract HostValidator CreateHostValidator();

        public abstract Session OnCreateSession();
    }

    /// <summary>The app's presence on one car: its screens, through its CarContext.</summary>
    public abstract class Session : Java.Lang.Object, ILifecycleOwner
    {
        readonly LifecycleRegistry _lifecycle;

        protected Session()
        {
            _lifecycle = new LifecycleRegistry(this);
        }

        /// <summary>
        /// The host sets this only after OnCreateSession returns, so it is null in the session's
        /// constructor and in OnCreateSession, whereas the library's Session creates its CarContext
        /// itself.
        /// </summary>
        public CarContext CarContext { get; internal set; }

        public Lifecycle Lifecycle => _lifecycle;

        public abstract Screen OnCreateScreen(Intent intent);

        internal void Dispatch(params Lifecycle.Event[] events)
        {
            foreach (var e in events)
            {
                _lifecycle.HandleLifecycleEvent(e);
            }
        }
    }

    /// <summary>The car's context: its screen stack and the intents the app may start on the car.</summary>
    public class CarContext : ContextWrapper
    {
        public const string ActionNavigate = "androidx.car.app.action.NAVIGATE";

        internal CarContext()
        {
            ScreenManager = new ScreenManager();
        }

        internal ScreenManager ScreenManager { get; }

        internal bool Connected { get; set; } = true;

        /// <summary>
        /// Starts an app on the car: navigation to a geo: address (the car's maps) or a tel: number
        /// (the dialer); they show as OPENED: lines. Any other intent is refused.
        /// </summary>
        public void StartCarApp(Intent intent)
        {
            if (!Connected)
            {
                throw new HostException("The car is not connected");
            }
            // Only geo: navigation and tel: dial or call intents pass here; the library also lets
            // the app start itself, which throws in this stub. Nothing is launched: an allowed
            // intent just adds an OPENED: notice.
            var data = intent.Data?.ToString() ?? "";
            var navigate = intent.Action == ActionNavigate && data.StartsWith("geo:", StringComparison.Ordinal);
            var dial = (intent.Action == Intent.ActionDial || intent.Action == "android.intent.action.CALL") && data.StartsWith("tel:", StringComparison.Ordinal);
            if (!navigate && !dial)
            {
                throw new System.Security.SecurityException("Not allowed to start " + intent + " on the car");
            }
            Xamarin.Forms.Platform.Android.Screen.AddNotice("OPENED: " + data);
        }
    }

    /// <summary>A screen of the app on the car: the host shows the template it gives.</summary>
    public abstract class Screen : Java.Lang.Object, ILifecycleOwner
    {
        readonly LifecycleRegistry _lifecycle;

        protected Screen(CarContext carContext)
        {
            CarContext = carContext ?? throw new ArgumentNullException(nameof(carContext));
            _lifecycle = new LifecycleRegistry(this);
        }

        public CarContext CarContext { get; }

        public ScreenManager ScreenManager => CarContext.ScreenManager;

        public Lifecycle Lifecycle => _lifecycle;

        /// <summary>The template the host shows, asked for when the screen comes on top and after Invalidate.</summary>
        internal ITemplate Template { get; private set; }

        /// <summary>The host asks again for the template of the screen on top, on the main thread.</summary>
        public void Invalidate()
        {
            Looper.Run(() =>
            {
                if (CarContext.Connected && ScreenManager.Top == this)
                {
                    Refresh();
                }
            });
        }

        public abstract ITemplate OnGetTemplate();

        internal void Refresh() => Template = OnGetTemplate();

        internal void Dispatch(params Lifecycle.Event[] events)
        {
            foreach (var e in events)
            {
                _lifecycle.HandleLifecycleEvent(e);
            }
        }
    }

    /// <summary>The session's stack of screens; the root is never popped.</summary>
    public class ScreenManager : Java.Lang.Object
    {
        readonly Stack<Screen> _stack = new Stack<Screen>();

        internal Screen Top => _stack.Count > 0 ? _stack.Peek() : null;

        public void Push(Screen screen)
        {
            Top?.Dispatch(Lifecycle.Event.OnPause, Lifecycle.Event.OnStop);
            // A screen already on the stack becomes a second entry here, whereas the library moves
            // it to the top. A null screen fails with NullReferenceException only after the old
            // top was already paused and stopped.
            _stack.Push(screen);
            screen.Dispatch(Lifecycle.Event.OnCreate, Lifecycle.Event.OnStart, Lifecycle.Event.OnResume);
            screen.Refresh();
        }

        public void Pop()
        {
            if (_stack.Count <= 1)
            {
                return;
            }
            _stack.Pop().Dispatch(Lifecycle.Event.OnPause, Lifecycle.Event.OnStop, Lifecycle.Event.OnDestroy);
            Top.Dispatch(Lifecycle.Event.OnStart, Lifecycle.Event.OnResume);
            Top.Refresh();
        }

        internal void DestroyAll()
        {
            while (_stack.Count > 0)
            {
                var screen = _stack.Pop();
                if (screen.Lifecycle.CurrentState == Lifecycle.State.Resumed)
                {
                    screen.Dispatch(Lifecycle.Event.OnPause);
                }
                if (screen.Lifecycle.CurrentState == Lifecycle.State.Started)
                {
                    screen.Dispatch(Lifecycle.Event.OnStop);
                }
                screen.Dispatch(Lifecycle.Event.OnDestroy);
            }
        }
    }

    /// <summary>The car's host could not do what the app asked.</summary>
    public class HostException : Exception
    {
        public HostException(string message)
            : base(message)
        {
        }
    }

    /// <summary>A message on the car's screen; shown as a TOAST line.</summary>
    public sealed class CarToast : Java.Lang.Object
    {
        public const int LengthShort = 0;
        public const int LengthLong = 1;

        readonly string _text;

        CarToast(string text)
        {
            _text = text;
        }

        /// <summary>
        /// The duration is ignored.
        /// </summary>
        public static CarToast MakeText(CarContext carContext, string text, int duration) => new CarToast(text);

        public void Show() => Xamarin.Forms.Platform.Android.Screen.AddNotice("TOAST: " + _text);
    }

    /// <summary>The host that binds the app: its package and its signing certificate's SHA-256.</summary>
    public sealed class HostInfo : Java.Lang.Object
    {
        internal HostInfo(string packageName, int uid, string digest)
        {
            PackageName = packageName;
            Uid = uid;
            Digest = digest;
        }

        public string PackageName { get; }

        public int Uid { get; }

        internal string Digest { get; }
    }

    /// <summary>
    /// The phone's Android Auto: on connection it binds the app's car app service (the manifest's
    /// service for androidx.car.app.CarAppService), which must accept it, and shows the session's
    /// screen on top; disconnection ends the session.
    /// </summary>
    internal static class CarHost
    {
        const string HostPackage = "com.google.android.projection.gearhead";
        const string HostDigest = "f02cbc2695cd9347bf3c8b647b58399e5b65a83425fca2c0281c5d0ee4d69ed5";

        static CarAppService s_service;
        static Session s_session;

        internal static bool Connected => s_session != null;

        internal static Screen Top => s_session?.CarContext.ScreenManager.Top;

        internal static void Connect()
        {
            if (s_session != null)
            {
                return;
            }
            var type = PackageManager.ServiceFor("androidx.car.app.CarAppService")
                ?? throw new InvalidOperationException("the app has no car app service");
            var service = (CarAppService)Activator.CreateInstance(type);
            service.OnCreate();
            if (!service.CreateHostValidator().IsValidHost(new HostInfo(HostPackage, 10042, HostDigest)))
            {
                service.OnDestroy();
                throw new System.Security.SecurityException("The car app service does not allow the host " + HostPackage);
            }
            var session = service.OnCreateSession();
            session.CarContext = new CarContext();
            s_service = service;
            s_session = session;
            session.Dispatch(Lifecycle.Event.OnCreate);
            var screen = session.OnCreateScreen(new Intent(Application.Context, type));
            session.CarContext.ScreenManager.Push(screen);
            session.Dispatch(Lifecycle.Event.OnStart, Lifecycle.Event.OnResume);
        }

        /// <summary>The car's back button: the top screen is popped.</summary>
        internal static void Back() => s_session?.CarContext.ScreenManager.Pop();

        internal static void Disconnect()
        {
            if (s_session == null)
            {
                return;
            }
            var session = s_session;
            s_session = null;
            session.CarContext.ScreenManager.DestroyAll();
            session.CarContext.Connected = false;
            session.Dispatch(Lifecycle.Event.OnPause, Lifecycle.Event.OnStop, Lifecycle.Event.OnDestroy);
            s_service.OnDestroy();
            s_service = null;
        }

        /// <summary>A new phone: the old session is dropped without its events (its process is gone).</summary>
        internal static void Reset()
        {
            s_session = null;
            s_service = null;
        }
    }
}

namespace AndroidX.Car.App.Validation
{
    using AndroidX.Car.App;

    /// <summary>Which car hosts may bind the app's car app service.</summary>
    public sealed class HostValidator : Java.Lang.Object
    {
        readonly List<Tuple<string, string>> _allowed;

        HostValidator(List<Tuple<string, string>> allowed)
        {
            _allowed = allowed;
        }

        public static HostValidator AllowAllHostsValidator { get; } = new HostValidator(null);

        public bool IsValidHost(HostInfo hostInfo)
        {
            return _allowed == null || _allowed.Any(a => a.Item1 == hostInfo.PackageName && string.Equals(a.Item2, hostInfo.Digest, StringComparison.OrdinalIgnoreCase));
        }

        public sealed class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly List<Tuple<string, string>> _allowed = new List<Tuple<string, string>>();

            public Builder(Context context)
            {
                _context = context;
            }

            public Builder AddAllowedHost(string packageName, string certificateDigest)
            {
                _allowed.Add(Tuple.Create(packageName, certificateDigest));
                return this;
            }

            /// <summary>A string array of "certificate SHA-256, package" items.</summary>
            public Builder AddAllowedHosts(int allowListedHostsRes)
            {
                foreach (var item in _context.Resources.GetStringArray(allowListedHostsRes))
                {
                    var parts = item.Split(',');
                    if (parts.Length != 2)
                    {
                        throw new ArgumentException("Invalid allowed host entry: " + item);
                    }
                    AddAllowedHost(parts[1].Trim(), parts[0].Trim());
                }
                return this;
            }

            public HostValidator Build() => new HostValidator(_allowed.ToList());
        }
    }
}

namespace AndroidX.Car.App.Model
{
    public interface ITemplate
    {
    }

    public interface IItem
    {
    }

    public interface IOnClickListener
    {
        void OnClick();
    }

    public sealed class CarColor : Java.Lang.Object
    {
        CarColor(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public static CarColor Default { get; } = new CarColor("default");
        public static CarColor Primary { get; } = new CarColor("primary");
        public static CarColor Secondary { get; } = new CarColor("secondary");
        public static CarColor Blue { get; } = new CarColor("blue");
        public static CarColor Green { get; } = new CarColor("green");
        public static CarColor Red { get; } = new CarColor("red");
        public static CarColor Yellow { get; } = new CarColor("yellow");
    }

    public sealed class CarIcon : Java.Lang.Object
    {
        CarIcon(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public static CarIcon AppIcon { get; } = new CarIcon("app icon");
        public static CarIcon Back { get; } = new CarIcon("back");

        public sealed class Builder : Java.Lang.Object
        {
            readonly string _name;

            public Builder(CarIcon icon)
            {
                _name = icon.Name;
            }

            public CarIcon Build() => new CarIcon(_name);
        }
    }

    /// <summary>A button: the standard app icon and back, or one with a title and a click listener.</summary>
    public sealed class Action : Java.Lang.Object
    {
        Action(string title, CarColor background, IOnClickListener listener, bool standard)
        {
            Title = title;
            BackgroundColor = background;
            OnClickListener = listener;
            IsStandard = standard;
        }

        internal string Title { get; }
        internal CarColor BackgroundColor { get; }
        internal IOnClickListener OnClickListener { get; }
        internal bool IsStandard { get; }

        public static Action AppIcon { get; } = new Action("app icon", null, null, true);
        public static Action Back { get; } = new Action("back", null, null, true);

        public sealed class Builder : Java.Lang.Object
        {
            string _title;
            CarColor _background;
            IOnClickListener _listener;

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetBackgroundColor(CarColor backgroundColor)
            {
                _background = backgroundColor;
                return this;
            }

            public Builder SetOnClickListener(IOnClickListener listener)
            {
                _listener = listener;
                return this;
            }

            public Action Build()
            {
                // With no icon setter a title is always required here, while the library's builder
                // also accepts an action with only an icon.
                if (string.IsNullOrEmpty(_title))
                {
                    throw new InvalidOperationException("An action must have either an icon or a title");
                }
                return new Action(_title, _background, _listener, false);
            }
        }
    }

    /// <summary>A row: a title, at most two lines of text, and a click when browsable or clickable.</summary>
    public sealed class Row : Java.Lang.Object, IItem
    {
        public const int ImageTypeSmall = 1;
        public const int ImageTypeIcon = 4;
        public const int ImageTypeLarge = 2;

        internal string Title { get; private set; }
        internal List<string> Texts { get; } = new List<string>();
        internal CarIcon Image { get; private set; }
        internal IOnClickListener OnClickListener { get; private set; }
        internal bool IsBrowsable { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly Row _row = new Row();

            public Builder SetTitle(string title)
            {
                _row.Title = title;
                return this;
            }

            public Builder AddText(string text)
            {
                _row.Texts.Add(text);
                return this;
            }

            public Builder SetImage(CarIcon image, int imageType)
            {
                // imageType is ignored.
                _row.Image = image;
                return this;
            }

            public Builder SetOnClickListener(IOnClickListener listener)
            {
                _row.OnClickListener = listener;
                return this;
            }

            public Builder SetBrowsable(bool isBrowsable)
            {
                _row.IsBrowsable = isBrowsable;
                return this;
            }

            public Row Build()
            {
                if (string.IsNullOrEmpty(_row.Title))
                {
                    throw new InvalidOperationException("A title must be set on the row");
                }
                if (_row.Texts.Count > 2)
                {
                    throw new InvalidOperationException("A row can have at most 2 lines of text");
                }
                if (_row.IsBrowsable && _row.OnClickListener == null)
                {
                    throw new InvalidOperationException("A browsable row must have its onClickListener set");
                }
                // Build returns the builder's own row, so builder calls made after Build change
                // rows already built; the library builds a new immutable object each time.
                // ItemList, ListTemplate, Pane and PaneTemplate behave the same way in this stub.
                return _row;
            }
        }
    }

    public sealed class ItemList : Java.Lang.Object
    {
        internal List<IItem> Items { get; } = new List<IItem>();

        public sealed class Builder : Java.Lang.Object
        {
            readonly ItemList _list = new ItemList();

            public Builder AddItem(IItem item)
            {
                _list.Items.Add(item ?? throw new ArgumentNullException(nameof(item)));
                return this;
            }

            public ItemList Build() => _list;
        }
    }

    /// <summary>A list of rows under a title.</summary>
    public sealed class ListTemplate : Java.Lang.Object, ITemplate
    {
        internal string Title { get; private set; }
        internal Action HeaderAction { get; private set; }
        internal ItemList SingleList { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly ListTemplate _template = new ListTemplate();

            public Builder SetSingleList(ItemList list)
            {
                _template.SingleList = list;
                return this;
            }

            public Builder SetTitle(string title)
            {
                _template.Title = title;
                return this;
            }

            public Builder SetHeaderAction(Action headerAction)
            {
                if (!headerAction.IsStandard)
                {
                    throw new ArgumentException("The header action must be the app icon or back");
                }
                _template.HeaderAction = headerAction;
                return this;
            }

            public ListTemplate Build()
            {
                if (_template.SingleList == null)
                {
                    // The library also accepts a template marked as loading with no list; this
                    // stub has no loading option, so a list is always required.
                    throw new InvalidOperationException("A list must be set, or the template set as loading");
                }
                if (string.IsNullOrEmpty(_template.Title) && _template.HeaderAction == null)
                {
                    throw new InvalidOperationException("Either the title or header action must be set");
                }
                return _template;
            }
        }
    }

    /// <summary>Rows of details and at most two actions.</summary>
    public sealed class Pane : Java.Lang.Object
    {
        internal List<Row> Rows { get; } = new List<Row>();
        internal List<Action> Actions { get; } = new List<Action>();

        public sealed class Builder : Java.Lang.Object
        {
            readonly Pane _pane = new Pane();

            public Builder AddAction(Action action)
            {
                _pane.Actions.Add(action);
                return this;
            }

            public Builder AddRow(Row row)
            {
                _pane.Rows.Add(row);
                return this;
            }

            public Pane Build()
            {
                if (_pane.Actions.Count > 2)
                {
                    throw new InvalidOperationException("The pane has more than 2 actions");
                }
                return _pane;
            }
        }
    }

    public sealed class PaneTemplate : Java.Lang.Object, ITemplate
    {
        PaneTemplate(Pane pane)
        {
            Pane = pane;
        }

        internal Pane Pane { get; }
        internal string Title { get; private set; }
        internal Action HeaderAction { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly PaneTemplate _template;

            public Builder(Pane pane)
            {
                _template = new PaneTemplate(pane ?? throw new ArgumentNullException(nameof(pane)));
            }

            public Builder SetTitle(string title)
            {
                _template.Title = title;
                return this;
            }

            public Builder SetHeaderAction(Action headerAction)
            {
                if (!headerAction.IsStandard)
                {
                    throw new ArgumentException("The header action must be the app icon or back");
                }
                _template.HeaderAction = headerAction;
                return this;
            }

            public PaneTemplate Build()
            {
                if (string.IsNullOrEmpty(_template.Title) && _template.HeaderAction == null)
                {
                    throw new InvalidOperationException("Either the title or header action must be set");
                }
                return _template;
            }
        }
    }
}
