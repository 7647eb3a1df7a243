/*
 * Adapts the framework's LoggerBase to NLog. Each instance wraps one NLog logger named after the
 * type's full name, and reads the level checks straight from it. Every public level method goes to
 * one of four private helpers, picked by the shape of its arguments. Each helper builds an NLog
 * event at the matching level and passes it to the wrapped logger together with this class's type.
 */
using ValleFen.Logging.Components;
using ValleFen.Logging.Infrastructure;
using System;

namespace ValleFen.Logging.NLog2.Infrastructure
{
    /// <summary>
    /// NLog logger.
    /// </summary>
    public class NLogLogger : LoggerBase
	{
		/// <summary>
		/// Set once in the constructor and used for every level check and write; its Name is
		/// stamped on each event the helpers build.
		/// </summary>
		private readonly NLog.Logger _logger;

		public NLogLogger(LoggerFactoryComponent loggerFactory, Type type)
			: base(loggerFactory, type)
		{
			// Naming the NLog logger by the type's FullName lets NLog rules match on the
			// namespace-qualified name, for example a type Shop.Orders.Cart gets the logger
			// "Shop.Orders.Cart". FullName is read without a null check, so a null type cannot get
			// past this line.
			_logger = NLog.LogManager.GetLogger(type.FullName);
		}

		/// <summary>
		/// The six Is*Enabled properties forward to the wrapped NLog logger, so the answers follow
		/// NLog's configuration and nothing is cached in this class.
		/// </summary>
		public override bool IsDebugEnabled
		{
			get { return _logger.IsDebugEnabled; }
		}

		public override bool IsInfoEnabled
		{
			get { return _logger.IsInfoEnabled; }
		}

		public override bool IsTraceEnabled
		{
			get { return _logger.IsTraceEnabled; }
		}

		public override bool IsWarnEnabled
		{
			get { return _logger.IsWarnEnabled; }
		}

		public override bool IsErrorEnabled
		{
			get { return _logger.IsErrorEnabled; }
		}

		public override bool IsFatalEnabled
		{
			get { return _logger.IsFatalEnabled; }
		}

		/// <summary>
		/// Each level has the same four overloads: message, format with args, exception with
		/// message, and exception with format and args. The exception comes first in the public
		/// signature but last in the helper call.
		/// </summary>
		public override void Debug(string message)
		{
			LogInternal(NLog.LogLevel.Debug, message);
		}

		public override void Debug(string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Debug, format, args);
		}

		public override void Debug(Exception exception, string message)
		{
			LogInternal(NLog.LogLevel.Debug, message, exception);
		}

		public override void Debug(Exception exception, string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Debug, format, args, exception);
		}

		public override void Info(string message)
		{
			LogInternal(NLog.LogLevel.Info, message);
		}

		public override void Info(string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Info, format, args);
		}

		public override void Info(Exception exception, string message)
		{
			LogInternal(NLog.LogLevel.Info, message, exception);
		}

		public override void Info(Exception exception, string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Info, format, args, exception);
		}

		public override void Trace(string message)
		{
			LogInternal(NLog.LogLevel.Trace, message);
		}

		public override void Trace(string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Trace, format, args);
		}

		public override void Trace(Exception exception, string message)
		{
			LogInternal(NLog.LogLevel.Trace, message, exception);
		}

		public override void Trace(Exception exception, string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Trace, format, args, exception);
		}

		public override void Warn(string message)
		{
			LogInternal(NLog.LogLevel.Warn, message);
		}

		public override void Warn(string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Warn, format, args);
		}

		public override void Warn(Exception exception, string message)
		{
			LogInternal(NLog.LogLevel.Warn, message, exception);
		}

		public override void Warn(Exception exception, string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Warn, format, args, exception);
		}

		public override void Error(string message)
		{
			LogInternal(NLog.LogLevel.Error, message);
		}

		public override void Error(string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Error, format, args);
		}

		public override void Error(Exception exception, string message)
		{
			LogInternal(NLog.LogLevel.Error, message, exception);
		}

		public override void Error(Exception exception, string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Error, format, args, exception);
		}

		public override void Fatal(string message)
		{
			LogInternal(NLog.LogLevel.Fatal, message);
		}

		public override void Fatal(string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Fatal, format, args);
		}

		public override void Fatal(Exception exception, string message)
		{
			LogInternal(NLog.LogLevel.Fatal, message, exception);
		}

		public override void Fatal(Exception exception, string format, params object[] args)
		{
			LogInternal(NLog.LogLevel.Fatal, format, args, exception);
		}

		/// <summary>
		/// The message goes in with no arguments, so it is written as given.
		/// </summary>
		private void LogInternal(NLog.LogLevel level, string message)
		{
			NLog.LogEventInfo eventInfo = new NLog.LogEventInfo(level, _logger.Name, message);
			// Passing typeof(NLogLogger) as the wrapper type tells NLog to skip this class's
			// frames when it works out the call site, so call-site layouts show the code that
			// called Debug, Info and so on. Each helper below does the same.
			_logger.Log(typeof(NLogLogger), eventInfo);
		}

		private void LogInternal(NLog.LogLevel level, string message, Exception exception)
		{
			// The message is the only argument to a fixed "{0}" template, so braces in it are not
			// read as placeholders: a message "id {x}" is written as is instead of failing to
			// format. The null is the format provider.
			NLog.LogEventInfo eventInfo = new NLog.LogEventInfo(level, _logger.Name, null, "{0}", new object[] { message }, exception);
			_logger.Log(typeof(NLogLogger), eventInfo);
		}

		private void LogInternal(NLog.LogLevel level, string format, object[] args)
		{
			// Here the caller's format is the template itself, so its placeholders must match
			// args; "{0} of {1}" with args 3 and 5 gives "3 of 5".
			NLog.LogEventInfo eventInfo = new NLog.LogEventInfo(level, _logger.Name, null, format, args);
			_logger.Log(typeof(NLogLogger), eventInfo);
		}

		private void LogInternal(NLog.LogLevel level, string format, object[] args, Exception exception)
		{
			// Same as the format helper above, with the exception attached to the event so
			// exception layouts can render it.
			NLog.LogEventInfo eventInfo = new NLog.LogEventInfo(level, _logger.Name, null, format, args, exception);
			_logger.Log(typeof(NLogLogger), eventInfo);
		}
	}
}
