// Stand-in for Prism.Core / Prism.Forms 7.2 (not served here): container abstraction and its extension methods, written from this app's calls.
using System;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry Register(Type from, Type to);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);

        /// <summary>Resolves <paramref name="type"/>, handing the given instances to its constructor.</summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        void FinalizeExtension();
    }

    public interface IContainerExtension<out TContainer> : IContainerExtension
    {
        TContainer Instance { get; }
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry containerRegistry, TInterface instance) =>
            containerRegistry.RegisterInstance(typeof(TInterface), instance);

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom =>
            containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry containerRegistry) =>
            containerRegistry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom =>
            containerRegistry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<T>(this IContainerRegistry containerRegistry) =>
            containerRegistry.Register(typeof(T), typeof(T));

        /// <summary>Registers the page under <paramref name="name"/> (default: the type name) with no view model.</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null) where TView : Page =>
            containerRegistry.RegisterForNavigation(typeof(TView), null, name);

        /// <summary>Registers the page under <paramref name="name"/> (default: the type name) with the view model it gets as BindingContext.</summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
            where TView : Page where TViewModel : class =>
            containerRegistry.RegisterForNavigation(typeof(TView), typeof(TViewModel), name);

        public static void RegisterForNavigation(this IContainerRegistry containerRegistry, Type viewType, Type viewModelType, string name)
        {
            name = string.IsNullOrEmpty(name) ? viewType.Name : name;
            PageNavigationRegistry.Register(name, viewType, viewModelType);
        }
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }
}
