/*
 * Sets up the MVC application's injector and wires it into ASP.NET MVC. CreateInjector binds a
 * request-scoped service and a session-scoped service, the latter disposing its objects. Configure
 * enables HTTP configuration, maps the default route and installs a DependencyResolver backed by
 * the injector.
 */
using System;
using System.Web.Mvc;
using System.Web.Routing;
using ValleFen;
using ValleFen.Core;
using ValleFen.Exceptions;
using ValleFen.Interface;
using ValleFen.Web;
using ValleFen.Web.Interface;
using ValleFenMvcApplication.Models;
using ValleFenMvcApplication.Models.Interface;

namespace ValleFenMvcApplication
{
    public class MvcApplication : ValleFenHttpApplication
    {
        protected override IInjector CreateInjector()
        {
            var injector = new DordelixInjector();
            injector.Bind<IRequestScopeService>().To<RequestScopeService>().InHttpRequestScope();
            injector.Bind<ISessionScopeService>().To<SessionScopeService>().InHttpSessionScope().TryDisposeObjects();
            return injector;
        }

        protected override void Configure(IApplicationConfiguration applicationConfiguration)
        {
            applicationConfiguration.WithHttpConfiguration();

            RouteTable.Routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional });

            var injector = applicationConfiguration.Injector;
            // GetServices maps to ResolveAll, which yields an empty list for a type with no
            // bindings.
            DependencyResolver.SetResolver(
                type => GetService(injector, type),
                type => injector.ResolveAll(new BindingContext(type, null, injector)));
        }

        private static object GetService(IInjector injector, Type type)
        {
            try
            {
                return injector.Resolve(new BindingContext(type, null, injector));
            }
            catch (BindingNotFoundException)
            {
                // MVC treats null as not registered and uses its own default, so an unbound
                // interface does not raise here.
                return null;
            }
        }
    }
}
