/*
 * Gives the loggers that a LoggerFactoryComponent returns from GetLoggerInternal a common abstract
 * base. It implements ILogger with every member abstract, so a derived logger supplies all six
 * level flags and all twenty-four write overloads itself. The base does no filtering and no
 * formatting of its own, so what is written depends entirely on the derived class.
 */
using System;
using ValleFen.Logging.Components;

namespace ValleFen.Logging.Infrastructure
{
    /// <summary>
    /// A logger made by a logger factory component for a type.
    /// </summary>
    public abstract class LoggerBase : ILogger
    {
        // The factory and the type are for the derived logger; the base keeps neither.
        protected LoggerBase(LoggerFactoryComponent loggerFactory, Type type)
        {
        }

        /// <summary>
        /// These six flags match ILogger one to one; each derived logger decides for each level
        /// whether that level is on.
        /// </summary>
        public abstract bool IsTraceEnabled { get; }

        public abstract bool IsDebugEnabled { get; }

        public abstract bool IsInfoEnabled { get; }

        public abstract bool IsWarnEnabled { get; }

        public abstract bool IsErrorEnabled { get; }

        public abstract bool IsFatalEnabled { get; }

        /// <summary>
        /// Each level's four overloads keep the order used in ILogger: message, format with args,
        /// exception with message, and exception with format and args.
        /// </summary>
        public abstract void Trace(string message);

        public abstract void Trace(string format, params object[] args);

        public abstract void Trace(Exception exception, string message);

        public abstract void Trace(Exception exception, string format, params object[] args);

        public abstract void Debug(string message);

        public abstract void Debug(string format, params object[] args);

        public abstract void Debug(Exception exception, string message);

        public abstract void Debug(Exception exception, string format, params object[] args);

        public abstract void Info(string message);

        public abstract void Info(string format, params object[] args);

        public abstract void Info(Exception exception, string message);

        public abstract void Info(Exception exception, string format, params object[] args);

        public abstract void Warn(string message);

        public abstract void Warn(string format, params object[] args);

        public abstract void Warn(Exception exception, string message);

        public abstract void Warn(Exception exception, string format, params object[] args);

        public abstract void Error(string message);

        public abstract void Error(string format, params object[] args);

        public abstract void Error(Exception exception, string message);

        public abstract void Error(Exception exception, string format, params object[] args);

        public abstract void Fatal(string message);

        public abstract void Fatal(string format, params object[] args);

        public abstract void Fatal(Exception exception, string message);

        public abstract void Fatal(Exception exception, string format, params object[] args);
    }
}
