using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class AccountAgeingDetails
    {
        [DataMember]
        public string Slab1 { get; set; }

        [DataMember]
        public string Slab2 { get; set; }

        [DataMember]
        public string Slab3 { get; set; }

        [DataMember]
        public string Slab4 { get; set; }

        [DataMember]
        public string Slab5 { get; set; }

        [DataMember]
        public string Slab6 { get; set; }

        [DataMember]
        public string Slab7 { get; set; }

        [DataMember]
        public string GreterThanLastSlab { get; set; }

        [DataMember]
        public string MonthlySlab { get; set; }

        [DataMember]
        public string Balance { get; set; }
    }
}
