/*
 * Describes one voucher field as a data contract. It holds the field's int data type and voucher
 * type, its name, its master link id, a default value kept as a string, and whether it is a header
 * field.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VoucherFieldInfo
    {

        [DataMember]
        public int DataType { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public int MasterLinkId { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public bool IsHeaderField { get; set; }
    }
}
