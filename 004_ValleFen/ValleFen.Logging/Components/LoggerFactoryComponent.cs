/*
 * Lets a logger factory sit among the injector's components: the public GetLogger passes the type
 * to the derived class's GetLoggerInternal and returns its LoggerBase as an ILogger.
 */
using System;
using ValleFen.Interface.Components;
using ValleFen.Logging.Infrastructure;
using ValleFen.Logging.Interface.Components;

namespace ValleFen.Logging.Components
{
    /// <summary>
    /// A logger factory kept among the injector's components.
    /// </summary>
    public abstract class LoggerFactoryComponent : IComponent, ILoggerFactory
    {
        public ILogger GetLogger(Type type)
        {
            return GetLoggerInternal(type);
        }

        public abstract IComponent Clone();

        protected abstract LoggerBase GetLoggerInternal(Type type);
    }
}
