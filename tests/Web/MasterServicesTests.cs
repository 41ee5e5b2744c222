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

        private class PosFactory : PosServiceHostFactory
        {
            public ServiceHost Open(Uri objBase) { return CreateServiceHost(typeof(MasterServices), new[] { objBase }); }
        }

        private class SchedulerFactory : SchedulerHostFactory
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
            AssertReaches(new HostFactory().Open(new Uri("http://127.0.0.1/MasterServices.svc")), "MasterServices.svc", ServiceType.CoreMaster);
        }

        // The void adjustment and login windows' POS requests (…/PosService.svc) and the
        // reservation delete's scheduler requests (…/Scheduler.svc, 026's IScheduler) reach the
        // same class. (Their jobs need SQL Server: followed through the code.)
        [Fact]
        public void ClientPosAndSchedulerRequestsReachServiceEndpointAndOperation()
        {
            AssertReaches(new PosFactory().Open(new Uri("http://127.0.0.1/PosService.svc")), "PosService.svc", ServiceType.POS);
            AssertReaches(new SchedulerFactory().Open(new Uri("http://127.0.0.1/Scheduler.svc")), "Scheduler.svc", ServiceType.Scheduler);
        }

        // The login window's counter check comes before there is a session: it is answered for
        // the company it names, not refused as an invalid session (with no SQL Server here the
        // look-up finds nothing).
        [Fact]
        public void LoginCounterCheckIsAnsweredWithoutASession()
        {
            Param objReply = new MasterServices().ServeRequest(Compression.Convert(new Input { Params = new object[] { CoreTransactionsMethods.CheckDayInUsebyCounter, 1, 2, 75 } }), string.Empty);
            Output objOutput = (Output)Compression.DeConvert(objReply);
            Assert.Null(objOutput.ReturnData);
            Assert.Equal(string.Empty, objOutput.Message);
        }

        // The transaction codes the template company and the below-cost check send under
        // ServiceType.Master reach the masters service: it hands them to the transaction service,
        // whose connection test answers without a session.
        [Fact]
        public void TransactionCodeSentToMastersServiceIsAnsweredByTransactionService()
        {
            Output objOutput = (Output)Compression.DeConvert(new MasterServices().ServeRequest(Compression.Convert(new Input { Params = new object[] { TransMethods.TestConnection } }), string.Empty));
            Assert.Equal(true, objOutput.Status);
        }

        private static void AssertReaches(ServiceHost objHost, string strSvc, ServiceType eType)
        {
            ServiceEndpoint objEndpoint = objHost.Description.Endpoints[0];
            Assert.Equal("http://127.0.0.1/" + strSvc + "/" + Connection.GetBindingName(false, eType), objEndpoint.Address.Uri.ToString());
            Assert.Equal(Connection.GetContractName(eType), objEndpoint.Contract.Name);

            Message objRequest = Message.CreateMessage(MessageVersion.Soap12WSAddressing10,
                ContractDescription.GetContract(typeof(IServeRequest)).Operations.Find("ServeRequest").Messages[0].Action);
            new ContractNameBehavior(Connection.GetContractName(eType)).BeforeSendRequest(ref objRequest, null);
            Assert.Equal(objEndpoint.Contract.Operations.Find("ServeRequest").Messages[0].Action, objRequest.Headers.Action);
        }
    }
}
