/*
 * Adds fluent shortcuts that put a binding in the per-request or per-session web scope; each call
 * creates a new lifecycle object.
 */
using ValleFen.Interface.Infrastructure;
using ValleFen.Web.Scope;

namespace ValleFen.Web
{
    public static class BindingSyntaxExtensions
    {
        public static IBindingSyntax InHttpRequestScope(this IBindingSyntax syntax)
        {
            return syntax.InScope(new HttpRequestScopeLifecycle());
        }

        public static IBindingSyntax InHttpSessionScope(this IBindingSyntax syntax)
        {
            return syntax.InScope(new HttpSessionScopeLifecycle());
        }
    }
}
