using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class CDID
    {
        [DataMember]
        public string CDIDValue { get; set; }

        [DataMember]
        public Date Expiry { get; set; }

        /// <summary>
        /// Whether the licence lets a company keep more than one language.
        /// </summary>
        [DataMember]
        public bool IsMultiLingual { get; set; }

        [DataMember]
        public CDIDRights ModulesRights { get; set; }
    }
}
