using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.Transactions.Web
{
    /// <summary>
    /// The transaction service's contract (Transaction.svc): a compressed Input (method code and
    /// arguments) and the session id in, a compressed Output back. The client sends it as
    /// …/ITransaction/ServeRequest (Focus.Conn's IServeRequest under this contract's name).
    /// </summary>
    [ServiceContract]
    public interface ITransaction
    {
        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        Param ServeRequest(Param Params, string strSessionId);
    }
}
