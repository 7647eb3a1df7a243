/*
 * Resolves by forwarding to its injector with itself added to the context. ManagedScopeLifecycle
 * reads the scope from that context and keeps objects in this Storage, which ends when the scope
 * is disposed.
 */
using ValleFen.Interface;
using ValleFen.Scope;

namespace ValleFen.Core
{
    /// <summary>
    /// Holds the objects of managed-scope bindings resolved through it until it is disposed.
    /// </summary>
    public class ManagedScope : DisposableObject, IManagedScope
    {
        private readonly IInjector _injector;

        public ManagedScope(IInjector injector)
        {
            _injector = injector;
            Storage = new ScopeStorage();
        }

        internal ScopeStorage Storage { get; private set; }

        public T Get<T>()
        {
            return (T) Resolve(new BindingContext(typeof(T), null, _injector));
        }

        public object Resolve(IBindingContext context)
        {
            return _injector.Resolve(new BindingContext(context, context.Service, context.TargetType, this));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // ScopeStorage disposes only values whose binding set TryDisposeObjects.
                Storage.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
