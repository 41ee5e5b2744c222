using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.Compilation;

namespace Focus.Common.Web
{
    /// <summary>
    /// Opens the option service (OptionService.svc names it as its Factory) with the endpoint the
    /// client asks for: …/OptionService.svc/wsHttpCommon, wsHttpBinding without security, contract
    /// IOptionService (as SecurityHostFactory opens the security service).
    /// </summary>
    public class OptionServiceHostFactory : ServiceHostFactory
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
            objHost.AddServiceEndpoint(typeof(IOptionService), objBinding, "wsHttpCommon");
            return objHost;
        }
    }
}
