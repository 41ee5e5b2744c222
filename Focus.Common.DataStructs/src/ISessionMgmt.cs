using System.ServiceModel;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The session calls every service offers beside its own (…/ISessionMgmt/…, as the POS service
    /// client sends them): the sessions a service keeps, the company and login of a session id,
    /// the time a session was last used, and its logout. A session id that is not valid comes back
    /// as the InvalidSession fault.
    /// </summary>
    [ServiceContract]
    public interface ISessionMgmt
    {
        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        void SetSessions(SessionDictionary<string, Session> m_Sessions);

        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        int GetCompanyId(string strSessionId);

        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        int GetLoginId(string strSessionId);

        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        void SetSessionLastAccessed(string strSessionId, long iDateTime);

        [OperationContract]
        [FaultContract(typeof(InvalidSessionException))]
        void LogoutSession(string strSessionId);
    }
}
