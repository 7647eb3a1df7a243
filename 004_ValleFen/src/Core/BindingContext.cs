/*
 * Carries what one resolution needs: the requested service, the type it is injected into, the
 * injector, and special parameters keyed by string. A child context keeps the parent's injector,
 * parameters and managed scope. The binding it carries lets ResolveCurrentService call that
 * binding's activator.
 */
using System;
using System.Collections.Generic;
using ValleFen.Interface;

namespace ValleFen.Core
{
    public class BindingContext : IBindingContext
    {
        public BindingContext(Type service, Type targetType, IInjector injector,
            IDictionary<string, object> specialParameters = null)
        {
            Service = service;
            TargetType = targetType;
            Injector = injector;
            // A null dictionary becomes an empty one, so lookups never need a null check.
            SpecialParameters = specialParameters ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// A context for a service that the parent's resolution needs: same injector, special
        /// parameters and managed scope.
        /// </summary>
        internal BindingContext(IBindingContext parent, Type service, Type targetType,
            ManagedScope managedScope = null, Binding binding = null)
            : this(service, targetType, parent.Injector, parent.SpecialParameters)
        {
            var parentContext = parent as BindingContext;
            // An explicit managed scope wins. Otherwise the scope is taken from the parent when
            // the parent is a BindingContext, and is null for any other parent.
            ManagedScope = managedScope ?? (parentContext == null ? null : parentContext.ManagedScope);
            Binding = binding;
        }

        public Type Service { get; private set; }

        public Type TargetType { get; private set; }

        public IInjector Injector { get; private set; }

        public IDictionary<string, object> SpecialParameters { get; private set; }

        internal ManagedScope ManagedScope { get; private set; }

        internal Binding Binding { get; private set; }

        /// <summary>
        /// Creates a new object of the binding being resolved.
        /// </summary>
        public object ResolveCurrentService()
        {
            // Binding is null on contexts made with the public constructor, so this needs a
            // context built with a binding, as Binding.Resolve does.
            return Binding.Activator(this);
        }
    }
}
