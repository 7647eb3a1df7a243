/*
 * Lazily resolves a single T through a managed scope created from the injector at construction.
 * The first read of Value resolves under a lock and caches the result, later reads return the
 * cache, and disposing the wrapper releases the scope.
 */
using System;
using ValleFen.Core;
using ValleFen.Interface;

namespace ValleFen.Example.Examples
{
    public class CustomManaged<T> : DisposableObject
    {
        private readonly IManagedScope _managedScope;
        private readonly IBindingContext _bindingContext;
        private readonly object _locker;

        private T _value;

        public CustomManaged(IInjector injector, IBindingContext bindingContext)
        {
            this._managedScope = injector.CreateManagedScope();
            this._bindingContext = bindingContext;
            this._locker = new object();
        }

        public Boolean IsValueCreated { get; set; }

        public T Value
        {
            get
            {
                // Fast path that skips the lock; the check is repeated inside the lock so threads
                // racing on the first read resolve only once.
                if (this.IsValueCreated)
                {
                    return this._value;
                }

                lock (this._locker)
                {
                    if (this.IsValueCreated)
                    {
                        return this._value;
                    }

                    this._value = (T) this._managedScope.Resolve(this._bindingContext);
                    this.IsValueCreated = true;
                }

                return this._value;
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Skipped when called from a finalizer.
                this._managedScope.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
