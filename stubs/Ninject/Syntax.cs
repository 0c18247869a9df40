// Stand-in for Ninject, which is not served: modules, the activation context and the binding
// syntax (To, ToSelf, ToMethod, InSingletonScope).
using System;
using Ninject.Activation;

namespace Ninject.Activation
{
    /// <summary>
    /// Builders that only record a target type, factory or singleton flag on the kernel's binding;
    /// unlike Ninject, no named, conditional or other scopes exist.
    /// </summary>
    public interface IContext
    {
        IKernel Kernel { get; }
    }
}

namespace Ninject.Modules
{
    using Ninject.Syntax;

    public abstract class NinjectModule
    {
        public IKernel Kernel { get; internal set; }

        public abstract void Load();

        public BindingBuilder<T> Bind<T>()
        {
            return Kernel.Bind<T>();
        }
    }
}

namespace Ninject.Syntax
{
    public class BindingBuilder<T>
    {
        private readonly Binding _binding;

        internal BindingBuilder(Binding binding)
        {
            _binding = binding;
        }

        public BindingBuilder<T> To<TImplementation>() where TImplementation : T
        {
            _binding.Implementation = typeof(TImplementation);
            return this;
        }

        public BindingBuilder<T> ToSelf()
        {
            _binding.Implementation = typeof(T);
            return this;
        }

        public BindingBuilder<T> ToMethod(Func<IContext, T> method)
        {
            _binding.Factory = c => method(c);
            return this;
        }

        public BindingBuilder<T> ToMethod<TImplementation>(Func<IContext, TImplementation> method) where TImplementation : T
        {
            _binding.Factory = c => method(c);
            return this;
        }

        public BindingBuilder<T> InSingletonScope()
        {
            _binding.Singleton = true;
            return this;
        }
    }
}
