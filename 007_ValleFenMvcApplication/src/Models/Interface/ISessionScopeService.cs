/*
 * Contract for reporting a shared count and one instance's number.
 */
namespace ValleFenMvcApplication.Models.Interface
{
	public interface ISessionScopeService
	{
		int GetSessionCount();
		int GetCurrentSessionNumber();
	}
}
