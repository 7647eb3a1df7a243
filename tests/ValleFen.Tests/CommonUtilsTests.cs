/*
 * Tests three CommonUtils types: a message inspector that passes each received request and each
 * outgoing reply to every log writer it was given, a time service, and an auth service that checks
 * one user name and password pair. ListLogWriter records what each writer saw, so the first test
 * can compare the two writers and then check that the original messages can still be read.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using CommonUtils.Infrastructure;
using CommonUtils.Interface;
using CommonUtils.Service;
using Xunit;

namespace ValleFen.Tests
{
    public class CommonUtilsTests
    {
        /// <summary>
        /// Stores each message as "direction:body", so a received "ping" becomes "False:ping". A
        /// WCF message body can be read only once, so this writer can only work if it is handed a
        /// message nobody has read yet.
        /// </summary>
        private class ListLogWriter : ILogWriter
        {
            public readonly List<string> Written = new List<string>();

            public void Write(Message message, bool isOutgoing)
            {
                Written.Add(isOutgoing + ":" + message.GetBody<string>());
            }
        }

        [Fact]
        public void InspectorHandsEachWriterACopyAndKeepsTheMessageReadable()
        {
            var first = new ListLogWriter();
            var second = new ListLogWriter();
            var inspector = new LogMessageInspector(first, second);

            var request = Message.CreateMessage(MessageVersion.Soap11, "urn:a", "ping");
            inspector.AfterReceiveRequest(ref request, null, null);
            var reply = Message.CreateMessage(MessageVersion.Soap11, "urn:b", "pong");
            inspector.BeforeSendReply(ref reply, null);
            // A message with no body is passed through as well, but the expected lists below hold
            // only the ping and the pong, so nothing may be written for it.
            var empty = Message.CreateMessage(MessageVersion.Soap11, "urn:c");
            inspector.BeforeSendReply(ref empty, null);

            Assert.Equal(new[] { "False:ping", "True:pong" }, first.Written);
            Assert.Equal(first.Written, second.Written);
            // These reads succeed only if the messages left in request and reply are still unread
            // after both writers have read a body of their own.
            Assert.Equal("ping", request.GetBody<string>());
            Assert.Equal("pong", reply.GetBody<string>());
            // An inspector with no writers at all is expected to be refused with
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new LogMessageInspector(new ILogWriter[0]));
        }

        [Fact]
        public void TimeServiceAnswersTodaysUtcDayAndTime()
        {
            var service = new DefaultTimeService();

            Assert.Equal(DateTime.UtcNow.Day, service.GetDay());
            // C# evaluates the arguments left to right, so the call runs before both bounds are
            // taken: the upper bound is later than the call, and the lower bound allows five
            // seconds.
            Assert.InRange(service.GetUtcTime(), DateTime.UtcNow.AddSeconds(-5), DateTime.UtcNow);
        }

        [Fact]
        public void AuthServiceAcceptsOnlyItsOwnUser()
        {
            var service = new DefaultAuthService("admin", "secret");

            Assert.True(service.IsValidUser("admin", "secret"));
            Assert.False(service.IsValidUser("admin", "wrong"));
            Assert.False(service.IsValidUser("other", "secret"));
            Assert.False(service.IsValidUser("", ""));
            // Equal nulls must not count as a match: a service made with null credentials still
            // rejects null input.
            Assert.False(new DefaultAuthService(null, null).IsValidUser(null, null));
        }
    }
}
