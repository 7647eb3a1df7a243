/*
 * Numbers instances with a static counter that construction raises and Dispose lowers, with both
 * changes made under one lock.
 */
using System;
using ValleFenMvcApplication.Models.Interface;

namespace ValleFenMvcApplication.Models
{
	public class SessionScopeService: ISessionScopeService, IDisposable
	{
		private static readonly object Locker = new object();
		private static int _commonSessionCount;
		private readonly int _currentSessionCount;

		public SessionScopeService()
		{
			lock(Locker)
			{
				// The increment and the copy happen in one locked step. After a Dispose, a new
				// instance can get a number a live one holds: with A=1 and B=2, disposing A and
				// then creating C gives C the number 2.
				_currentSessionCount = _commonSessionCount += 1;
			}
		}

		public int GetSessionCount()
		{
			return _commonSessionCount;
		}

		public int GetCurrentSessionNumber()
		{
			return _currentSessionCount;
		}

		public void Dispose()
		{
			lock(Locker)
			{
				_commonSessionCount -= 1;
			}
		}
	}
}
