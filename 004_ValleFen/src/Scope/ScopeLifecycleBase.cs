using System;
using System.Collections.Generic;
using System.Linq;
using ValleFen.Core;

namespace ValleFen.Scope
{
    /// <summary>
    /// Decides when a binding creates a new object and which ones it keeps.
    /// </summary>
    public abstract class ScopeLifecycleBase : IDisposable
    {
        private readonly object _locker = new object();

        /// <summary>
        /// The context of the resolution in progress.
        /// </summary>
        public BindingContext Context { get; private set; }

        public bool TryDisposeObjects { get; internal set; }

        internal object GetObject(BindingContext context)
        {
            lock (_locker)
            {
                var previous = Context;
                Context = context;

                try
                {
                    return GetObjectFromScope();
                }
                finally
                {
                    Context = previous;
                }
            }
        }

        protected abstract object GetObjectFromScope();

        protected abstract IList<object> GetObjectsFromScope();

        protected abstract void ClearScope();

        /// <summary>
        /// Ends the scope: disposes its objects when the binding asks for it, and forgets them.
        /// </summary>
        public void Dispose()
        {
            lock (_locker)
            {
                if (TryDisposeObjects)
                {
                    foreach (var disposable in GetObjectsFromScope().OfType<IDisposable>())
                    {
                        disposable.Dispose();
                    }
                }

                ClearScope();
            }
        }
    }
}
