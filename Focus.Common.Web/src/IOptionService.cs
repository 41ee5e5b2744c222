using System.ServiceModel;
using Focus.Common.DataStructs;

namespace Focus.Common.Web
{
    /// <summary>
    /// The option service's contract (OptionService.svc): a compressed Input (CommonMethods code
    /// and arguments) and the session id in, a compressed Output back. The client sends it as
    /// …/IOptionService/ServeRequest (Focus.Conn's IServeRequest under this contract's name).
    /// </summary>
    [ServiceContract]
    public interface IOptionService
    {
        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        Param ServeRequest(Param Params, string strSessionId);
    }
}
