using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.Conn
{
    /// <summary>
    /// The one operation every service of the program offers: a compressed Input (method code and
    /// arguments) and the session id in, a compressed Output back. Connection gives the contract the
    /// name of the service it talks to (ITransaction, ISecurity, ...), so the actions match.
    /// </summary>
    [ServiceContract(ConfigurationName = "Focus.Conn.IServeRequest")]
    public interface IServeRequest
    {
        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        Param ServeRequest(Param Params, string strSessionId);
    }
}
