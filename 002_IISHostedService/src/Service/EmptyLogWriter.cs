/*
 * Log writer that drops every message, incoming or outgoing, and records nothing.
 */
using System.ServiceModel.Channels;
using CommonUtils.Interface;

namespace IISHostedService.Service
{
    public class EmptyLogWriter : ILogWriter
    {
        #region ILogWriter Members

        public void Write(Message message, bool isOutgoing)
        {
        }

        #endregion
    }
}
