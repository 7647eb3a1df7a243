using System;

namespace ValleFen.Interface.Components
{
    /// <summary>
    /// Builds a service that has no binding of its own from the bindings of another.
    /// </summary>
    public interface IBindingConverter
    {
        bool CanConvert(Type service);

        object Convert(IBindingContext context);

        IBindingConverter Clone();
    }
}
