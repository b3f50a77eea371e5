// Stand-in for Rg.Plugins.Popup's navigation (not served here): only the members Evrelor calls. The
// popups are kept on one stack; the launcher's screen shows the top one over the page and sends
// Appearing and Disappearing as popups come and go, as it does for pushed pages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

[assembly: InternalsVisibleTo("Mono.Android")]

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        /// <summary>The open popups, the top one last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; private set; } = new PopupNavigationImplementation();

        /// <summary>Forgets the popups of a previous app (a new boot is a new process on the device).</summary>
        internal static void Reset()
        {
            Instance = new PopupNavigationImplementation();
        }
    }

    /// <summary>The popup stack, changed on the main thread only (the screen reads it there).</summary>
    sealed class PopupNavigationImplementation : IPopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

        /// <summary>Shows <paramref name="page"/> over everything; there is no animation on the text screen.</summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(() =>
            {
                if (page == null)
                {
                    throw new ArgumentNullException(nameof(page));
                }
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before pushing it again.");
                }
                // Like a page on screen, the popup belongs to the app (resources, back button).
                page.Parent = Application.Current?.MainPage;
                _stack.Add(page);
            });
        }

        /// <summary>Closes the top popup.</summary>
        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                if (_stack.Count == 0)
                {
                    throw new InvalidOperationException("No page in PopupStack.");
                }
                Remove(_stack[_stack.Count - 1]);
            });
        }

        /// <summary>Closes <paramref name="page"/>, wherever it is on the stack.</summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(() =>
            {
                if (page == null || !_stack.Contains(page))
                {
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already.");
                }
                Remove(page);
            });
        }

        void Remove(PopupPage page)
        {
            _stack.Remove(page);
            page.Parent = null;
        }

        /// <summary>Runs <paramref name="action"/> on the main thread; its exception faults the task.</summary>
        static Task OnMainThread(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            void Run()
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(Run);
            }
            else
            {
                Run();
            }
            return done.Task;
        }
    }
}
