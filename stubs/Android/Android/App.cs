// Stand-in for Android.App (Activity, Application, manifest attributes, AlertDialog): only the members Evrelor calls.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    /// <summary>
    /// Imitates Android's activity, application and alert dialog for a launcher that calls the
    /// public Perform* methods. Each one sets State and then calls an On* hook whose base body is
    /// empty. An override that skips its base call therefore goes unnoticed, unlike Android, which
    /// throws SuperNotCalledException.
    /// </summary>
    public enum Result
    {
        FirstUser = 1,
        Canceled = 0,
        Ok = -1,
    }

    /// <summary>
    /// A screen of the app. The launcher drives the lifecycle through the public Perform* methods,
    /// as Android's Instrumentation does.
    /// </summary>
    public class Activity : ContextWrapper
    {
        public Activity()
        {
            Intent = new Intent(Intent.ActionMain);
        }

        /// <summary>The activity in the foreground, if any.</summary>
        public static Activity Current { get; internal set; }

        public Intent Intent { get; set; }

        public Application Application => Application.Context as Application;

        public bool IsFinishing { get; private set; }

        internal enum LifecycleState
        {
            Initialized,
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed,
        }

        internal LifecycleState State { get; private set; }

        /// <summary>Raised when the activity finishes (back on the root page closes the app).</summary>
        public event EventHandler Finished;

        public void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            // Unlike Android's finish(), which only schedules the pause, stop and destroy
            // callbacks, this runs them at once and then raises Finished.
            IsFinishing = true;
            if (State == LifecycleState.Resumed)
            {
                PerformPause();
            }
            if (State != LifecycleState.Stopped)
            {
                PerformStop();
            }
            State = LifecycleState.Destroyed;
            OnDestroy();
            Finished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Asks the user; the launcher's user allows, and the answer comes back on the main queue.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // No dialog appears: Context.Grant answers each permission, and with no main looper
            // the result arrives before RequestPermissions returns, whereas Android always answers
            // later.
            var results = Array.ConvertAll(permissions, Context.Grant);
            var looper = Looper.MainLooper;
            Action deliver = () => OnRequestPermissionsResult(requestCode, permissions, results);
            if (looper != null)
            {
                looper.Post(deliver);
            }
            else
            {
                deliver();
            }
        }

        /// <summary>Opens the activity of another app that answers in OnActivityResult (here the device's gallery).</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => ActivityTaskManager.StartForResult(this, intent, requestCode);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            return false;
        }

        /// <summary>Default back: the activity finishes.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void PerformCreate(Bundle savedInstanceState)
        {
            Current = this;
            State = LifecycleState.Created;
            OnCreate(savedInstanceState);
        }

        public void PerformStart()
        {
            State = LifecycleState.Started;
            OnStart();
        }

        public void PerformResume()
        {
            Current = this;
            State = LifecycleState.Resumed;
            OnResume();
        }

        public void PerformPause()
        {
            State = LifecycleState.Paused;
            OnPause();
        }

        public void PerformStop()
        {
            State = LifecycleState.Stopped;
            OnStop();
        }

        public void PerformNewIntent(Intent intent)
        {
            // Android's onNewIntent leaves getIntent() unchanged unless SetIntent is called; this
            // stub replaces Intent first.
            Intent = intent;
            OnNewIntent(intent);
        }

        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>The process-wide application object; created first by the launcher.</summary>
    public class Application : ContextWrapper
    {
        static Context s_context;

        public Application()
        {
            s_context = this;
        }

        public Application(IntPtr handle, JniHandleOwnership transfer)
        {
            s_context = this;
        }

        /// <summary>The application context.</summary>
        public static Context Context => s_context;

        public virtual void OnCreate()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public bool AutoVerify { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
    }

    /// <summary>A native dialog; shown on the launcher's screen like Xamarin.Forms alerts.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        readonly System.Collections.Generic.List<Tuple<string, EventHandler<DialogClickEventArgs>>> _buttons =
            new System.Collections.Generic.List<Tuple<string, EventHandler<DialogClickEventArgs>>>();
        string _title;
        string _message;

        AlertDialog()
        {
        }

        public void SetTitle(string title) => _title = title;

        public void SetMessage(string message) => _message = message;

        /// <summary>Sets the positive button.</summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            // Each call adds a button whose handler gets -1 minus its index (-2 for the second
            // button). Android's SetButton sets the positive button, so there a second call
            // replaces the first.
            _buttons.Add(Tuple.Create(text, handler));
        }

        public void Show()
        {
            var texts = _buttons.ConvertAll(b => b.Item1);
            Xamarin.Forms.Platform.Android.Screen.ShowDialog(new Xamarin.Forms.Platform.Android.ScreenDialog(
                "ALERT", _title, _message, texts, null, answer =>
                {
                    var index = texts.IndexOf(answer);
                    if (index >= 0)
                    {
                        _buttons[index].Item2?.Invoke(this, new DialogClickEventArgs(-1 - index));
                    }
                }));
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context)
            {
            }

            public AlertDialog Create() => new AlertDialog();
        }
    }
}
