using System;
using System.Runtime.Serialization;
using Focus.Security.DataStructs;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A logged-in session as the services keep it (by session id): who logged in to which
    /// company, from where and when.
    /// </summary>
    [Serializable, DataContract]
    public class Session
    {
        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public int CompanyId { get; set; }

        [DataMember]
        public int LoginId { get; set; }

        [DataMember]
        public string DomainName { get; set; }

        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public FDateTime LoginTime { get; set; }

        [DataMember]
        public CDID CDIDInfo { get; set; }

        [DataMember]
        public byte ReservedUse { get; set; }

        [DataMember]
        public CalendarType CalType { get; set; }

        /// <summary>
        /// The session's row in tSec_UserLog.
        /// </summary>
        [DataMember]
        public int LogId { get; set; }

        [DataMember]
        public LoginFrom LoginSource { get; set; }
    }
}
