/*
 * Endpoint behavior whose four IEndpointBehavior methods all have empty bodies, so attaching it
 * leaves the endpoint's binding parameters, dispatcher and client runtime as they were.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace IISHostedService.Service
{
    public class EmptyEndPointBehavior : IEndpointBehavior
    {
        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Global registers this behavior only for NoLoggingTimeService, and this method adds
        /// nothing to its dispatcher.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }
    }
}
