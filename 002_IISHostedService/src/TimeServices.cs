/*
 * Two ITimeService wrappers that pass GetDay and GetUtcTime unchanged to the inner time service
 * given to their constructors. Their code is the same, and only their types differ. Global's
 * WhenInto registrations rely on that difference to give LoggingTimeService the logging inspector
 * and NoLoggingTimeService the empty endpoint behavior.
 */
using CommonUtils.Interface;
using System;

namespace IISHostedService
{
    public class LoggingTimeService : ITimeService
    {
        private readonly ITimeService _timeService;

        public LoggingTimeService(ITimeService timeService)
        {
            // The argument is stored without a check, so a null inner service makes the first call
            // throw NullReferenceException.
            _timeService = timeService;
        }

        #region ITimeService Members

        public Int32 GetDay()
        {
            return _timeService.GetDay();
        }

        public DateTime GetUtcTime()
        {
            return _timeService.GetUtcTime();
        }

        #endregion
    }

    public class NoLoggingTimeService : ITimeService
    {
        private readonly ITimeService _timeService;

        public NoLoggingTimeService(ITimeService timeService)
        {
            _timeService = timeService;
        }

        #region ITimeService Members

        public Int32 GetDay()
        {
            return _timeService.GetDay();
        }

        public DateTime GetUtcTime()
        {
            return _timeService.GetUtcTime();
        }

        #endregion
    }
}
