using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Focus.Common.DataStructs;
using Focus.Common.Web;
using Focus.Conn;
using Xunit;

namespace Focus.Tests.Web
{
    public class OptionServiceTests
    {
        private class HostFactory : OptionServiceHostFactory
        {
            public ServiceHost Open(Uri objBase) { return CreateServiceHost(typeof(OptionService), new[] { objBase }); }
        }

        // The option controls' request (ServiceType.Option: …/OptionService.svc/<binding>,
        // IServeRequest under the option service's contract name) finds the endpoint and
        // operation the host opens.
        [Fact]
        public void ClientOptionRequestReachesServiceEndpointAndOperation()
        {
            ServiceEndpoint objEndpoint = new HostFactory().Open(new Uri("http://127.0.0.1/OptionService.svc")).Description.Endpoints[0];
            Assert.Equal("http://127.0.0.1/OptionService.svc/" + Connection.GetBindingName(false, ServiceType.Option), objEndpoint.Address.Uri.ToString());
            Assert.Equal(Connection.GetContractName(ServiceType.Option), objEndpoint.Contract.Name);

            Message objRequest = Message.CreateMessage(MessageVersion.Soap12WSAddressing10,
                ContractDescription.GetContract(typeof(IServeRequest)).Operations.Find("ServeRequest").Messages[0].Action);
            new ContractNameBehavior(Connection.GetContractName(ServiceType.Option)).BeforeSendRequest(ref objRequest, null);
            Assert.Equal(objEndpoint.Contract.Operations.Find("ServeRequest").Messages[0].Action, objRequest.Headers.Action);
        }

        // An option control's list request, as FOptionControl sends it, reaches COptionbase's
        // table/view list for the session's company, which refuses an injected filter before
        // any query is built.
        [Fact]
        public void OptionValueRequestGoesToTheListOfItsKind()
        {
            OptionValues optVals = new OptionValues { optType = OptionControlType.TableOrView, TableView = "vCore_Units", FilterCondition = "1=1; drop table mCore_Product" };
            object objRows = new OptionService().Serve(CommonMethods.GetOptionValueData,
                new object[] { CommonMethods.GetOptionValueData, optVals, 0, 0, 0 }, new global::Focus.Common.DataStructs.Session { CompanyId = 72 });
            Assert.Null(objRows);
        }
    }
}
