// Stand-in for TinyMVVM (not served here): only the members Evrelor calls, written from its callers.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TinyMVVM
{
    /// <summary>Alerts and view-model-first navigation, seen from one view model's page.</summary>
    public interface ICoreMethods
    {
        Task DisplayAlert(string title, string message, string cancel);

        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);

        /// <summary>Resolves T with its page, pushes the page, then calls OnPushed(parameters).</summary>
        Task PushViewModel<T>(NavigationParameters parameters = null, bool modal = false, bool animate = true) where T : TinyViewModel;

        /// <summary>PushViewModel without parameters (modal is required to keep calls unambiguous).</summary>
        Task PushViewModel<T>(bool modal, bool animate = true) where T : TinyViewModel;

        /// <summary>Pops the top page (or top modal page); its view model gets OnPopped.</summary>
        Task PopViewModel(bool modal = false, bool animate = true);

        /// <summary>Pushes a page that has no view model.</summary>
        Task PushPage(Page page);
    }

    /// <summary>ICoreMethods working on the navigation of the page a view model was resolved with.</summary>
    internal class PageCoreMethods : ICoreMethods
    {
        private readonly Page page;

        /// <summary>The navigation stack the page was popped from, if it was.</summary>
        private NavigationPage left;

        public PageCoreMethods(Page page)
        {
            this.page = page ?? throw new ArgumentNullException(nameof(page));
        }

        /// <summary>
        /// The navigation page the page is in or, once popped, the one it left: a view model may pop
        /// its page and then push the next one there, as the navigation container does.
        /// </summary>
        private NavigationPage Container => page.Parent as NavigationPage ?? left;

        private INavigation Navigation => Container?.Navigation ?? page.Navigation;

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return page.DisplayAlert(title, message, cancel);
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return page.DisplayAlert(title, message, accept, cancel);
        }

        public async Task PushViewModel<T>(NavigationParameters parameters = null, bool modal = false, bool animate = true) where T : TinyViewModel
        {
            var next = ViewModelResolver.ResolveViewModel<T>(parameters);
            if (modal)
            {
                await page.Navigation.PushModalAsync(next, animate);
            }
            else
            {
                Lifecycle.Track(Container);
                await Navigation.PushAsync(next, animate);
            }

            ViewModelResolver.ViewModelOf(next)?.OnPushed(parameters);
        }

        public Task PushViewModel<T>(bool modal, bool animate = true) where T : TinyViewModel
        {
            return PushViewModel<T>(null, modal, animate);
        }

        public async Task PopViewModel(bool modal = false, bool animate = true)
        {
            if (modal)
            {
                // Modal pages are not in a NavigationPage stack, so the pop is reported here.
                var popped = await page.Navigation.PopModalAsync(animate);
                Lifecycle.NotifyPopped(popped);
            }
            else
            {
                // The NavigationPage's Popped event reports it (see Lifecycle.Track).
                left = page.Parent as NavigationPage ?? left;
                Lifecycle.Track(left);
                await Navigation.PopAsync(animate);
            }
        }

        public Task PushPage(Page page)
        {
            return this.page.Navigation.PushAsync(page);
        }
    }
}
