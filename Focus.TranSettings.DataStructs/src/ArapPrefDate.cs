/*
 * Holds a voucher id and four related values as a plain data contract; each property is a
 * DataMember, so renaming one changes its serialized name.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class ArapPrefDate
    {

        [DataMember]
        public int VoucherId { get; set; }

        [DataMember]
        public int ArapValues { get; set; }

        [DataMember]
        public ulong MiscFlag { get; set; }

        [DataMember]
        public int DueDate { get; set; }

        [DataMember]
        public int ArAp { get; set; }
    }
}
