using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// A company code reserved for a new or restored company: the code, where its database goes
    /// and the server instance.
    /// </summary>
    [Serializable, DataContract]
    public class CompanyStatus
    {
        [DataMember]
        public string CompanyCode { get; set; }

        [DataMember]
        public string DBPath { get; set; }

        [DataMember]
        public string InstanceId { get; set; }
    }
}
