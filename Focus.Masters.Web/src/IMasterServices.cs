using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The masters services' contract (MasterServices.svc): a compressed Input (method code and
    /// arguments) and the session id in, a compressed Output back. The client sends the
    /// ServiceTypes that share the binding wsHttpMasterServices (CoreMaster among them) as
    /// …/IMasterServices/ServeRequest (Focus.Conn's IServeRequest under this contract's name).
    /// </summary>
    [ServiceContract]
    public interface IMasterServices
    {
        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        Param ServeRequest(Param Params, string strSessionId);
    }
}
