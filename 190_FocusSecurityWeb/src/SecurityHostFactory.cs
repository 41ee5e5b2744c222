using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.Compilation;

namespace Focus.Security.Web
{
    /// <summary>
    /// Opens the security service (Security.svc names it as its Factory) with the endpoint the
    /// client asks for: …/Security.svc/wsHttpSecurity, wsHttpBinding without security, contract
    /// ISecurity (as TransactionHostFactory opens the transaction service).
    /// </summary>
    public class SecurityHostFactory : ServiceHostFactory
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
            objHost.AddServiceEndpoint(typeof(ISecurity), objBinding, "wsHttpSecurity");
            return objHost;
        }
    }
}
