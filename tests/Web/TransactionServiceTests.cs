using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.MRP.DataStructs;
using Focus.Transactions.Web;
using Xunit;

namespace Focus.Tests.Web
{
    public class TransactionServiceTests
    {
        // The client's transaction request (IServeRequest sent under the Transaction service's
        // contract name) carries the action that the service's ITransaction.ServeRequest answers,
        // and both sides know the InvalidSession fault the client renews the session on.
        [Fact]
        public void ClientTransactionRequestReachesServiceOperation()
        {
            OperationDescription objServer = ContractDescription.GetContract(typeof(ITransaction)).Operations.Find("ServeRequest");
            OperationDescription objClient = ContractDescription.GetContract(typeof(IServeRequest)).Operations.Find("ServeRequest");

            Message objRequest = Message.CreateMessage(MessageVersion.Soap12WSAddressing10, objClient.Messages[0].Action);
            new ContractNameBehavior(Connection.GetContractName(ServiceType.Transaction)).BeforeSendRequest(ref objRequest, null);

            Assert.Equal(objServer.Messages[0].Action, objRequest.Headers.Action);
            Assert.Equal(typeof(InvalidSessionException), objServer.Faults.Single().DetailType);
            Assert.Equal(objClient.Faults.Single().DetailType, objServer.Faults.Single().DetailType);
        }

        // ServeRequest unpacks the client's Input (method code first) and answers the connection
        // test without a session (nor the session store); a code it does not serve gets no answer.
        [Fact]
        public void ServeRequestAnswersConnectionTestWithoutSession()
        {
            Output objAnswer = (Output)Compression.DeConvert(new Transaction().ServeRequest(Compression.Convert(new Input { Params = new object[] { TransMethods.TestConnection } }), ""));
            Assert.Equal(true, objAnswer.Status);
            Assert.Null(new Transaction().ServeRequest(Compression.Convert(new Input { Params = new object[] { TransMethods.FetchAdjustmentData } }), ""));
        }

        // The requests of 028's production voucher (its order, the header's process, the size), of
        // the stkc formula, the invoice number lookup, the hire-purchase and inward reservation
        // windows, and 015's self-invoice delete, as the screens send them: each is answered (not
        // null) and its arguments are read in that form (no cast fails) up to the session lookup,
        // which has no session here.
        public static IEnumerable<object[]> ScreenRequests()
        {
            yield return new object[] { new object[] { TransMethods.ProdStructDetailsWithParameter, 7L, 2, 5m, new ProdPreferences() } };
            yield return new object[] { new object[] { TransMethods.BOMDetailsWithParameter, 7L, 2, 5m, new List<IdNamePair>(), false } };
            yield return new object[] { new object[] { TransMethods.StockForCost, 3, 20261214, false, 1, 0, 0L, 0m, 0L } };
            yield return new object[] { new object[] { TransMethods.GetLedgerTransactions, "INV1" } };
            yield return new object[] { new object[] { TransMethods.DeleteVouchers, 9, "SI1,SI2", 4 } };
            yield return new object[] { new object[] { TransMethods.GetHpDealsDetailsList, 12 } };
            yield return new object[] { new object[] { TransMethods.GetReservationDetails_117, new Focus.Transactions.DataStructs.Reservations[0], new Focus.Transactions.DataStructs.ResPrefVWSettings(), 3, null, false, 12 } };
            // 028's cancel-cheque screen (number, bank), bill adjustment (row) and stock value update (voucher)
            yield return new object[] { new object[] { TransMethods.IsChequeNoInTransaction, "000123", 15 } };
            yield return new object[] { new object[] { TransMethods.GetAdjustedVouchersAgainstReference, 31 } };
            yield return new object[] { new object[] { TransMethods.SynchStockWithBranches, 8 } };
            // 028's transfer linked from a transfer: the second warehouse of its source rows
            yield return new object[] { new object[] { TransMethods.GetWorkflowStatusGroups, new[] { 31 } } };
        }

        [Theory]
        [MemberData(nameof(ScreenRequests))]
        public void ScreenRequestReachesSessionLookup(object[] arrRequest)
        {
            Exception objError = Record.Exception(() => new Transaction().ServeRequest(Compression.Convert(new Input { Params = arrRequest }), "no-session"));
            Assert.True(objError is FaultException<InvalidSessionException> || objError?.GetType().Namespace == "StackExchange.Redis", Convert.ToString(objError));
        }
    }
}
