using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The quick-create form of a master type: its fields, whether the type is searched by name, the increment settings of its numbered fields, the values of the record shown, and the error text.
    /// </summary>
    [Serializable, DataContract]
    public class QuickCreate
    {
        [DataMember]
        public FieldsDtls[] FieldsDtls { get; set; }

        [DataMember]
        public bool SearchType { get; set; }

        [DataMember]
        public List<IdNamePair> IncrementData { get; set; }

        [DataMember]
        public IdNamePair[] IdNamepair { get; set; }

        [DataMember]
        public string ErrorMessege { get; set; }
    }
}
