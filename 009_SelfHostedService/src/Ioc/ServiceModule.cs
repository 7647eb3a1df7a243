/*
 * Registers the injector's bindings: ITimeService resolves to DefaultTimeService and ILogWriter to
 * ConsoleLogWriter, both with InSingletonScope.
 */
using CommonUtils.Interface;
using CommonUtils.Service;
using ValleFen.Core;
using SelfHostedService.Service;

namespace SelfHostedService.Ioc
{
    internal class ServiceModule : InjectorModule
    {
        public override void Load()
        {
            Bind<ITimeService>().To<DefaultTimeService>().InSingletonScope();
            Bind<ILogWriter>().To<ConsoleLogWriter>().InSingletonScope();
        }
    }
}
