/*
 * Prints each WCF message with its direction and renders the message as XML. The message is
 * written into a memory stream, the stream is rewound, and it is parsed back into an XDocument,
 * whose text is printed.
 */
using CommonUtils.Interface;
using System;
using System.IO;
using System.ServiceModel.Channels;
using System.Xml;
using System.Xml.Linq;

namespace SelfHostedService.Service
{
    public class ConsoleLogWriter : ILogWriter
    {
        public void Write(Message message, bool isOutgoing)
        {
            Console.WriteLine("Is outgoing: {0}, MessageData:{1}{2}", isOutgoing, Environment.NewLine, ToXDocument(message));
        }

        private static XDocument ToXDocument(Message message)
        {
            using (var ms = new MemoryStream())
            {
                using (var w = XmlWriter.Create(ms))
                {
                    message.WriteMessage(w);
                    w.Flush();
                    // Writing leaves the stream at its end, so without the rewind Load would have
                    // nothing to read.
                    ms.Position = 0;
                    return XDocument.Load(ms);
                }
            }
        }
    }
}
