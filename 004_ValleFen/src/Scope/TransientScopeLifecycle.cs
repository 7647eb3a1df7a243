/*
 * Resolves a new object on every request and keeps none, so ending the scope has nothing to
 * dispose.
 */
using System.Collections.Generic;

namespace ValleFen.Scope
{
    public class TransientScopeLifecycle : ScopeLifecycleBase
    {
        protected override object GetObjectFromScope()
        {
            return Context.ResolveCurrentService();
        }

        protected override IList<object> GetObjectsFromScope()
        {
            return new object[0];
        }

        protected override void ClearScope()
        {
        }
    }
}
