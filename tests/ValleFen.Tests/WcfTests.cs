/*
 * Tests the ValleFen.Wcf integration: the injector creates a service instance for each call,
 * objects in operation scope are disposed when the operation ends, and a custom behavior is told
 * about each released instance. It also checks the behaviors configured for the IIS-hosted
 * services and runs the self-hosted service as a mono process. WcfTests itself serves as the
 * release behavior and collects what is released. Each test listens on its own fixed local port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using CommonUtils.Infrastructure;
using CommonUtils.Interface;
using CommonUtils.Service;
using IISHostedService.Service;
using ValleFen.Wcf;
using ValleFen.Wcf.Interface;
using Xunit;

namespace ValleFen.Tests
{
    [ServiceContract]
    public interface IProbeService
    {
        [OperationContract]
        string Probe();
    }

    /// <summary>
    /// Probe answers "same|hash|current", for example "True|&lt;hash&gt;|True", when both time
    /// services are one object and the injected context belongs to the call being served.
    /// </summary>
    public class ProbeService : IProbeService
    {
        private readonly ITimeService _first;
        private readonly ITimeService _second;
        private readonly OperationContext _call;

        public ProbeService(ITimeService first, ITimeService second, OperationContext call)
        {
            _first = first;
            _second = second;
            _call = call;
        }

        public string Probe()
        {
            // RuntimeHelpers.GetHashCode hashes by object identity and ignores any override.
            // Different values therefore mean different objects, but equal values would not prove
            // the objects are the same.
            return (_first == _second) + "|" + RuntimeHelpers.GetHashCode(_first) + "|" + (_call == OperationContext.Current);
        }
    }

    public class DisposableTimeService : DefaultTimeService, IDisposable
    {
        /// <summary>
        /// Static, so the count covers every instance; the test resets it to zero before it makes
        /// any call.
        /// </summary>
        public static int Disposed;

        public void Dispose()
        {
            Disposed++;
        }
    }

    public class WcfTests : IReleaseInstanceBehavior
    {
        private readonly List<object> _released = new List<object>();

        /// <summary>
        /// Bound below as the release behavior, so every service instance the host releases is
        /// recorded here.
        /// </summary>
        void IReleaseInstanceBehavior.Release(InstanceContext instanceContext, object instance)
        {
            _released.Add(instance);
        }

        private class TestGlobal : IISHostedService.Global
        {
            /// <summary>
            /// Makes the application's protected Application_Start callable, so the IIS startup
            /// configuration can run without IIS.
            /// </summary>
            public void Start()
            {
                Application_Start();
            }
        }

        private static ServiceHost Open<TService>(string address)
        {
            // One BasicHttpBinding endpoint is added at the base address, using the first
            // interface that reflection returns as the contract.
            var host = typeof(TService).CreateServiceHost(new Uri(address));
            host.AddServiceEndpoint(typeof(TService).GetInterfaces()[0], new BasicHttpBinding(), "");
            host.Open();
            return host;
        }

        private static T Channel<T>(string address)
        {
            return ChannelFactory<T>.CreateChannel(new BasicHttpBinding(), new EndpointAddress(address));
        }

        [Fact]
        public void EachCallGetsItsInstanceOperationObjectsAndRelease()
        {
            var injector = new DordelixInjector();
            // In operation request scope, each call gets one DisposableTimeService, which is
            // disposed when the operation ends. Two calls should therefore bring the counter to 2.
            injector.Bind<ITimeService>().To<DisposableTimeService>().InOperationRequestScope().TryDisposeObjects();
            // withCallContext makes OperationContext injectable, which ProbeService needs for its
            // third argument. The release behavior is bound to this test object, so released
            // instances reach _released.
            injector.CreateWcfConfiguration(withCallContext: true)
                .WithReleaseInstanceBehavior(syntax => syntax.ToConstant(this))
                .Start();
            DisposableTimeService.Disposed = 0;

            var host = Open<ProbeService>("http://127.0.0.1:8791/Probe");
            try
            {
                var probe = Channel<IProbeService>("http://127.0.0.1:8791/Probe");
                var first = probe.Probe().Split('|');
                var second = probe.Probe().Split('|');

                // Fields 0 and 2: within one call both parameters are the same object, and the
                // injected context is the current one.
                Assert.Equal(new[] { "True", "True" }, new[] { first[0], first[2] });
                Assert.Equal(new[] { "True", "True" }, new[] { second[0], second[2] });
                // The hashes differ between the two calls, so each operation got its own time
                // service.
                Assert.NotEqual(first[1], second[1]);
                Assert.Equal(2, DisposableTimeService.Disposed);
                // ProbeService does not override Equals, so Distinct counts by reference: there
                // must be two separate instances, one for each call.
                Assert.Equal(2, _released.OfType<ProbeService>().Distinct().Count());
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void IisHostedServicesGetTheirConfiguredBehaviours()
        {
            // Startup runs first so that the configuration for both services is in place before
            // their hosts open.
            new TestGlobal().Start();
            var logging = Open<IISHostedService.LoggingTimeService>("http://127.0.0.1:8792/Logging");
            var noLogging = Open<IISHostedService.NoLoggingTimeService>("http://127.0.0.1:8792/NoLogging");
            try
            {
                Assert.Equal(DateTime.UtcNow.Day, Channel<ITimeService>("http://127.0.0.1:8792/Logging").GetDay());
                Assert.Equal(DateTime.UtcNow.Day, Channel<ITimeService>("http://127.0.0.1:8792/NoLogging").GetDay());

                foreach (var host in new[] { logging, noLogging })
                {
                    var isLogging = host == logging;
                    // Endpoint dispatchers exist only once the host is open. This collects the
                    // message inspectors of every endpoint.
                    var inspectors = host.ChannelDispatchers.OfType<System.ServiceModel.Dispatcher.ChannelDispatcher>()
                        .SelectMany(dispatcher => dispatcher.Endpoints)
                        .SelectMany(endpoint => endpoint.DispatchRuntime.MessageInspectors);

                    Assert.NotNull(host.Description.Behaviors.Find<EmptyServiceBehavior>());
                    Assert.Equal(isLogging, inspectors.OfType<LogMessageInspector>().Any());
                    // Each service gets EmptyServiceBehavior. Only the logging service gets the
                    // log inspector, and only the non-logging one gets EmptyEndPointBehavior on
                    // its single endpoint.
                    Assert.Equal(!isLogging, host.Description.Endpoints.Single().Behaviors.Contains(typeof(EmptyEndPointBehavior)));
                }
            }
            finally
            {
                logging.Close();
                noLogging.Close();
            }
        }

        [Fact]
        public void SelfHostedServiceAnswersAndLogsOnlyLoggingTimeService()
        {
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelfHostedService.exe"))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };

            using (var process = Process.Start(start))
            {
                try
                {
                    // Reads output lines until the service reports it has started, so its
                    // endpoints are open before the calls.
                    while (process.StandardOutput.ReadLine() != "Service was started.")
                    {
                    }

                    var day = Channel<ITimeService>("http://127.0.0.1:8090/NoLoggingTimeService").GetDay();
                    var time = Channel<ITimeService>("http://127.0.0.1:8090/LoggingTimeService").GetUtcTime();
                    // The test expects a blank line on the service's input to stop it, which lets
                    // ReadToEnd finish.
                    process.StandardInput.WriteLine();
                    var output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();

                    Assert.Equal(DateTime.UtcNow.Day, day);
                    Assert.InRange(time, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
                    // The request and the result of the logging service's GetUtcTime appear in the
                    // log, while no GetDay text may appear. That shows calls to the non-logging
                    // service wrote nothing.
                    Assert.Contains("<GetUtcTime xmlns=\"http://tempuri.org/\" />", output);
                    Assert.Contains("<GetUtcTimeResult>", output);
                    Assert.DoesNotContain("GetDay", output);
                }
                finally
                {
                    // Runs when an assert or a read failed while the service was still running, so
                    // the process does not keep its port.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                }
            }
        }
    }
}
