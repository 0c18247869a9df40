// Stand-in for Ninject, which is not served: a kernel that resolves bindings, singletons and
// constructor injection by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    /// <summary>
    /// A reflection-based kernel: modules register bindings, Get uses the single binding or
    /// self-binds a concrete class, and constructor arguments come from recursive Get calls. Unlike
    /// Ninject, it has no named or conditional bindings, and the kernel is not disposable, so
    /// singletons are never disposed.
    /// </summary>
    public class NinjectSettings
    {
        public NinjectSettings()
        {
            // Unlike Ninject, where true makes the kernel look for extension assemblies, nothing
            // here reads this setting.
            LoadExtensions = true;
        }

        /// <summary>
        /// Kept for the callers; this kernel has no extensions to load.
        /// </summary>
        public bool LoadExtensions { get; set; }
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }

    public interface IKernel
    {
        BindingBuilder<T> Bind<T>();
        T Get<T>();
        object Get(Type service);
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();

        [ThreadStatic]
        private static HashSet<Type> _constructing;

        public StandardKernel(params NinjectModule[] modules) : this(new NinjectSettings(), modules) { }

        public StandardKernel(NinjectSettings settings, params NinjectModule[] modules)
        {
            Settings = settings;
            foreach (var module in modules)
            {
                module.Kernel = this;
                module.Load();
            }
        }

        public NinjectSettings Settings { get; private set; }

        public BindingBuilder<T> Bind<T>()
        {
            var binding = new Binding(typeof(T));
            lock (_bindings)
            {
                List<Binding> list;
                if (!_bindings.TryGetValue(typeof(T), out list))
                {
                    _bindings[typeof(T)] = list = new List<Binding>();
                }
                list.Add(binding);
            }
            return new BindingBuilder<T>(binding);
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public object Get(Type service)
        {
            var binding = FindBinding(service);
            if (binding != null)
            {
                return binding.Resolve(this);
            }
            if (!IsSelfBindable(service))
            {
                throw new ActivationException("No matching bindings are available, and the type is not self-bindable: " + service);
            }
            return Construct(service);
        }

        private Binding FindBinding(Type service)
        {
            lock (_bindings)
            {
                List<Binding> list;
                if (!_bindings.TryGetValue(service, out list))
                {
                    return null;
                }
                if (list.Count > 1)
                {
                    throw new ActivationException("More than one matching bindings are available for " + service);
                }
                return list[0];
            }
        }

        private static bool IsSelfBindable(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !type.ContainsGenericParameters
                && !typeof(Delegate).IsAssignableFrom(type);
        }

        private bool CanResolve(ParameterInfo parameter)
        {
            return FindBinding(parameter.ParameterType) != null || IsSelfBindable(parameter.ParameterType) || parameter.HasDefaultValue;
        }

        /// <summary>
        /// Uses the public constructor with the most parameters that can all be resolved; a
        /// parameter with nothing bound and a default value gets the default.
        /// </summary>
        internal object Construct(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(CanResolve));
            if (constructor == null)
            {
                throw new ActivationException("No constructor of " + type + " can be resolved.");
            }

            var constructing = _constructing ?? (_constructing = new HashSet<Type>());
            if (!constructing.Add(type))
            {
                throw new ActivationException("Cyclical dependency detected while activating " + type);
            }
            try
            {
                var arguments = constructor.GetParameters()
                    .Select(p => p.HasDefaultValue && FindBinding(p.ParameterType) == null && !IsSelfBindable(p.ParameterType)
                        ? p.DefaultValue
                        : Get(p.ParameterType))
                    .ToArray();
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                constructing.Remove(type);
            }
        }
    }

    internal class Binding : IContext
    {
        private readonly object _lock = new object();
        private bool _created;
        private object _instance;

        public Binding(Type service)
        {
            Service = service;
            Implementation = service;
        }

        public Type Service { get; private set; }
        public Type Implementation { get; set; }
        public Func<IContext, object> Factory { get; set; }
        public bool Singleton { get; set; }
        public IKernel Kernel { get; private set; }

        public object Resolve(StandardKernel kernel)
        {
            if (!Singleton)
            {
                return Create(kernel);
            }
            lock (_lock)
            {
                if (!_created)
                {
                    _instance = Create(kernel);
                    _created = true;
                }
                return _instance;
            }
        }

        private object Create(StandardKernel kernel)
        {
            // The kernel is set just before the factory runs. Unlike Ninject's context, this one
            // offers a ToMethod callback nothing else, such as the request or the binding.
            Kernel = kernel;
            return Factory != null ? Factory(this) : kernel.Construct(Implementation);
        }
    }
}
