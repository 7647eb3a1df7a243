using CommonUtils.Interface;

namespace CommonUtils.Service
{
    public class DefaultAuthService : IAuthService
    {
        public bool IsValidUser(string name, string password)
        {
            return true;
        }
    }

}
