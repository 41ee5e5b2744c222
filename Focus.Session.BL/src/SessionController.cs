using System;
using System.Security.Cryptography;
using Focus.Common.DataStructs;
using StackExchange.Redis;

namespace Focus.Session.BL
{
    /// <summary>
    /// Keeps the logged-in sessions where the services look them up: in Redis
    /// (FConvert.GetRedisServer), each under its session id, as the serialized Session.
    /// </summary>
    public static class SessionController
    {
        private static readonly Lazy<ConnectionMultiplexer> m_objRedis =
            new Lazy<ConnectionMultiplexer>(() => ConnectionMultiplexer.Connect(FConvert.GetRedisServer()));

        /// <summary>
        /// Starts a session of the user in the company and returns its id: a random token
        /// followed by the company and user ids.
        /// </summary>
        public static string CreateSession(int iCompId, int iUserId, string strIPAddress, string strDomainName,
            string strMachineName, DateTime tsLoginTime)
        {
            Common.DataStructs.Session objSession = new Common.DataStructs.Session();
            objSession.SessionId = NewToken() + iCompId.ToString() + iUserId.ToString();
            objSession.CompanyId = iCompId;
            objSession.LoginId = iUserId;
            objSession.IPAddress = strIPAddress;
            objSession.DomainName = strDomainName;
            objSession.MachineName = strMachineName;
            objSession.LoginTime = new FDateTime(tsLoginTime, CalendarType.Gregorian);

            m_objRedis.Value.GetDatabase().StringSet(objSession.SessionId, FConvert.ObjectToByteArray(objSession));
            return objSession.SessionId;
        }

        /// <summary>
        /// The session kept under the id, or null when there is none (never started, or ended).
        /// </summary>
        public static Common.DataStructs.Session GetSession(string strSessionId)
        {
            if (string.IsNullOrEmpty(strSessionId))
                return null;
            byte[] arrSession = m_objRedis.Value.GetDatabase().StringGet(strSessionId);
            return arrSession == null ? null : (Common.DataStructs.Session)FConvert.ByteArrayToObject(arrSession);
        }

        private static string NewToken()
        {
            byte[] arrBytes = new byte[32];
            using (RNGCryptoServiceProvider objRng = new RNGCryptoServiceProvider())
            {
                objRng.GetBytes(arrBytes);
            }
            return BitConverter.ToString(arrBytes).Replace("-", string.Empty);
        }
    }
}
