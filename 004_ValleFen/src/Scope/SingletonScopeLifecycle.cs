/*
 * Keeps the first object its binding resolves and returns it on each later call until the scope is
 * disposed.
 */
using System.Collections.Generic;

namespace ValleFen.Scope
{
    public class SingletonScopeLifecycle : ScopeLifecycleBase
    {
        private object _instance;

        protected override object GetObjectFromScope()
        {
            // GetObject's lock keeps two threads from both creating it.
            return _instance ?? (_instance = Context.ResolveCurrentService());
        }

        protected override IList<object> GetObjectsFromScope()
        {
            return _instance == null ? new object[0] : new[] { _instance };
        }

        protected override void ClearScope()
        {
            _instance = null;
        }
    }
}
