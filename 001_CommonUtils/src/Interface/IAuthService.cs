/*
 * Declares the contract for checking a user name and password pair.
 */
namespace CommonUtils.Interface
{
    public interface IAuthService
    {
        /// <summary>
        /// 用户名和密码验证
        /// </summary>
        bool IsValidUser(string name, string password);
    }
}
