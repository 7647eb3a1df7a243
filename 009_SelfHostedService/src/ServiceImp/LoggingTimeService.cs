/*
 * Implements ITimeService by passing GetDay and GetUtcTime straight to an injected ITimeService.
 * Main's WhenInto condition for LogMessageInspector names this class, and that condition is all
 * that separates it from NoLoggingTimeService.
 */
using CommonUtils.Interface;
using System;

namespace SelfHostedService.ServiceImp
{
    public class LoggingTimeService : ITimeService
    {
        private readonly ITimeService _timeService;

        public LoggingTimeService(ITimeService timeService)
        {
            _timeService = timeService;
        }

        public int GetDay()
        {
            return _timeService.GetDay();
        }

        public DateTime GetUtcTime()
        {
            return _timeService.GetUtcTime();
        }
    }
}
