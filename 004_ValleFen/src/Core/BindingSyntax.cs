/*
 * A fluent builder that writes into one Binding: the To methods set its activator, the In methods
 * replace its scope lifecycle, and When adds conditions. Each call returns the same builder, so
 * calls can be chained. A later To or In call replaces an earlier one, while When calls add up.
 */
using System;
using ValleFen.Interface;
using ValleFen.Interface.Infrastructure;
using ValleFen.Scope;

namespace ValleFen.Core
{
    internal class BindingSyntax<T> : IBindingToSyntax<T>, IBindingSyntax
    {
        private readonly Binding _binding;

        public BindingSyntax(Binding binding)
        {
            _binding = binding;
        }

        public IBindingSyntax To<TImplementation>() where TImplementation : T
        {
            // The activator component chooses a constructor of TImplementation when the binding is
            // resolved, not when this call is made.
            _binding.Activator = context =>
                context.Injector.Components.BindingActivatorComponent.Activate(typeof(TImplementation), context);
            return this;
        }

        public IBindingSyntax ToSelf()
        {
            return To<T>();
        }

        public IBindingSyntax ToMethod(Func<IBindingContext, T> method)
        {
            _binding.Activator = context => method(context);
            return this;
        }

        public IBindingSyntax ToMethod<TImplementation>(Func<IBindingContext, TImplementation> method)
            where TImplementation : T
        {
            _binding.Activator = context => method(context);
            return this;
        }

        public IBindingSyntax ToConstant<TImplementation>(TImplementation constant) where TImplementation : T
        {
            // Every creation returns the same captured object, so the chosen scope never yields a
            // different one.
            _binding.Activator = context => constant;
            return this;
        }

        public IBindingSyntax InTransientScope()
        {
            return InScope(new TransientScopeLifecycle());
        }

        public IBindingSyntax InSingletonScope()
        {
            return InScope(new SingletonScopeLifecycle());
        }

        public IBindingSyntax InThreadScope()
        {
            return InScope(new ThreadScopeLifecycle());
        }

        public IBindingSyntax InUnitOfWorkScope()
        {
            return InScope(new UnitOfWorkScopeLifecycle());
        }

        public IBindingSyntax InManagedScope()
        {
            return InScope(new ManagedScopeLifecycle());
        }

        public IBindingSyntax InWeakReferenceScope()
        {
            return InScope(new WeakReferenceScopeLifecycle());
        }

        public IBindingSyntax InScope(ScopeLifecycleBase scopeLifecycle)
        {
            // Copies the dispose flag to the new lifecycle, so TryDisposeObjects holds whether it
            // is called before or after the scope is chosen; this needs the binding to already
            // have a scope.
            scopeLifecycle.TryDisposeObjects = _binding.Scope.TryDisposeObjects;
            _binding.Scope = scopeLifecycle;
            return this;
        }

        public IBindingSyntax TryDisposeObjects()
        {
            _binding.Scope.TryDisposeObjects = true;
            return this;
        }

        public IBindingSyntax When(Func<IBindingContext, bool> condition)
        {
            var previous = _binding.Condition;
            // Conditions combine with AND: after When(a).When(b) the binding matches only when
            // both hold, and a is checked first.
            _binding.Condition = previous == null ? condition : context => previous(context) && condition(context);
            return this;
        }

        public IBindingSyntax WhenInto<TTarget>()
        {
            // The target type must be exactly TTarget, so a type derived from TTarget does not
            // match.
            return When(context => context.TargetType == typeof(TTarget));
        }
    }
}
