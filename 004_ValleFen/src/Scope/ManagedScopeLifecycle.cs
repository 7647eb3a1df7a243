namespace ValleFen.Scope
{
    /// <summary>
    /// One object per managed scope (IInjector.CreateManagedScope).
    /// </summary>
    public class ManagedScopeLifecycle : StorageScopeLifecycleBase
    {
        protected override ScopeStorage GetStorage()
        {
            var managedScope = Context.ManagedScope;
            return managedScope == null ? null : managedScope.Storage;
        }
    }
}
