using ValleFen.Interface;

namespace ValleFen.Web.Interface
{
    public interface IApplicationConfiguration
    {
        IInjector Injector { get; }

        /// <summary>
        /// Makes the current request's HttpContextBase injectable.
        /// </summary>
        IApplicationConfiguration WithHttpConfiguration();
    }
}
