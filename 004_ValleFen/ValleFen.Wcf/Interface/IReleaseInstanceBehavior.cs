using System.ServiceModel;

namespace ValleFen.Wcf.Interface
{
    /// <summary>
    /// Told of each service instance when its call ends.
    /// </summary>
    public interface IReleaseInstanceBehavior
    {
        void Release(InstanceContext instanceContext, object instance);
    }
}
