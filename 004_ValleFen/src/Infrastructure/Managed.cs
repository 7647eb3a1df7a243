using System;
using ValleFen.Core;
using ValleFen.Interface;

namespace ValleFen.Infrastructure
{
    /// <summary>
    /// Resolves its value in a managed scope of its own, which it disposes with itself.
    /// </summary>
    public class Managed<T> : DisposableObject
    {
        private readonly IManagedScope _managedScope;
        private readonly Lazy<T> _value;

        public Managed(IInjector injector, IBindingContext bindingContext)
        {
            _managedScope = injector.CreateManagedScope();
            _value = new Lazy<T>(() => (T) _managedScope.Resolve(bindingContext));
        }

        public T Value
        {
            get { return _value.Value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _managedScope.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
