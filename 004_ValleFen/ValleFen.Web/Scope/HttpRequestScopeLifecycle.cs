/*
 * Keeps one ScopeStorage per request in HttpContext.Items under a fixed key, creating it on first
 * use, and EndRequest removes it and disposes it.
 */
using System.Web;
using ValleFen.Scope;

namespace ValleFen.Web.Scope
{
    /// <summary>
    /// One object per HTTP request, kept in the request's Items until the request ends.
    /// </summary>
    public class HttpRequestScopeLifecycle : StorageScopeLifecycleBase
    {
        private const string StorageKey = "ValleFen.Web.HttpRequestScope";

        protected override ScopeStorage GetStorage()
        {
            var context = HttpContext.Current;
            if (context == null)
            {
                // When no request is in progress, there is no storage.
                return null;
            }

            var storage = (ScopeStorage) context.Items[StorageKey];
            if (storage == null)
            {
                context.Items[StorageKey] = storage = new ScopeStorage();
            }

            return storage;
        }

        public static void EndRequest(HttpContext context)
        {
            var storage = (ScopeStorage) context.Items[StorageKey];
            if (storage != null)
            {
                // The storage is removed before it is disposed, so a later GetStorage in the same
                // request creates new storage rather than returning the disposed one.
                context.Items.Remove(StorageKey);
                storage.Dispose();
            }
        }
    }
}
