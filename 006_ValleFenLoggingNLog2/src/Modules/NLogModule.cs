/*
 * Registers the NLog logger factory when the module loads, unless the injector already holds a
 * logger factory that is an NLogFactoryComponent.
 */
using ValleFen.Infrastructure;
using ValleFen.Interface.Infrastructure;
using ValleFen.Interface.Modules;
using ValleFen.Logging.Infrastructure;
using ValleFen.Logging.Interface.Components;
using ValleFen.Logging.Modules;
using ValleFen.Logging.NLog2.Components;

namespace ValleFen.Logging.NLog2.Modules
{
    /// <summary>
    /// NLog module.
    /// </summary>
    public class NLogModule : LoggerModuleBase
    {
        public override void Load()
        {
            // Base loading runs before the lookup below.
            base.Load();

            ILoggerFactory loggerFactory;
            if (Injector.Components.TryGet(out loggerFactory))
            {
                // Only an existing NLog factory, including a subclass, stops the add. With a
                // factory of another type, or none at all, a new NLogFactoryComponent is added.
                if (loggerFactory is NLogFactoryComponent)
                {
                    return;
                }
            }

            AddComponent(new NLogFactoryComponent());
        }
    }
}
