using System;
using System.Linq.Expressions;
using CPRMeter.Services.Interfaces;
using I18NPortable;
using Prism.Mvvm;
using Prism.Navigation;

namespace CPRMeter.ViewModels
{
    /// <summary>
    /// Shared base of the view models: translated strings, title, navigation and the Prism
    /// lifecycle hooks, which derived classes override as protected methods.
    /// </summary>
    public abstract class BaseViewModel : BindableBase, INavigatedAware, IDestructible
    {
        protected BaseViewModel(II18N strings, INavigationService navigationService, IPlatformService platformService)
        {
            Strings = strings;
            NavigationService = navigationService;
            PlatformService = platformService;
        }

        /// <summary>
        /// Public, because bindings use the path Strings[key].
        /// </summary>
        public II18N Strings { get; }

        protected INavigationService NavigationService { get; }

        protected IPlatformService PlatformService { get; }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value))
                {
                    return;
                }
                _title = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the property the expression names, e.g. () => Progress.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        protected virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        protected virtual void Destroy()
        {
        }

        void INavigatedAware.OnNavigatedTo(INavigationParameters parameters) => OnNavigatedTo(parameters);

        void INavigatedAware.OnNavigatedFrom(INavigationParameters parameters) => OnNavigatedFrom(parameters);

        void IDestructible.Destroy() => Destroy();
    }
}
