/*
 * Contract of an injector: binding, resolving one or every match, children, managed scopes, and
 * unloading modules by name or type.
 */
using System;
using System.Collections.Generic;
using ValleFen.Core.Components;
using ValleFen.Interface.Infrastructure;

namespace ValleFen.Interface
{
    public interface IInjector : IDisposable
    {
        InjectorSettings Settings { get; }

        ComponentContainer Components { get; }

        IBindingToSyntax<T> Bind<T>();

        T Get<T>();

        object Resolve(IBindingContext context);

        /// <summary>
        /// Resolves every binding of the context's service whose condition holds.
        /// </summary>
        IList<object> ResolveAll(IBindingContext context);

        /// <summary>
        /// In DordelixInjector, a child searches its own bindings first, then this injector's.
        /// </summary>
        IInjector CreateChild();

        IManagedScope CreateManagedScope();

        void Unload(string name);

        void Unload(Type type);
    }
}
