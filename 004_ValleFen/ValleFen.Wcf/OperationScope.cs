using System.ServiceModel;
using ValleFen.Scope;

namespace ValleFen.Wcf
{
    /// <summary>
    /// What one WCF operation holds: its service instance and its operation-request objects.
    /// </summary>
    internal class OperationScope : IExtension<OperationContext>
    {
        public OperationScope()
        {
            Storage = new ScopeStorage();
        }

        /// <summary>
        /// The scope of the operation in progress; null outside an operation.
        /// </summary>
        public static OperationScope Current
        {
            get
            {
                var operationContext = OperationContext.Current;
                if (operationContext == null)
                {
                    return null;
                }

                var operationScope = operationContext.Extensions.Find<OperationScope>();
                if (operationScope == null)
                {
                    operationScope = new OperationScope();
                    operationContext.Extensions.Add(operationScope);
                }

                return operationScope;
            }
        }

        public ScopeStorage Storage { get; private set; }

        public object Instance { get; set; }

        public void Attach(OperationContext owner)
        {
        }

        public void Detach(OperationContext owner)
        {
        }
    }
}
