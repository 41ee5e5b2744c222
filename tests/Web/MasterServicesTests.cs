using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Masters.Web;
using Xunit;

namespace Focus.Tests.Web
{
    public class MasterServicesTests
    {
        private class HostFactory : MasterServicesHostFactory
        {
            public ServiceHost Open(Uri objBase) { return CreateServiceHost(typeof(MasterServices), new[] { objBase }); }
        }

        // The day-in/day-end windows' exchange-rate request (ServiceType.CoreMaster:
        // …/MasterServices.svc/<binding>, IServeRequest under the masters services' contract
        // name) finds the endpoint and operation the host opens. (The rates themselves need SQL
        // Server: followed through the code to ExchangeRateDefinition.)
        [Fact]
        public void ClientCoreMasterRequestReachesServiceEndpointAndOperation()
        {
            ServiceEndpoint objEndpoint = new HostFactory().Open(new Uri("http://127.0.0.1/MasterServices.svc")).Description.Endpoints[0];
            Assert.Equal("http://127.0.0.1/MasterServices.svc/" + Connection.GetBindingName(false, ServiceType.CoreMaster), objEndpoint.Address.Uri.ToString());
            Assert.Equal(Connection.GetContractName(ServiceType.CoreMaster), objEndpoint.Contract.Name);

            Message objRequest = Message.CreateMessage(MessageVersion.Soap12WSAddressing10,
                ContractDescription.GetContract(typeof(IServeRequest)).Operations.Find("ServeRequest").Messages[0].Action);
            new ContractNameBehavior(Connection.GetContractName(ServiceType.CoreMaster)).BeforeSendRequest(ref objRequest, null);
            Assert.Equal(objEndpoint.Contract.Operations.Find("ServeRequest").Messages[0].Action, objRequest.Headers.Action);
        }
    }
}
