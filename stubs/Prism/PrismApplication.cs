// Stand-in for Prism.Forms / Prism.DryIoc.Forms 7.2 (not served here): the application base and the DryIoc
// container extension, written from this app's calls. Start: container → platform RegisterTypes → app
// RegisterTypes → OnInitialized.
using System;
using System.Linq;
using DryIoc;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        private readonly IPlatformInitializer _platformInitializer;
        private IContainerExtension _containerExtension;

        public new static PrismApplicationBase Current => Application.Current as PrismApplicationBase;

        public IContainerProvider Container => _containerExtension;

        /// <summary>The app's navigation service: bound to no page, it works from the page on top.</summary>
        protected INavigationService NavigationService { get; set; }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            _platformInitializer = platformInitializer;
            InitializeInternal();
        }

        protected virtual void InitializeInternal()
        {
            Initialize();
            OnInitialized();
        }

        protected virtual void Initialize()
        {
            _containerExtension = CreateContainerExtension();
            RegisterRequiredTypes(_containerExtension);
            _platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            _containerExtension.FinalizeExtension();
            NavigationService = _containerExtension.Resolve<INavigationService>();
        }

        protected abstract IContainerExtension CreateContainerExtension();

        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerExtension>(_containerExtension);
            // Only these three registrations are made. Prism also registers services such as
            // IEventAggregator and IPageDialogService here, so resolving those from this container
            // fails.
            containerRegistry.Register<INavigationService, PageNavigationService>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.DryIoc
{
    /// <summary>Prism's wrapper around the DryIoc container.</summary>
    public class DryIocContainerExtension : IContainerExtension<IContainer>
    {
        public DryIocContainerExtension(IContainer container)
        {
            Instance = container;
        }

        public IContainer Instance { get; }

        /// <summary>The DryIoc container itself.</summary>
        public IContainer GetContainer() => Instance;

        public void FinalizeExtension()
        {
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.Register(from, to, Reuse.Singleton);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.Register(from, to, Reuse.Transient);
            return this;
        }

        public object Resolve(Type type) => Instance.Resolve(type, null);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters) =>
            Instance.Resolve(type, parameters.Select(p => p.Instance).ToArray());
    }

    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer platformInitializer) : base(platformInitializer)
        {
        }

        /// <summary>Prism's DryIoc wrapper; <c>Container.GetContainer()</c> gives the DryIoc container.</summary>
        public new DryIocContainerExtension Container => (DryIocContainerExtension)base.Container;

        /// <summary>
        /// This uses the default DryIoc rules. Prism instead builds the container with automatic
        /// resolution of unregistered concrete types, and a repeated registration replaces the
        /// earlier one.
        /// </summary>
        protected override IContainerExtension CreateContainerExtension() => new DryIocContainerExtension(new Container());
    }
}
