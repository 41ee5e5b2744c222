/*
 * Lists one user audit entry as a WCF data contract. The names, date and time are all strings
 * ready for display, and only AuditId is numeric.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// One saved change of a user, as listed.
    /// </summary>
    [Serializable, DataContract]
    public class UserAuditHeader
    {
        [DataMember]
        public int AuditId { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public string Date { get; set; }

        [DataMember]
        public string Time { get; set; }
    }
}
