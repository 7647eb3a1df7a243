/*
 * Maps each scope lifecycle to the one object it holds in this storage. On disposal it disposes
 * those objects whose lifecycle asks for it.
 */
using System;
using System.Collections.Generic;
using ValleFen.Core;

namespace ValleFen.Scope
{
    /// <summary>
    /// The objects that one unit of work, managed scope, request, session or operation holds, by scope.
    /// </summary>
    public class ScopeStorage : DisposableObject
    {
        private readonly Dictionary<ScopeLifecycleBase, object> _objects = new Dictionary<ScopeLifecycleBase, object>();

        /// <summary>
        /// Create runs inside the lock, so concurrent callers for one scope get the same object. If
        /// it throws, nothing is stored and the next call tries again.
        /// </summary>
        internal object GetOrAdd(ScopeLifecycleBase scope, Func<object> create)
        {
            lock (_objects)
            {
                object value;
                if (!_objects.TryGetValue(scope, out value))
                {
                    _objects[scope] = value = create();
                }

                return value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_objects)
                {
                    foreach (var pair in _objects)
                    {
                        var disposable = pair.Value as IDisposable;
                        // Objects of scopes without TryDisposeObjects are forgotten but left
                        // undisposed.
                        if (pair.Key.TryDisposeObjects && disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }

                    _objects.Clear();
                }
            }

            base.Dispose(disposing);
        }
    }
}
