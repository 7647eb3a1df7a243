/*
 * Holds its object only through a WeakReference, so the scope alone never keeps it alive. While
 * other code holds it, calls share it; after collection, the next call resolves a fresh one.
 */
using System;
using System.Collections.Generic;

namespace ValleFen.Scope
{
    /// <summary>
    /// Keeps its object while someone else does; a new one after it is collected.
    /// </summary>
    public class WeakReferenceScopeLifecycle : ScopeLifecycleBase
    {
        private readonly WeakReference _instance = new WeakReference(null);

        protected override object GetObjectFromScope()
        {
            // Read once into a local, which keeps the object alive between the null check and the
            // return.
            var instance = _instance.Target;
            if (instance == null)
            {
                _instance.Target = instance = Context.ResolveCurrentService();
            }

            return instance;
        }

        protected override IList<object> GetObjectsFromScope()
        {
            var instance = _instance.Target;
            return instance == null ? new object[0] : new[] { instance };
        }

        protected override void ClearScope()
        {
            _instance.Target = null;
        }
    }
}
