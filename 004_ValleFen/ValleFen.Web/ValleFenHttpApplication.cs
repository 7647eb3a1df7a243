using System;
using System.Web;
using ValleFen.Interface;
using ValleFen.Web.Interface;
using ValleFen.Web.Scope;

namespace ValleFen.Web
{
    /// <summary>
    /// An application that makes its injector and configuration at start and disposes the injector at its end.
    /// </summary>
    public abstract class ValleFenHttpApplication : HttpApplication
    {
        public static IInjector Injector { get; private set; }

        protected abstract IInjector CreateInjector();

        protected abstract void Configure(IApplicationConfiguration applicationConfiguration);

        protected void Application_Start()
        {
            Injector = CreateInjector();
            Configure(new ApplicationConfiguration(Injector));
        }

        protected void Application_End()
        {
            Injector.Dispose();
        }

        protected void Application_EndRequest()
        {
            HttpRequestScopeLifecycle.EndRequest(Context);
        }

        // Mono calls Session_End with (sender, e) only, Session being the ending session.
        protected void Session_End(object sender, EventArgs e)
        {
            HttpSessionScopeLifecycle.EndSession(Session);
        }
    }
}
