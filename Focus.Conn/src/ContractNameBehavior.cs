/*
 * Rewrites the SOAP action of every outgoing request. When the behavior is added to an endpoint,
 * ApplyClientBehavior registers the same instance as a client message inspector. BeforeSendRequest
 * then swaps the /IServeRequest/ segment of each action for the contract name passed to the
 * constructor.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Focus.Conn
{
    /// <summary>
    /// Gives each request sent through IServeRequest the action of the service contract it goes to
    /// (…/ITransaction/ServeRequest for the Transaction service, and so on).
    /// </summary>
    public class ContractNameBehavior : IEndpointBehavior, IClientMessageInspector
    {
        private readonly string m_strContractName;

        public ContractNameBehavior(string strContractName)
        {
            m_strContractName = strContractName;
        }

        public object BeforeSendRequest(ref Message request, System.ServiceModel.IClientChannel channel)
        {
            // String.Replace is case-sensitive and changes every occurrence; an action without the
            // segment is sent unchanged. Returning null gives AfterReceiveReply no correlation
            // state.
            request.Headers.Action = request.Headers.Action.Replace("/IServeRequest/", "/" + m_strContractName + "/");
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ClientMessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }
    }
}
