/*
 * Declares a levelled logging contract with six levels from Trace to Fatal. Each level has a
 * read-only enabled flag and four write overloads: a plain message, a format with arguments, and
 * each of these with an exception.
 */
using System;

namespace ValleFen.Logging
{
    public interface ILogger
    {
        /// <summary>
        /// A caller can test a level's flag before building a message for that level; only the
        /// implementation decides the value.
        /// </summary>
        bool IsTraceEnabled { get; }

        bool IsDebugEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsWarnEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }

        void Trace(string message);

        void Trace(string format, params object[] args);

        /// <summary>
        /// The exception comes before the text, so a call with an exception and a string picks this
        /// overload rather than treating the exception as a format argument.
        /// </summary>
        void Trace(Exception exception, string message);

        void Trace(Exception exception, string format, params object[] args);

        void Debug(string message);

        void Debug(string format, params object[] args);

        void Debug(Exception exception, string message);

        void Debug(Exception exception, string format, params object[] args);

        void Info(string message);

        void Info(string format, params object[] args);

        void Info(Exception exception, string message);

        void Info(Exception exception, string format, params object[] args);

        void Warn(string message);

        void Warn(string format, params object[] args);

        void Warn(Exception exception, string message);

        void Warn(Exception exception, string format, params object[] args);

        void Error(string message);

        void Error(string format, params object[] args);

        void Error(Exception exception, string message);

        void Error(Exception exception, string format, params object[] args);

        void Fatal(string message);

        void Fatal(string format, params object[] args);

        void Fatal(Exception exception, string message);

        void Fatal(Exception exception, string format, params object[] args);
    }
}
