/*
 * Keeps one ScopeStorage per session in the session state under a fixed key, creating it on first
 * use, and EndSession removes it and disposes it.
 */
using System.Web;
using System.Web.SessionState;
using ValleFen.Scope;

namespace ValleFen.Web.Scope
{
    /// <summary>
    /// One object per HTTP session, kept in the session until it ends.
    /// </summary>
    public class HttpSessionScopeLifecycle : StorageScopeLifecycleBase
    {
        private const string StorageKey = "ValleFen.Web.HttpSessionScope";

        protected override ScopeStorage GetStorage()
        {
            // Outside a request, or in a request that has no session state, there is no storage.
            var session = HttpContext.Current == null ? null : HttpContext.Current.Session;
            if (session == null)
            {
                return null;
            }

            var storage = (ScopeStorage) session[StorageKey];
            if (storage == null)
            {
                session[StorageKey] = storage = new ScopeStorage();
            }

            return storage;
        }

        public static void EndSession(HttpSessionState session)
        {
            var storage = (ScopeStorage) session[StorageKey];
            if (storage != null)
            {
                // The storage is removed before it is disposed, so a later GetStorage in the same
                // session creates new storage rather than returning the disposed one.
                session.Remove(StorageKey);
                storage.Dispose();
            }
        }
    }
}
