using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.Compilation;

namespace ValleFen.Wcf
{
    /// <summary>
    /// The factory of .svc files: hosts from the started configuration.
    /// </summary>
    public class ValleFenServiceHostFactory : ServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            return BuildManager.GetType(constructorString, true).CreateServiceHost(baseAddresses);
        }
    }
}
