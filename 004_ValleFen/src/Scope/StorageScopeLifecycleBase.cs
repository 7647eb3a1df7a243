using System.Collections.Generic;

namespace ValleFen.Scope
{
    /// <summary>
    /// A scope whose objects live in the storage of the current unit of work, request and the like;
    /// that storage disposes them. With no current storage each resolution gets a new object.
    /// </summary>
    public abstract class StorageScopeLifecycleBase : ScopeLifecycleBase
    {
        protected abstract ScopeStorage GetStorage();

        protected override object GetObjectFromScope()
        {
            var storage = GetStorage();
            return storage == null ? Context.ResolveCurrentService() : storage.GetOrAdd(this, Context.ResolveCurrentService);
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
