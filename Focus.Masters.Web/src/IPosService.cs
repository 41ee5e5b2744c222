using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The POS service's contract (PosService.svc): what the client sends for ServiceType.POS
    /// (Focus.Conn's IServeRequest under this contract's name), served by MasterServices.
    /// </summary>
    [ServiceContract]
    public interface IPosService
    {
        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        Param ServeRequest(Param Params, string strSessionId);
    }
}
