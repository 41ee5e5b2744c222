using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// The outcome of a login: its status and, when it succeeded, the session's user, language, calendar and rights.
    /// </summary>
    [Serializable, DataContract]
    public class LoginStruct
    {
        [DataMember]
        public LoginStatus Status { get; set; }

        /// <summary>
        /// Whether the company keeps its accounts in sub-ledgers, where this login can't sign in.
        /// </summary>
        [DataMember]
        public bool IsSubledgerImplemented { get; set; }

        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public int iLogId { get; set; }

        [DataMember]
        public int iLoginId { get; set; }

        [DataMember]
        public string LoginName { get; set; }

        [DataMember]
        public string strLoginAbbr { get; set; }

        [DataMember]
        public int iLanguageId { get; set; }

        [DataMember]
        public int iAltLanguageId { get; set; }

        [DataMember]
        public double[] arrUserVals { get; set; }

        [DataMember]
        public bool bChangePassword { get; set; }

        [DataMember]
        public bool bLastAttempt { get; set; }

        [DataMember]
        public CalendarType objCalType { get; set; }

        [DataMember]
        public byte Reserved { get; set; }

        [DataMember]
        public int LinkType { get; set; }

        [DataMember]
        public int LinkValue { get; set; }

        [DataMember]
        public int AccountingDate { get; set; }

        [DataMember]
        public int iTimeRestrictionEndTime { get; set; }
    }
}
