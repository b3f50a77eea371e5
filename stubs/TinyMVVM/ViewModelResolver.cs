// Stand-in for TinyMVVM (not served here): only the members Evrelor calls, written from its callers.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using TinyMVVM.IoC;
using Xamarin.Forms;

namespace TinyMVVM
{
    /// <summary>
    /// Builds a view model with its page. The page is found by name in the view model's assembly:
    /// namespace segment "ViewModels" becomes "Views" and the suffix "ViewModel" becomes "Page"
    /// (Evrelor.ViewModels.Login.WorkspaceURLViewModel → Evrelor.Views.Login.WorkspaceURLPage).
    /// </summary>
    public static class ViewModelResolver
    {
        private static readonly ConditionalWeakTable<Page, TinyViewModel> viewModels = new ConditionalWeakTable<Page, TinyViewModel>();

        public static Page ResolveViewModel<T>(NavigationParameters parameters = null) where T : TinyViewModel
        {
            return ResolveViewModel(typeof(T), parameters);
        }

        /// <summary>
        /// Resolves the view model through TinyIOC, creates its page (parameterless constructor),
        /// sets CurrentPage and CoreMethods, calls InitAsync, binds the page, calls OnPageCreated.
        /// </summary>
        public static Page ResolveViewModel(Type viewModelType, NavigationParameters parameters = null)
        {
            if (viewModelType == null || !typeof(TinyViewModel).IsAssignableFrom(viewModelType))
            {
                throw new ArgumentException("Not a TinyViewModel type: " + viewModelType, nameof(viewModelType));
            }

            var pageType = PageTypeFor(viewModelType);
            var viewModel = (TinyViewModel)TinyIOC.Container.Resolve(viewModelType);
            Page page;
            try
            {
                page = (Page)Activator.CreateInstance(pageType);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }

            viewModels.Add(page, viewModel);
            viewModel.CurrentPage = page;
            viewModel.CoreMethods = new PageCoreMethods(page);
            page.Appearing += viewModel.HandleAppearing;

            viewModel.InitAsync(parameters);
            page.BindingContext = viewModel;
            viewModel.OnPageCreated();
            return page;
        }

        /// <summary>The view model a page was resolved with, else a TinyViewModel binding context.</summary>
        internal static TinyViewModel ViewModelOf(Page page)
        {
            if (page == null)
            {
                return null;
            }

            return viewModels.TryGetValue(page, out var viewModel) ? viewModel : page.BindingContext as TinyViewModel;
        }

        private static Type PageTypeFor(Type viewModelType)
        {
            var segments = (viewModelType.Namespace ?? string.Empty).Split('.');
            for (int i = 0; i < segments.Length; i++)
            {
                if (segments[i] == "ViewModels")
                {
                    segments[i] = "Views";
                }
            }

            var name = viewModelType.Name;
            if (name.EndsWith("ViewModel", StringComparison.Ordinal))
            {
                name = name.Substring(0, name.Length - "ViewModel".Length);
            }

            var pageName = string.Join(".", segments) + "." + name + "Page";
            var pageType = viewModelType.Assembly.GetType(pageName);
            if (pageType == null || !typeof(Page).IsAssignableFrom(pageType))
            {
                throw new InvalidOperationException($"No page {pageName} for view model {viewModelType.FullName}.");
            }

            return pageType;
        }
    }
}
