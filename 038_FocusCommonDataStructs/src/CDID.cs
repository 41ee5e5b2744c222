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

        [DataMember]
        public CDIDRights ModulesRights { get; set; }
    }
}
