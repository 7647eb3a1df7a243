/*
 * WCF contract exposing the current UTC day of month and time.
 */
namespace CommonUtils.Interface {
	using System;
	using System.ServiceModel;
	
	[ServiceContract]
	public interface ITimeService {
		[OperationContract]
		int GetDay();

		[OperationContract]
		DateTime GetUtcTime();
	}
}
