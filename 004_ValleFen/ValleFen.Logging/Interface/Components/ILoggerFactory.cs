using System;

namespace ValleFen.Logging.Interface.Components
{
    public interface ILoggerFactory
    {
        /// <summary>
        /// The logger for the given type.
        /// </summary>
        ILogger GetLogger(Type type);
    }
}
