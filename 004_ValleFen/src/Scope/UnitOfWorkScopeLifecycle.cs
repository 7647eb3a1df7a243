namespace ValleFen.Scope
{
    /// <summary>
    /// One object per injector: a child injector has its own.
    /// </summary>
    public class UnitOfWorkScopeLifecycle : StorageScopeLifecycleBase
    {
        protected override ScopeStorage GetStorage()
        {
            return ((DordelixInjector) Context.Injector).UnitOfWorkStorage;
        }
    }
}
