/*
 * Checks credentials against one fixed name and password pair supplied at construction.
 */
using CommonUtils.Interface;

namespace CommonUtils.Service
{
    public class DefaultAuthService : IAuthService
    {
        private readonly string _name;
        private readonly string _password;

        public DefaultAuthService(string name, string password)
        {
            _name = name;
            _password = password;
        }

        public bool IsValidUser(string name, string password)
        {
            // Null or empty input is always rejected, so a null or empty stored pair never
            // matches; comparison is exact and case-sensitive.
            return !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(password)
                && name == _name && password == _password;
        }
    }

}
