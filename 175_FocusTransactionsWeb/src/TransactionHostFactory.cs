using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.Compilation;

namespace Focus.Transactions.Web
{
    /// <summary>
    /// Opens the transaction service (Transaction.svc names it as its Factory) with the endpoint the
    /// client asks for: …/Transaction.svc/wsHttpTrans, wsHttpBinding without security, contract
    /// ITransaction. The endpoint is set here rather than in Web.config because Mono's host does not
    /// apply a wsHttpBinding element from the configuration.
    /// </summary>
    public class TransactionHostFactory : ServiceHostFactory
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
            objHost.AddServiceEndpoint(typeof(ITransaction), objBinding, "wsHttpTrans");
            return objHost;
        }
    }
}
