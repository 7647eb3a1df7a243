using System;
using System.ServiceModel;
using ValleFen.Interface;
using ValleFen.Interface.Infrastructure;
using ValleFen.Web.Interface;

namespace ValleFen.Wcf
{
    public static class WcfExtensions
    {
        public static WcfConfiguration CreateWcfConfiguration(this IInjector injector, bool withCallContext = false)
        {
            return new WcfConfiguration(injector, withCallContext);
        }

        /// <summary>
        /// Starts the WCF configuration of the application's injector.
        /// </summary>
        public static WcfConfiguration WithWcfConfiguration(this IApplicationConfiguration applicationConfiguration)
        {
            return applicationConfiguration.Injector.CreateWcfConfiguration().Start();
        }

        /// <summary>
        /// A host for the service type whose instances and behaviours come from the started configuration.
        /// </summary>
        public static ServiceHost CreateServiceHost(this Type serviceType, params Uri[] baseAddresses)
        {
            return WcfConfiguration.Current.CreateServiceHost(serviceType, baseAddresses);
        }

        public static IBindingSyntax InOperationRequestScope(this IBindingSyntax syntax)
        {
            return syntax.InScope(new OperationRequestScopeLifecycle());
        }
    }
}
