using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class Date
    {
        [DataMember]
        public string GetToday { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
