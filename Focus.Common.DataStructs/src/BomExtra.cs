/*
 * A serializable record of a field's name, an IsHeader flag, two int codes (CotrolType and
 * DataType) and a Values string; it has no behaviour.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class BomExtra
    {
        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public bool IsHeader { get; set; }

        [DataMember]
        public int CotrolType { get; set; }

        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public string Values { get; set; }
    }
}
