/*
 * Custom lifecycle holding at most one instance. It resolves a new one when none is held or when
 * CreateNewObject is true, and otherwise returns the cached one. The object list mirrors that
 * single slot, and ClearScope empties it.
 */
using System;
using System.Collections.Generic;
using ValleFen.Scope;

namespace ValleFen.Example.Examples
{
    public class TestScopeLifecycle : ScopeLifecycleBase
    {
        private Object _instance;

        public Boolean CreateNewObject { get; set; }

        protected override Object GetObjectFromScope()
        {
            if (this._instance == null || this.CreateNewObject)
            {
                this._instance = this.Context.ResolveCurrentService();
            }

            return this._instance;
        }

        protected override IList<Object> GetObjectsFromScope()
        {
            if (this._instance == null)
            {
                return new Object[0];
            }

            return new[] { this._instance };
        }
        
        protected override void ClearScope()
        {
            this._instance = null;
        }
    }
}
