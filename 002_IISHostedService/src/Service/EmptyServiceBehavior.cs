/*
 * Service behavior whose three IServiceBehavior methods have empty bodies, so it validates nothing
 * and adds no binding parameters.
 */
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace IISHostedService.Service
{
    public class EmptyServiceBehavior : IServiceBehavior
    {
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Leaves the host's dispatchers unchanged, so this behavior adds no inspectors or instance
        /// providers to the service. Global registers it as a singleton.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
