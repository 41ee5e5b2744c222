using System;
using System.Collections.Generic;
using System.Reflection;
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

        // 010's PDC voucher details window (its pages, columns, a row's voucher number, the
        // conversion), its day-end summary (the save, the mall report's fields) and the check of
        // references, in the forms they send: each reaches its BL method, whose error (no SQL
        // Server here) comes back as the Message, where the code was answered by nothing.
        public static IEnumerable<object[]> CoreTransactionRequests()
        {
            Focus.CoreTransaction.DataStructs.PDCConversionDetails[] arrDocs = { new Focus.CoreTransaction.DataStructs.PDCConversionDetails() };
            Focus.CoreTransaction.DataStructs.PDCParameterDetails objParams = new Focus.CoreTransaction.DataStructs.PDCParameterDetails();
            yield return new object[] { new object[] { CoreTransactionsMethods.GetPDCVoucherDetails, 20261201, false, 20261215, arrDocs, "", 1, 20, objParams } };
            yield return new object[] { new object[] { CoreTransactionsMethods.GetPDCGridCustomizationFields, new Focus.CoreTransaction.DataStructs.GetGridCustomizationFields(), 0 } };
            yield return new object[] { new object[] { CoreTransactionsMethods.GetActualVTType, "PDC", 4608, true, "7" } };
            yield return new object[] { new object[] { CoreTransactionsMethods.SaveImportingPDCVouchers, new[] { new Focus.CoreTransaction.DataStructs.PDCDetails() }, arrDocs, objParams } };
            yield return new object[] { new object[] { CoreTransactionsMethods.DayEndInsert, new Focus.CoreTransaction.DataStructs.EOD(), true, 3, 2 } };
            yield return new object[] { new object[] { CoreTransactionsMethods.getEODExcelReportBytes, 3, 1, 1, 2 } };
            yield return new object[] { new object[] { CoreTransactionsMethods.CheckReferences } };
        }

        [Theory]
        [MemberData(nameof(CoreTransactionRequests))]
        public void CoreTransactionRequestReachesItsBLMethod(object[] arrRequest)
        {
            MethodInfo objServe = typeof(MasterServices).GetMethod("ServeCoreTransactions", BindingFlags.NonPublic | BindingFlags.Static);
            Param objParam = (Param)objServe.Invoke(null, new object[] { arrRequest, new Focus.Common.DataStructs.Session { CompanyId = 72 } });
            Assert.NotNull(objParam);
            Assert.NotEqual(string.Empty, ((Output)Compression.DeConvert(objParam)).Message);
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
