using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherSeries
    {

        [DataMember]
        public byte Sequence { get; set; }

        [DataMember]
        public short Type { get; set; }

        [DataMember]
        public string FieldValue { get; set; }

        [DataMember]
        public short NumberOfChars { get; set; }

        [DataMember]
        public short StartPosition { get; set; }

        [DataMember]
        public int VoucherType { get; set; }
    }
}
