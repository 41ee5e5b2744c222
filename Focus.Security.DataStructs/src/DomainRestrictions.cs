using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A domain the user may log in from and the computers of it he may use.
    /// </summary>
    [Serializable, DataContract]
    public class DomainRestrictions
    {
        [DataMember]
        public string DomainName { get; set; }

        [DataMember]
        public string[] DomainComputers { get; set; }
    }
}
