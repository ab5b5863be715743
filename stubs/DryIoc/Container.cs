// Stand-in for DryIoc 4.0.7 (not served here): a small working container written from this app's calls
// (Prism's DryIoc rules: constructor with the most resolvable arguments, concrete types resolved unregistered,
// a new registration replaces the old one).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DryIoc
{
    /// <summary>How long a registered service lives.</summary>
    public interface IReuse
    {
    }

    /// <summary>
    /// Only transient and singleton reuse exist in this stub, while DryIoc also has scoped reuses.
    /// </summary>
    public static class Reuse
    {
        public static readonly IReuse Transient = new ReuseKind();
        public static readonly IReuse Singleton = new ReuseKind();

        private sealed class ReuseKind : IReuse
        {
        }
    }

    public class ContainerException : InvalidOperationException
    {
        public ContainerException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public interface IResolver
    {
        /// <summary><paramref name="args"/> are handed to the constructor of the resolved type by parameter type.</summary>
        object Resolve(Type serviceType, object[] args);
    }

    public interface IRegistrator
    {
        void Register(Type serviceType, Type implementationType, IReuse reuse = null);

        void RegisterInstance(Type serviceType, object instance);
    }

    public interface IContainer : IResolver, IRegistrator
    {
    }

    /// <summary>
    /// Unlike DryIoc's Container, this one does not implement IDisposable, so disposing the
    /// container never disposes the singletons it created.
    /// </summary>
    public class Container : IContainer
    {
        private readonly object _sync = new object();
        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        [ThreadStatic] private static HashSet<Type> _resolving;

        public void Register(Type serviceType, Type implementationType, IReuse reuse = null)
        {
            if (implementationType.IsAbstract || !serviceType.IsAssignableFrom(implementationType))
                throw new ContainerException($"Unable to register {implementationType} as {serviceType}.");
            lock (_sync)
                _registrations[serviceType] = new Registration { ImplementationType = implementationType, IsSingleton = reuse == Reuse.Singleton };
        }

        public void RegisterInstance(Type serviceType, object instance)
        {
            lock (_sync)
                _registrations[serviceType] = new Registration { ImplementationType = instance?.GetType() ?? serviceType, IsSingleton = true, Instance = instance, HasInstance = true };
        }

        public object Resolve(Type serviceType, object[] args)
        {
            Registration registration;
            lock (_sync)
                _registrations.TryGetValue(serviceType, out registration);

            if (registration == null && !IsAutoConcrete(serviceType))
                throw new ContainerException($"Unable to resolve {serviceType}: it is not registered and not a concrete class.");

            if (registration == null)
                return Create(serviceType, args);
            if (!registration.IsSingleton)
                return Create(registration.ImplementationType, args);
            lock (registration)
            {
                if (!registration.HasInstance)
                {
                    registration.Instance = Create(registration.ImplementationType, args);
                    registration.HasInstance = true;
                }
                return registration.Instance;
            }
        }

        private object Create(Type type, object[] args)
        {
            _resolving ??= new HashSet<Type>();
            if (!_resolving.Add(type))
                throw new ContainerException($"Recursive dependency detected while resolving {type}.");
            try
            {
                var constructor = PickConstructor(type, args, 0)
                    ?? throw new ContainerException($"Unable to resolve {type}: no public constructor has only resolvable parameters.");
                var values = constructor.GetParameters().Select(p => ResolveParameter(p, args)).ToArray();
                try
                {
                    return constructor.Invoke(values);
                }
                catch (TargetInvocationException e)
                {
                    throw new ContainerException($"The constructor of {type} threw: {e.InnerException?.Message}", e.InnerException);
                }
            }
            finally
            {
                _resolving.Remove(type);
            }
        }

        private object ResolveParameter(ParameterInfo parameter, object[] args)
        {
            var supplied = args?.FirstOrDefault(a => a != null && parameter.ParameterType.IsInstanceOfType(a));
            if (supplied != null)
                return supplied;
            if (CanResolve(parameter.ParameterType, 1))
                return Resolve(parameter.ParameterType, null);
            return parameter.HasDefaultValue ? parameter.DefaultValue : null;
        }

        /// <summary>The public constructor with the most parameters that can all be supplied.</summary>
        private ConstructorInfo PickConstructor(Type type, object[] args, int depth)
        {
            return type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p =>
                    p.HasDefaultValue
                    || (args != null && args.Any(a => a != null && p.ParameterType.IsInstanceOfType(a)))
                    || CanResolve(p.ParameterType, depth + 1)));
        }

        private bool IsRegistered(Type serviceType)
        {
            lock (_sync)
                return _registrations.ContainsKey(serviceType);
        }

        private bool CanResolve(Type type, int depth)
        {
            if (IsRegistered(type))
                return true;
            return depth < 12 && IsAutoConcrete(type) && PickConstructor(type, null, depth) != null;
        }

        private static bool IsAutoConcrete(Type type) =>
            type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && !type.IsArray
            && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type);

        private sealed class Registration
        {
            public Type ImplementationType;
            public bool IsSingleton;
            public bool HasInstance;
            public object Instance;
        }
    }

    /// <summary>DryIoc's resolve extensions.</summary>
    public static class Resolver
    {
        public static object Resolve(this IResolver resolver, Type serviceType) =>
            resolver.Resolve(serviceType, null);
    }
}
