/*
 * Logs WCF traffic on the service side: each non-empty incoming request and outgoing reply is
 * buffered, replaced with a fresh copy for the pipeline, and a separate copy is handed to every
 * configured writer.
 */
namespace CommonUtils.Infrastructure {
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.ServiceModel.Dispatcher;

	using CommonUtils.Interface;

	public class LogMessageInspector : IDispatchMessageInspector {
		public LogMessageInspector(ILogWriter logWriter) :
			this(new[] { logWriter }) {
		}

		private readonly ILogWriter[] _logWriters = null;

		public LogMessageInspector(params ILogWriter[] logWriters) {
			// A null or empty array is rejected, so every logged message reaches at least one
			// writer.
			if (logWriters == null || logWriters.Length == 0) {
				throw new ArgumentNullException("logWriters");
			}

			this._logWriters = logWriters;
		}

		/// <summary>
		/// Логирует входящий запрос.
		/// </summary>
		public object AfterReceiveRequest(
			ref Message request, IClientChannel channel, InstanceContext instanceContext) {
			if (request.IsEmpty) {
				return null;
			}

			// A message can be read only once, so the caller gets a new copy from the buffer and
			// each writer gets another.
			MessageBuffer buffer = request.CreateBufferedCopy(Int32.MaxValue);
			request = buffer.CreateMessage();

			foreach (var logger in this._logWriters) {
				logger.Write(buffer.CreateMessage(), isOutgoing: false);
			}

			return null;
		}

		/// <summary>
		/// Логирует отправленный ответ.
		/// </summary>
		public void BeforeSendReply(ref Message reply, object correlationState) {
			if (reply.IsEmpty) {
				return;
			}

			MessageBuffer buffer = reply.CreateBufferedCopy(Int32.MaxValue);
			reply = buffer.CreateMessage();

			foreach (var logger in this._logWriters) {
				logger.Write(buffer.CreateMessage(), isOutgoing: true);
			}
		}
	}
}
