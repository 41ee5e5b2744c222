using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.Compilation;

namespace Focus.Masters.Web
{
    /// <summary>
    /// Opens the masters services (MasterServices.svc names it as its Factory) with the endpoint the
    /// client asks for: …/MasterServices.svc/wsHttpMasterServices, wsHttpBinding without security, contract
    /// IMasterServices (as SecurityHostFactory opens the security service).
    /// </summary>
    public class MasterServicesHostFactory : ServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            return CreateServiceHost(BuildManager.GetType(constructorString, true), baseAddresses);
        }

        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            ServiceHost objHost = new ServiceHost(serviceType, baseAddresses);
            WSHttpBinding objBinding = new WSHttpBinding(SecurityMode.None);
            objBinding.MaxReceivedMessageSize = int.MaxValue;
            objBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            objHost.AddServiceEndpoint(typeof(IMasterServices), objBinding, "wsHttpMasterServices");
            return objHost;
        }
    }
}
