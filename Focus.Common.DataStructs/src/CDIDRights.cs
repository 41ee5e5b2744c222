using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The modules the company's licence grants, read from the CDID.
    /// </summary>
    [Serializable, DataContract]
    public class CDIDRights
    {
        [DataMember]
        public _FARights FARights { get; set; }
    }
}
