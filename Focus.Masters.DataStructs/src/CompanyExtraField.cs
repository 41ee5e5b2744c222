/*
 * Pairs one company extra field's id, name, data type and linked master with its current value,
 * which is always a string whatever DataType says.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class CompanyExtraField
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public MasterDataType DataType { get; set; }

        [DataMember]
        public int LinkMasterId { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
