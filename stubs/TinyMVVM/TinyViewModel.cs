// Stand-in for TinyMVVM (not served here): only the members Evrelor calls, written from its callers.
using System;
using Xamarin.Forms;

namespace TinyMVVM
{
    /// <summary>
    /// Base of the view models. ViewModelResolver pairs each one with its page and calls, in
    /// order: InitAsync, (binding), OnPageCreated; PushViewModel then calls OnPushed, and OnPopped
    /// runs when the page leaves its navigation stack.
    /// </summary>
    public class TinyViewModel : TinyModel
    {
        private string title;
        private bool isBusy;

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        /// <summary>Alerts and navigation from this view model's page.</summary>
        public ICoreMethods CoreMethods { get; set; }

        /// <summary>The page this view model was resolved with.</summary>
        public Page CurrentPage { get; set; }

        /// <summary>Set once the page has left its navigation stack, just before OnPopped.</summary>
        public bool IsDisposing { get; internal set; }

        /// <summary>Runs before the page is bound; parameters may be null.</summary>
        public virtual void InitAsync(NavigationParameters parameters)
        {
        }

        /// <summary>Runs after the page has been bound to this view model.</summary>
        public virtual void OnPageCreated()
        {
        }

        /// <summary>Runs after the page was pushed (parameters as given to PushViewModel).</summary>
        public virtual void OnPushed(NavigationParameters parameters)
        {
        }

        /// <summary>Runs when the page has left its navigation stack.</summary>
        public virtual void OnPopped()
        {
        }

        /// <summary>Runs each time the page appears (Page.Appearing).</summary>
        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        internal void HandleAppearing(object sender, EventArgs e)
        {
            ViewIsAppearing(sender, e);
        }
    }
}
