/*
 * Keeps one object per thread; each thread resolves its own on first use.
 */
using System.Collections.Generic;
using System.Threading;

namespace ValleFen.Scope
{
    public class ThreadScopeLifecycle : ScopeLifecycleBase
    {
        /// <summary>
        /// Tracking every value lets Values list each thread's object for disposal.
        /// </summary>
        private ThreadLocal<object> _instances = new ThreadLocal<object>(true);

        protected override object GetObjectFromScope()
        {
            return _instances.Value ?? (_instances.Value = Context.ResolveCurrentService());
        }

        protected override IList<object> GetObjectsFromScope()
        {
            return _instances.Values;
        }

        protected override void ClearScope()
        {
            _instances.Dispose();
            // A fresh ThreadLocal makes later calls resolve anew.
            _instances = new ThreadLocal<object>(true);
        }
    }
}
