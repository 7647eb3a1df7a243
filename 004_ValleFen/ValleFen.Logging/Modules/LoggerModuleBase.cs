using ValleFen.Core;
using ValleFen.Interface;
using ValleFen.Logging.Interface.Components;

namespace ValleFen.Logging.Modules
{
    /// <summary>
    /// Makes ILogger injectable: a class gets the logger of the injector's logger factory for its own type.
    /// </summary>
    public abstract class LoggerModuleBase : InjectorModule
    {
        public override void Load()
        {
            // Transient: the logger depends on the type it is injected into.
            Bind<ILogger>().ToMethod(GetLogger).InTransientScope();
        }

        private static ILogger GetLogger(IBindingContext context)
        {
            ILoggerFactory loggerFactory;
            context.Injector.Components.TryGet(out loggerFactory);
            return loggerFactory.GetLogger(context.TargetType);
        }
    }
}
