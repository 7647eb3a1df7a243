/*
 * Release hook, registered as a singleton in Global, whose Release leaves the instance untouched.
 */
using System.ServiceModel;
using ValleFen.Wcf.Interface;

namespace IISHostedService.Service
{
    public class CustomReleaseBehavior : IReleaseInstanceBehavior
    {
        public void Release(InstanceContext instanceContext, object instance)
        {
        }
    }
}
