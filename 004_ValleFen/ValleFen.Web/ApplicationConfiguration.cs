/*
 * Keeps the injector for web setup. WithHttpConfiguration binds HttpContextBase as transient, so
 * each resolution wraps whatever HttpContext.Current is at that moment.
 */
using System.Web;
using ValleFen.Interface;
using ValleFen.Web.Interface;

namespace ValleFen.Web
{
    public class ApplicationConfiguration : IApplicationConfiguration
    {
        public ApplicationConfiguration(IInjector injector)
        {
            Injector = injector;
        }

        public IInjector Injector { get; private set; }

        public IApplicationConfiguration WithHttpConfiguration()
        {
            Injector.Bind<HttpContextBase>()
                .ToMethod(context => new HttpContextWrapper(HttpContext.Current))
                .InTransientScope();
            return this;
        }
    }
}
