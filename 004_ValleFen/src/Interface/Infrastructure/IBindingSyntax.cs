/*
 * Options set on a binding after its target: its scope, whether an ended scope disposes its
 * objects, and conditions on the binding context. Each option returns the syntax so calls chain.
 */
using System;
using ValleFen.Scope;

namespace ValleFen.Interface.Infrastructure
{
    public interface IBindingSyntax
    {
        IBindingSyntax InTransientScope();

        IBindingSyntax InSingletonScope();

        IBindingSyntax InThreadScope();

        IBindingSyntax InUnitOfWorkScope();

        IBindingSyntax InManagedScope();

        IBindingSyntax InWeakReferenceScope();

        IBindingSyntax InScope(ScopeLifecycleBase scopeLifecycle);

        /// <summary>
        /// The scope disposes the objects it holds when it ends.
        /// </summary>
        IBindingSyntax TryDisposeObjects();

        IBindingSyntax When(Func<IBindingContext, bool> condition);

        IBindingSyntax WhenInto<T>();
    }
}
