using System;
using System.Collections.Generic;

namespace ValleFen.Interface
{
    public interface IBindingContext
    {
        Type Service { get; }

        /// <summary>
        /// The type that the service is injected into; null for a direct request.
        /// </summary>
        Type TargetType { get; }

        IInjector Injector { get; }

        IDictionary<string, object> SpecialParameters { get; }
    }
}
