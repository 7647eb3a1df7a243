/*
 * Raised when no binding, converter or constructor can supply the requested service.
 */
using System;

namespace ValleFen.Exceptions
{
    public class BindingNotFoundException : Exception
    {
        public BindingNotFoundException(Type service)
            : base(string.Format("No binding was found for {0}.", service))
        {
        }
    }
}
