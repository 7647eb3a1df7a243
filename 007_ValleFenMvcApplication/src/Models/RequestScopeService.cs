/*
 * Stores one Guid made when the instance is built and returns that same Guid on every call.
 */
using System;
using ValleFenMvcApplication.Models.Interface;

namespace ValleFenMvcApplication.Models
{
	public class RequestScopeService: IRequestScopeService
	{
		private readonly Guid _guid = Guid.NewGuid();

		public Guid GetId()
		{
			return _guid;
		}
	}
}
