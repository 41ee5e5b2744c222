using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Focus.Common.DataStructs;
using Focus.Conn;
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
    }
}
