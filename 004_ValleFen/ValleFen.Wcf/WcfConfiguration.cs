using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using ValleFen.Core;
using ValleFen.Interface;
using ValleFen.Interface.Infrastructure;
using ValleFen.Wcf.Interface;

namespace ValleFen.Wcf
{
    /// <summary>
    /// The behaviours that service hosts get from the injector; each is a binding whose condition
    /// sees the service type as TargetType.
    /// </summary>
    public class WcfConfiguration
    {
        public WcfConfiguration(IInjector injector, bool withCallContext)
        {
            Injector = injector;

            if (withCallContext)
            {
                // The context of the call in progress, for the objects that a call creates.
                injector.Bind<OperationContext>().ToMethod(context => OperationContext.Current).InTransientScope();
            }
        }

        /// <summary>
        /// The started configuration, which CreateServiceHost uses.
        /// </summary>
        internal static WcfConfiguration Current { get; private set; }

        public IInjector Injector { get; private set; }

        public WcfConfiguration WithDispatchMessageInspector(Action<IBindingToSyntax<IDispatchMessageInspector>> binding)
        {
            return With(binding);
        }

        public WcfConfiguration WithReleaseInstanceBehavior(Action<IBindingToSyntax<IReleaseInstanceBehavior>> binding)
        {
            return With(binding);
        }

        public WcfConfiguration WithServiceBehavior(Action<IBindingToSyntax<IServiceBehavior>> binding)
        {
            return With(binding);
        }

        public WcfConfiguration WithEndPointBehavior(Action<IBindingToSyntax<IEndpointBehavior>> binding)
        {
            return With(binding);
        }

        public WcfConfiguration Start()
        {
            Current = this;
            return this;
        }

        internal ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            var host = new ServiceHost(serviceType, baseAddresses);
            var description = host.Description;

            if (!serviceType.IsDefined(typeof(ServiceBehaviorAttribute), true))
            {
                // .NET makes one instance per call of a sessionless binding for a service that names
                // no mode; Mono makes one for all calls unless told.
                description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.PerCall;
            }

            foreach (var behavior in Resolve<IServiceBehavior>(serviceType, "ServiceDescriptionParameterKey", description))
            {
                description.Behaviors.Add(behavior);
            }

            description.Behaviors.Add(new InjectorServiceBehavior(this, serviceType));

            // The endpoints are known when the host opens, whether from a config file or added in code.
            host.Opening += (sender, e) =>
            {
                foreach (var endpoint in description.Endpoints)
                {
                    foreach (var behavior in Resolve<IEndpointBehavior>(serviceType, "ServiceEndpointParameterKey", endpoint))
                    {
                        endpoint.Behaviors.Add(behavior);
                    }
                }
            };

            return host;
        }

        /// <summary>
        /// The objects of all bindings of T whose condition holds for the service type.
        /// </summary>
        internal IEnumerable<T> Resolve<T>(Type serviceType, string parameterKey = null, object parameter = null)
        {
            var parameters = new Dictionary<string, object>();
            if (parameterKey != null)
            {
                parameters[parameterKey] = parameter;
            }

            return Injector.ResolveAll(new BindingContext(typeof(T), serviceType, Injector, parameters)).Cast<T>();
        }

        private WcfConfiguration With<T>(Action<IBindingToSyntax<T>> binding)
        {
            binding(Injector.Bind<T>());
            return this;
        }
    }
}
