/*
 * Checks the NLog integration. A logger injected through NLogModule is named after the class that
 * receives it and writes through whichever NLog configuration is active. Loading the module twice
 * must register its factory component only once. LogManager.Configuration is shared by the whole
 * process, so the first test installs an in-memory target and puts the earlier configuration back
 * in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NLog;
using NLog.Config;
using NLog.Targets;
using ValleFen.Core.Components;
using ValleFen.Interface.Components;
using ValleFen.Logging;
using ValleFen.Logging.NLog2.Components;
using ValleFen.Logging.NLog2.Modules;
using Xunit;

namespace ValleFen.Tests
{
    public class LoggingTests
    {
        public class Service
        {
            public readonly ILogger Logger;

            public Service(ILogger logger)
            {
                Logger = logger;
            }
        }

        /// <summary>
        /// Calls the four overloads of one level once each. The method group passed for each
        /// parameter is resolved to the overload whose signature matches that delegate.
        /// </summary>
        private static void LogFourWays(Action<string> log, Action<string, object[]> logFormat,
            Action<Exception, string> logException, Action<Exception, string, object[]> logExceptionFormat)
        {
            // No arguments are given, so "{0}" is expected to reach the output unchanged, as the
            // first expected line shows.
            log("plain {0}");
            logFormat("n={0}", new object[] { 1 });
            logException(new Exception("boom"), "failed");
            logExceptionFormat(new Exception("bang"), "n={0}", new object[] { 2 });
        }

        [Fact]
        public void InjectedLoggerIsNamedForItsTargetAndWritesAsNLogIsConfigured()
        {
            var target = new MemoryTarget { Layout = "${level}|${logger}|${message}|${exception}" };
            var previous = LogManager.Configuration;
            // With Debug as the minimum level, every Trace call is dropped. That leaves five
            // levels times four calls, 20 entries.
            SimpleConfigurator.ConfigureForTargetLogging(target, LogLevel.Debug);

            try
            {
                var logger = new DordelixInjector(new NLogModule()).Get<Service>().Logger;
                LogFourWays(logger.Trace, logger.Trace, logger.Trace, logger.Trace);
                LogFourWays(logger.Debug, logger.Debug, logger.Debug, logger.Debug);
                LogFourWays(logger.Info, logger.Info, logger.Info, logger.Info);
                LogFourWays(logger.Warn, logger.Warn, logger.Warn, logger.Warn);
                LogFourWays(logger.Error, logger.Error, logger.Error, logger.Error);
                LogFourWays(logger.Fatal, logger.Fatal, logger.Fatal, logger.Fatal);

                // The layout joins level, logger name, message and exception message with "|". For
                // example, the Warn exception-format call gives
                // "Warn|ValleFen.Tests.LoggingTests+Service|n=2|bang", and calls without an
                // exception end with an empty field.
                var lines = new[] { "plain {0}|", "n=1|", "failed|boom", "n=2|bang" };
                var expected = new[] { "Debug", "Info", "Warn", "Error", "Fatal" }
                    .SelectMany(level => lines.Select(line => level + "|" + typeof(Service).FullName + "|" + line));
                Assert.Equal(expected, target.Logs);
                // This follows from the Debug minimum level set above.
                Assert.False(logger.IsTraceEnabled);
            }
            finally
            {
                LogManager.Configuration = previous;
            }
        }

        [Fact]
        public void LoadingTheModuleTwiceAddsOneNLogFactory()
        {
            var injector = new DordelixInjector(new NLogModule(), new NLogModule());

            // ComponentContainer cannot list its components, so the test reads its private list.
            var field = typeof(ComponentContainer).GetField("_components", BindingFlags.NonPublic | BindingFlags.Instance);
            // Two module instances were loaded, but exactly one NLogFactoryComponent may be in the
            // list.
            Assert.Single(((List<IComponent>) field.GetValue(injector.Components)).OfType<NLogFactoryComponent>());
        }
    }
}
