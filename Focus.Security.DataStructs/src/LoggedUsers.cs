/*
 * Describes one current login as a WCF data contract with every property a DataMember. The login
 * moment is held in the FDateTime type from Focus.Common.DataStructs.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A user logged in now, from which machine.
    /// </summary>
    [Serializable, DataContract]
    public class LoggedUsers
    {
        [DataMember]
        public int UserID { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string MachineIP { get; set; }

        [DataMember]
        public string DomainName { get; set; }

        /// <summary>
        /// Typed as FDateTime rather than System.DateTime, so its serialized form follows that
        /// type's own contract.
        /// </summary>
        [DataMember]
        public FDateTime LoginTIme { get; set; }
    }
}
