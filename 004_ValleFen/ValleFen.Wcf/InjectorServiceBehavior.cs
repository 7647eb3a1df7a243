/*
 * Puts itself on every endpoint dispatcher of the host as both the instance provider and a message
 * inspector, and adds the inspectors resolved for the service type. GetInstance resolves each
 * call's service object from the injector and records it on the current OperationScope.
 * BeforeSendReply hands that recorded object to each resolved IReleaseInstanceBehavior and then
 * disposes the scope's storage. Within one operation, GetInstance has to run before
 * BeforeSendReply for the instance to be there.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using ValleFen.Wcf.Interface;

namespace ValleFen.Wcf
{
    /// <summary>
    /// Gives each endpoint of a service its instances from the injector and the configured message
    /// inspectors, and ends each call: release-instance behaviours, then the operation scope.
    /// </summary>
    internal class InjectorServiceBehavior : IServiceBehavior, IInstanceProvider, IDispatchMessageInspector
    {
        /// <summary>
        /// Gives access to the injector and resolves the inspectors and release behaviours bound
        /// for this service type.
        /// </summary>
        private readonly WcfConfiguration _configuration;
        private readonly Type _serviceType;

        public InjectorServiceBehavior(WcfConfiguration configuration, Type serviceType)
        {
            _configuration = configuration;
            _serviceType = serviceType;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            // Only ChannelDispatcher entries are walked, and the endpoints of all of them are
            // flattened into one sequence.
            var endpointDispatchers = serviceHostBase.ChannelDispatchers.OfType<ChannelDispatcher>()
                .SelectMany(channelDispatcher => channelDispatcher.Endpoints);

            foreach (var endpointDispatcher in endpointDispatchers)
            {
                var runtime = endpointDispatcher.DispatchRuntime;
                // Replaces WCF's own instance creation for this endpoint with GetInstance below.
                runtime.InstanceProvider = this;
                // Added as an inspector for the BeforeSendReply hook; AfterReceiveRequest does no
                // work.
                runtime.MessageInspectors.Add(this);

                // The endpoint dispatcher goes in as a special parameter under this key, so
                // binding conditions can inspect it.
                var inspectors = _configuration.Resolve<IDispatchMessageInspector>(
                    _serviceType, "EndpointDispatcherParameterKey", endpointDispatcher);
                foreach (var inspector in inspectors)
                {
                    runtime.MessageInspectors.Add(inspector);
                }
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            // The message is not used when resolving, so a null message is passed.
            return GetInstance(instanceContext, null);
        }

        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            var injector = _configuration.Injector;
            // The service type is the requested service with no target type; the injector's
            // bindings and activator choose the object.
            var instance = injector.Resolve(new Core.BindingContext(_serviceType, null, injector));

            var operationScope = OperationScope.Current;
            // Outside an operation Current is null, and the instance is returned without being
            // recorded.
            if (operationScope != null)
            {
                operationScope.Instance = instance;
            }

            return instance;
        }

        /// <summary>
        /// Mono never calls it: instances are released at the end of each call, in BeforeSendReply.
        /// </summary>
        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // The null return becomes the correlationState passed to BeforeSendReply, which does
            // not read it.
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            var operationScope = OperationScope.Current;

            // Release behaviours run while the storage's operation-request objects still exist;
            // disposing the storage afterwards ends them.
            foreach (var behavior in _configuration.Resolve<IReleaseInstanceBehavior>(_serviceType))
            {
                behavior.Release(OperationContext.Current.InstanceContext, operationScope.Instance);
            }

            operationScope.Storage.Dispose();
        }
    }
}
