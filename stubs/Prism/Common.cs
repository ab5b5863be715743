// Stand-in for Prism.Forms 7.2 (not served here): Prism.Common helpers (parameters, page lifecycle calls), written from this app's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    /// <summary>A navigation service bound to the page it navigates from.</summary>
    public interface IPageAware
    {
        Page Page { get; set; }
    }

    /// <summary>Ordered key/value list behind NavigationParameters; a missing key reads as null.</summary>
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Finds the shown page and calls the Prism lifecycle interfaces on pages and their view models.</summary>
    public static class PageUtilities
    {
        /// <summary>The page on top: the last modal page (else the main page), followed into navigation pages.</summary>
        public static Page GetCurrentPage(Page mainPage)
        {
            var page = mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            while (true)
            {
                switch (page)
                {
                    case NavigationPage navigationPage when navigationPage.CurrentPage != null:
                        page = navigationPage.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }

        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
                action(viewAsT);
            if (view is BindableObject bindable && bindable.BindingContext is T viewModel && !ReferenceEquals(viewModel, view))
                action(viewModel);
        }

        public static void OnNavigatedTo(object page, INavigationParameters parameters) =>
            InvokeViewAndViewModelAction<INavigatedAware>(page, aware => aware.OnNavigatedTo(parameters));

        public static void OnNavigatedFrom(object page, INavigationParameters parameters) =>
            InvokeViewAndViewModelAction<INavigatedAware>(page, aware => aware.OnNavigatedFrom(parameters));

        /// <summary>Destroys the page, the pages it holds, and their view models; the page loses its BindingContext.</summary>
        public static void DestroyPage(Page page)
        {
            if (page == null)
                return;
            switch (page)
            {
                case NavigationPage navigationPage:
                    foreach (var child in navigationPage.Navigation.NavigationStack.Reverse().ToList())
                        DestroyPage(child);
                    break;
            }
            InvokeViewAndViewModelAction<IDestructible>(page, destructible => destructible.Destroy());
            page.BindingContext = null;
        }
    }
}
