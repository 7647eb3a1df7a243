/*
 * Tests the HTTP request and session scopes without a web server: requests are HttpContext objects
 * built in the test and placed in HttpContext.Current by hand. xunit creates a new instance for
 * each test, so each test gets a new injector with a request-scoped Disposable and a
 * session-scoped SessionScopeService. Dispose clears the current context and disposes the
 * injector.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using ValleFen.Core;
using ValleFen.Web;
using ValleFen.Web.Scope;
using ValleFenMvcApplication.Models;
using Xunit;

namespace ValleFen.Tests
{
    public class WebScopeTests : IDisposable
    {
        private class Disposable : DisposableObject
        {
        }

        private readonly DordelixInjector _injector = new DordelixInjector();

        public WebScopeTests()
        {
            _injector.Bind<Disposable>().ToSelf().InHttpRequestScope().TryDisposeObjects();
            _injector.Bind<SessionScopeService>().ToSelf().InHttpSessionScope().TryDisposeObjects();
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            _injector.Dispose();
        }

        private static HttpContext StartRequest(IHttpSessionState session = null)
        {
            // Each call makes a new context and so stands for a new request. A given session
            // object is attached to it, so two calls with one session look like two requests in
            // the same session.
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
            if (session != null)
            {
                SessionStateUtility.AddHttpSessionStateToContext(context, session);
            }

            return HttpContext.Current = context;
        }

        private static IHttpSessionState NewSession()
        {
            // A new random id each time, so each call gives a separate in-process session with a
            // 20-minute timeout.
            return new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
                null, 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        }

        [Fact]
        public void RequestScopeKeepsOneObjectPerRequestAndDisposesItAtTheEnd()
        {
            var request = StartRequest();
            var first = _injector.Get<Disposable>();
            Assert.Same(first, _injector.Get<Disposable>());

            // Ending the request is what disposes the objects held for it.
            HttpRequestScopeLifecycle.EndRequest(request);
            Assert.True(first.IsDisposed);

            StartRequest();
            // A new request has no object yet, so it gets a new one.
            Assert.NotSame(first, _injector.Get<Disposable>());
        }

        [Fact]
        public void SessionScopeKeepsOneObjectPerSessionAndDisposesItAtItsEnd()
        {
            var session = NewSession();
            StartRequest(session);
            var first = _injector.Get<SessionScopeService>();
            StartRequest(session);
            // A second request in the same session gets the same instance back.
            Assert.Same(first, _injector.Get<SessionScopeService>());

            var second = StartRequest(NewSession()).Session;
            var count = _injector.Get<SessionScopeService>().GetSessionCount();

            // The count is taken from the second session's instance, and the first instance must
            // then report one less, so the session count is shared by all SessionScopeService
            // instances.
            HttpSessionScopeLifecycle.EndSession(second);
            Assert.Equal(count - 1, first.GetSessionCount());
        }
    }
}
