/*
 * Contract for a service that reports a single Guid identifier.
 */
using System;

namespace ValleFenMvcApplication.Models.Interface
{
	public interface IRequestScopeService
	{
		Guid GetId();
	}
}
