using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Security.Web;
using Xunit;

namespace Focus.Tests.Web
{
    public class SecurityServiceTests
    {
        private class HostFactory : SecurityHostFactory
        {
            public ServiceHost Open(Uri objBase) { return CreateServiceHost(typeof(global::Focus.Security.Web.Security), new[] { objBase }); }
        }

        // The client's security request (…/Security.svc/<binding>, IServeRequest under the
        // Security service's contract name) finds the endpoint and operation the host opens.
        // (The login itself needs SQL Server: it is followed through the code.)
        [Fact]
        public void ClientSecurityRequestReachesServiceEndpointAndOperation()
        {
            ServiceEndpoint objEndpoint = new HostFactory().Open(new Uri("http://127.0.0.1/Security.svc")).Description.Endpoints[0];
            Assert.Equal("http://127.0.0.1/Security.svc/" + Connection.GetBindingName(false, ServiceType.Security), objEndpoint.Address.Uri.ToString());
            Assert.Equal(Connection.GetContractName(ServiceType.Security), objEndpoint.Contract.Name);

            Message objRequest = Message.CreateMessage(MessageVersion.Soap12WSAddressing10,
                ContractDescription.GetContract(typeof(IServeRequest)).Operations.Find("ServeRequest").Messages[0].Action);
            new ContractNameBehavior(Connection.GetContractName(ServiceType.Security)).BeforeSendRequest(ref objRequest, null);
            Assert.Equal(objEndpoint.Contract.Operations.Find("ServeRequest").Messages[0].Action, objRequest.Headers.Action);
        }
    }
}
