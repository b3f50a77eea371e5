// Stand-in for TinyMVVM (not served here): only the members Evrelor calls, written from its callers.
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TinyMVVM
{
    public interface INavigationService
    {
        /// <summary>Tells every view model on the stack that its page was popped.</summary>
        void NotifyChildrenPageWasPopped();
    }

    /// <summary>
    /// NavigationPage that reports pops to the view models (OnPopped), and calls OnPushed(null)
    /// on its root page's view model.
    /// </summary>
    public class NavigationContainer : NavigationPage, INavigationService
    {
        public NavigationContainer(Page root)
            : base(root)
        {
            Lifecycle.Track(this);
            ViewModelResolver.ViewModelOf(root)?.OnPushed(null);
        }

        public void NotifyChildrenPageWasPopped()
        {
            this.NotifyAllChildrenPopped();
        }
    }

    public static class NavigationPageExtensions
    {
        /// <summary>Calls OnPopped on the view model of each page on the stack, root included.</summary>
        public static void NotifyAllChildrenPopped(this NavigationPage navigationPage)
        {
            foreach (var page in navigationPage.Navigation.NavigationStack.ToList())
            {
                Lifecycle.NotifyPopped(page);
            }
        }
    }

    /// <summary>Turns NavigationPage pop events into OnPopped calls.</summary>
    internal static class Lifecycle
    {
        private static readonly ConditionalWeakTable<NavigationPage, object> tracked = new ConditionalWeakTable<NavigationPage, object>();

        /// <summary>Subscribes once to the pop events of a navigation page (back button included).</summary>
        public static void Track(NavigationPage navigationPage)
        {
            if (navigationPage == null)
            {
                return;
            }

            lock (tracked)
            {
                if (tracked.TryGetValue(navigationPage, out _))
                {
                    return;
                }

                tracked.Add(navigationPage, new object());
            }

            navigationPage.Popped += (sender, e) => NotifyPopped(e.Page);
            navigationPage.PoppedToRoot += (sender, e) =>
            {
                if (e is PoppedToRootEventArgs args)
                {
                    foreach (var page in args.PoppedPages)
                    {
                        NotifyPopped(page);
                    }
                }
            };
        }

        public static void NotifyPopped(Page page)
        {
            var viewModel = ViewModelResolver.ViewModelOf(page);
            if (viewModel != null)
            {
                viewModel.IsDisposing = true;
                viewModel.OnPopped();
            }
        }
    }
}
