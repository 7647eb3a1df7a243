/*
 * Hosts two WCF time services from a ServiceBase, but Main runs it as a console process. It builds
 * the injector, starts a WCF configuration that adds LogMessageInspector under a
 * WhenInto<LoggingTimeService> condition, then resolves MainService and calls OnStart directly.
 * OnStart replaces any open hosts with new ones, and OnStop closes them and disposes the injector.
 */
using CommonUtils.Infrastructure;
using CommonUtils.Interface;
using ValleFen;
using ValleFen.Interface;
using ValleFen.Wcf;
using SelfHostedService.Ioc;
using SelfHostedService.ServiceImp;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceProcess;

namespace SelfHostedService
{
    public class MainService : ServiceBase
    {
        private IInjector _injector;
        private List<ServiceHost> _serviceHosts;

        public MainService(IInjector injector)
        {
            _injector = injector;
        }

        private static void Main(string[] args)
        {
            var injector = new DordelixInjector(new ServiceModule());
            // Binding IInjector to this instance lets the MainService constructor receive the same
            // injector it was resolved from, so OnStop disposes that one.
            injector.Bind<IInjector>().ToConstant(injector);

            injector.CreateWcfConfiguration(withCallContext: true)
                .WithDispatchMessageInspector(syntax => syntax.To<LogMessageInspector>()
                    .WhenInto<LoggingTimeService>()
                    .InSingletonScope())
                .Start();

            var service = injector.Get<MainService>();
            // OnStart ignores its args, so null is passed. Console.Read then keeps the hosts open
            // until input arrives, and OnStop is not called on this path.
            service.OnStart(null);
            Console.Read();
        }

        /// <summary>
        /// Returns at once when no list exists yet, as on the first OnStart or after OnStop has set
        /// it to null.
        /// </summary>
        private void TryCloseServiceHosts()
        {
            if (_serviceHosts == null)
                return;

            foreach (var serviceHost in _serviceHosts)
            {
                serviceHost.Close();
            }
        }

        private void OpenServiceHosts()
        {
            foreach (var serviceHost in _serviceHosts)
            {
                serviceHost.Open();
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Console.WriteLine("Starting a service...");

                // Closing first lets OnStart run again without leaving earlier hosts open.
                TryCloseServiceHosts();
                _serviceHosts = new List<ServiceHost>
                {
                    typeof(NoLoggingTimeService).CreateServiceHost(),
                    typeof(LoggingTimeService).CreateServiceHost()
                };
                OpenServiceHosts();

                Console.WriteLine("Service was started.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fatal exception when starting service: {0}", ex);
            }
        }

        protected override void OnStop()
        {
            try
            {
                TryCloseServiceHosts();
                _serviceHosts = null;

                if (_injector != null)
                {
                    _injector.Dispose();
                    _injector = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fatal exception when stopping service: {0}", ex);
            }
        }
    }
}
