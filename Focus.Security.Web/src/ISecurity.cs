using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.Security.Web
{
    /// <summary>
    /// The security service's contract (Security.svc): a compressed Input (method code and
    /// arguments) and the session id in, a compressed Output back. The client sends it as
    /// …/ISecurity/ServeRequest (Focus.Conn's IServeRequest under this contract's name).
    /// </summary>
    [ServiceContract]
    public interface ISecurity
    {
        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        Param ServeRequest(Param Params, string strSessionId);
    }
}
