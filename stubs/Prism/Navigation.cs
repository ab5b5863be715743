// Stand-in for Prism.Forms 7.2 (not served here): navigation interfaces, parameters and the 7.2 extension methods, written from this app's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Prism's INavigationService also has GoBackAsync(INavigationParameters) and NavigateAsync
    /// overloads that take a Uri. This stub has only these three members.
    /// </summary>
    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    /// <summary>The full navigation calls the extension methods forward to.</summary>
    public interface IPlatformNavigationService : INavigationService
    {
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated);

        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Prism's INavigationParameters also has typed reads such as GetValue&lt;T&gt; and
    /// TryGetValue. Here there is only the indexer, Add and ContainsKey.
    /// </summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);
    }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name,
            INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) =>
            ((IPlatformNavigationService)navigationService).NavigateAsync(name, parameters, useModalNavigation, animated);

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name,
            params (string Key, object Value)[] parameters)
        {
            var navigationParameters = new NavigationParameters();
            foreach (var (key, value) in parameters)
                navigationParameters.Add(key, value);
            return navigationService.NavigateAsync(name, navigationParameters);
        }

        public static Task<INavigationResult> GoBackToRootAsync(this INavigationService navigationService,
            INavigationParameters parameters = null) =>
            ((IPlatformNavigationService)navigationService).GoBackToRootAsync(parameters);
    }

    /// <summary>Page names and the page and view model types registered for them (RegisterForNavigation).</summary>
    public static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, Type> _viewModels = new Dictionary<Type, Type>();

        public static void Register(string name, Type pageType, Type viewModelType = null)
        {
            lock (_pages)
            {
                _pages[name] = pageType;
                if (viewModelType != null)
                    _viewModels[pageType] = viewModelType;
            }
        }

        public static Type GetPageType(string name)
        {
            lock (_pages)
                return _pages.TryGetValue(name, out var type) ? type : null;
        }

        public static Type GetViewModelType(Type pageType)
        {
            lock (_pages)
                return _viewModels.TryGetValue(pageType, out var type) ? type : null;
        }
    }
}
