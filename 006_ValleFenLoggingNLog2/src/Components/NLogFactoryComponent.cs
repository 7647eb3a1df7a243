/*
 * Provides NLog-backed loggers to the logging framework: the base factory calls GetLoggerInternal
 * with a type, and gets back an NLogLogger bound to that type and to this factory.
 */
using ValleFen.Interface.Components;
using ValleFen.Logging.Components;
using ValleFen.Logging.Infrastructure;
using ValleFen.Logging.NLog2.Infrastructure;
using System;

namespace ValleFen.Logging.NLog2.Components
{
    /// <summary>
    /// NLog fabrics component.
    /// </summary>
    public class NLogFactoryComponent : LoggerFactoryComponent
    {
        // --- METHODS ---

        /// <summary>
        /// Clones this instance.
        /// </summary>
        public override IComponent Clone()
        {
            // Returns a new factory rather than a copy; no state of this instance carries over.
            return new NLogFactoryComponent();
        }

        protected override LoggerBase GetLoggerInternal(Type type)
        {
            return new NLogLogger(this, type);
        }
    }
}
