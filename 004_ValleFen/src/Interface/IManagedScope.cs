/*
 * A disposable scope that resolves services as its injector does.
 */
using System;

namespace ValleFen.Interface
{
    public interface IManagedScope : IDisposable
    {
        T Get<T>();

        object Resolve(IBindingContext context);
    }
}
