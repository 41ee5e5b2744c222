using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.Compilation;

namespace Focus.Common.Web
{
    /// <summary>
    /// Opens a service (its .svc names the derived factory) with the one endpoint the client asks
    /// for: …/X.svc/&lt;endpoint&gt;, wsHttpBinding without security, the given contract. The endpoint
    /// is set here rather than in Web.config because Mono's host does not apply a wsHttpBinding
    /// element from the configuration.
    /// </summary>
    public abstract class ServeRequestHostFactory : ServiceHostFactory
    {
        private readonly Type m_tContract;
        private readonly string m_strEndpoint;

        protected ServeRequestHostFactory(Type tContract, string strEndpoint)
        {
            m_tContract = tContract;
            m_strEndpoint = strEndpoint;
        }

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
            objHost.AddServiceEndpoint(m_tContract, objBinding, m_strEndpoint);
            return objHost;
        }
    }
}
