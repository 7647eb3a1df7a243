/*
 * One registration: the service it answers, an optional condition, the activator that creates
 * objects, and the scope lifecycle that decides when objects are reused.
 */
using System;
using ValleFen.Interface;
using ValleFen.Interface.Modules;
using ValleFen.Scope;

namespace ValleFen.Core
{
    internal class Binding
    {
        public Binding(Type service, ScopeLifecycleBase scope, IInjectorModule module)
        {
            Service = service;
            Scope = scope;
            Module = module;
        }

        public Type Service { get; private set; }

        public IInjectorModule Module { get; private set; }

        public ScopeLifecycleBase Scope { get; set; }

        public Func<BindingContext, object> Activator { get; set; }

        public Func<IBindingContext, bool> Condition { get; set; }

        public bool Matches(IBindingContext context)
        {
            // Only the exact service type matches, and a null condition always holds.
            return Service == context.Service && (Condition == null || Condition(context));
        }

        public object Resolve(IBindingContext context)
        {
            // Goes through the scope with a child context that carries this binding, so
            // ResolveCurrentService can reach its activator.
            return Scope.GetObject(new BindingContext(context, context.Service, context.TargetType, binding: this));
        }
    }
}
