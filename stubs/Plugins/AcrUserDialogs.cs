// Stand-in for Acr.UserDialogs (not served here): only the members Evrelor calls. One shared loading
// indicator and a list of toasts, which the launcher's screen shows.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Gradient,
        Clear,
        None
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }

        bool IsShowing { get; }

        void Show();

        void Hide();
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);

        IDisposable Toast(ToastConfig cfg);
    }

    public static class UserDialogs
    {
        static IUserDialogs instance = new UserDialogsImplementation();

        public static IUserDialogs Instance => instance;

        /// <summary>
        /// Called by the activity at start; begins with no loading and no toasts.
        /// </summary>
        public static void Init(object activity)
        {
            instance = new UserDialogsImplementation();
        }
    }

    /// <summary>
    /// Dialog state read by the screen: the loading indicator (one for the whole app, as on the
    /// device) and the toasts shown so far.
    /// </summary>
    public class UserDialogsImplementation : IUserDialogs
    {
        readonly object gate = new object();
        readonly List<string> toasts = new List<string>();
        ProgressDialog showing;

        /// <summary>
        /// Title of the loading indicator on screen ("" without title); null when none shows.
        /// </summary>
        public string LoadingTitle
        {
            get
            {
                lock (gate)
                {
                    return showing == null ? null : showing.Title ?? string.Empty;
                }
            }
        }

        public bool IsLoading
        {
            get
            {
                lock (gate)
                {
                    return showing != null;
                }
            }
        }

        public IReadOnlyList<string> Toasts
        {
            get
            {
                lock (gate)
                {
                    return toasts.ToArray();
                }
            }
        }

        public void ClearToasts()
        {
            lock (gate)
            {
                toasts.Clear();
            }
        }

        /// <summary>
        /// A new loading dialog, shown at once when <paramref name="show"/> is true; it replaces the
        /// one on screen, and hiding any dialog hides the indicator.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog(this) { Title = title };
            if (show)
            {
                dialog.Show();
            }
            return dialog;
        }

        /// <summary>
        /// Adds the toast; disposing the result takes it away again.
        /// </summary>
        public IDisposable Toast(ToastConfig cfg)
        {
            if (cfg == null)
            {
                throw new ArgumentNullException(nameof(cfg));
            }
            var message = cfg.Message ?? string.Empty;
            lock (gate)
            {
                toasts.Add(message);
            }
            return new Dismiss(() =>
            {
                lock (gate)
                {
                    toasts.Remove(message);
                }
            });
        }

        sealed class ProgressDialog : IProgressDialog
        {
            readonly UserDialogsImplementation owner;

            public ProgressDialog(UserDialogsImplementation owner)
            {
                this.owner = owner;
            }

            public string Title { get; set; }

            public bool IsShowing
            {
                get
                {
                    lock (owner.gate)
                    {
                        return owner.showing == this;
                    }
                }
            }

            public void Show()
            {
                lock (owner.gate)
                {
                    owner.showing = this;
                }
            }

            public void Hide()
            {
                lock (owner.gate)
                {
                    owner.showing = null;
                }
            }

            public void Dispose() => Hide();
        }

        sealed class Dismiss : IDisposable
        {
            Action action;

            public Dismiss(Action action)
            {
                this.action = action;
            }

            public void Dispose()
            {
                action?.Invoke();
                action = null;
            }
        }
    }
}
