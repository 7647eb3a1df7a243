/*
 * Builds the dependency bindings and the WCF extension registrations for the IIS-hosted
 * application. CreateInjector creates the container that resolves ITimeService and ILogWriter.
 * Configure chains registrations onto the application configuration: a message inspector, a
 * release behavior, a service behavior and endpoint behaviors. WhenInto ties some of these
 * registrations to one particular time-service type.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using CommonUtils.Infrastructure;
using CommonUtils.Interface;
using CommonUtils.Service;
using IISHostedService.Service;
using ValleFen;
using ValleFen.Interface;
using ValleFen.Web;
using ValleFen.Web.Interface;
using ValleFen.Wcf;

namespace IISHostedService
{
    public class Global : ValleFenHttpApplication
    {
        /// <summary>
        /// Returns a new DordelixInjector that holds only the two bindings below.
        /// </summary>
        protected override IInjector CreateInjector()
        {
            var injector = new DordelixInjector();

            // ITimeService is bound with the operation-request scope, unlike the singleton log
            // writer on the next line.
            injector.Bind<ITimeService>().To<DefaultTimeService>().InOperationRequestScope();
            // One shared EmptyLogWriter is enough because it keeps no state.
            injector.Bind<ILogWriter>().To<EmptyLogWriter>().InSingletonScope();

            return injector;
        }

        protected override void Configure(IApplicationConfiguration applicationConfiguration)
        {
            // Each With call returns the configuration, so the registrations chain.
            // WithDispatchMessageInspector is called more than once, and each call adds a separate
            // registration. WhenInto limits LogMessageInspector to LoggingTimeService and
            // EmptyEndPointBehavior to NoLoggingTimeService, and it is the only difference in how
            // those two types are treated here.
            applicationConfiguration
                .WithHttpConfiguration()
                .WithWcfConfiguration()

                .WithDispatchMessageInspector(syntax => syntax
                    .To<LogMessageInspector>()
                        .WhenInto<LoggingTimeService>()
                    .InSingletonScope()
                    )

                .WithReleaseInstanceBehavior(syntax => syntax
                    .To<CustomReleaseBehavior>()
                    .InSingletonScope()
                    )

                .WithServiceBehavior(syntax => syntax
                    .To<EmptyServiceBehavior>()
                    .InSingletonScope()
                    )

                .WithEndPointBehavior(syntax => syntax
                    .To<EmptyEndPointBehavior>()
                        .WhenInto<NoLoggingTimeService>()
                    .InSingletonScope()
                    )

                .WithDispatchMessageInspector(syntax => syntax
                    .ToMethod(context => null)
                    .When(context =>
                    {
                        var endpointDispatcher = (EndpointDispatcher)context.SpecialParameters["EndpointDispatcherParameterKey"];

                        return false;
                    }))

                .WithServiceBehavior(syntax => syntax
                    .ToMethod(context => null)
                    .When(context =>
                    {
                        var serviceDescription = (ServiceDescription)context.SpecialParameters["ServiceDescriptionParameterKey"];

                        return false;
                    }))

                .WithEndPointBehavior(syntax => syntax
                    .ToMethod(context => null)
                    .When(context =>
                    {
                        var serviceEndpoint = (ServiceEndpoint)context.SpecialParameters["ServiceEndpointParameterKey"];

                        return false;
                    }));
        }
    }
}
