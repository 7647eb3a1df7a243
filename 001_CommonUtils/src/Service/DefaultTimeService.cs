/*
 * Answers the time contract from this machine's clock, both values in UTC.
 */
namespace CommonUtils.Service {
	using System;

	using CommonUtils.Interface;

	public class DefaultTimeService : ITimeService {
		public int GetDay() {
			return DateTime.UtcNow.Day;
		}

		public DateTime GetUtcTime() {
			return DateTime.UtcNow;
		}
	}
}
