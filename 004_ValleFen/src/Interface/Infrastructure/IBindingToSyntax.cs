/*
 * First step after Bind<T>: choose what the binding produces, which is an implementation type, T
 * itself, a method of the context or a fixed object.
 */
using System;

namespace ValleFen.Interface.Infrastructure
{
    public interface IBindingToSyntax<T>
    {
        IBindingSyntax To<TImplementation>() where TImplementation : T;

        IBindingSyntax ToSelf();

        IBindingSyntax ToMethod(Func<IBindingContext, T> method);

        IBindingSyntax ToMethod<TImplementation>(Func<IBindingContext, TImplementation> method)
            where TImplementation : T;

        IBindingSyntax ToConstant<TImplementation>(TImplementation constant) where TImplementation : T;
    }
}
