using ValleFen.Scope;

namespace ValleFen.Wcf
{
    /// <summary>
    /// One object per WCF operation; each object is let go when its operation ends.
    /// </summary>
    public class OperationRequestScopeLifecycle : StorageScopeLifecycleBase
    {
        protected override ScopeStorage GetStorage()
        {
            var operationScope = OperationScope.Current;
            return operationScope == null ? null : operationScope.Storage;
        }
    }
}
