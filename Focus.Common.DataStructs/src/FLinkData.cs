/*
 * Holds an int Level and two sets of voucher name, int type and number string, one set prefixed
 * Base and one Parent; it has no behaviour.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class FLinkData
    {
        [DataMember]
        public int Level { get; set; }

        [DataMember]
        public string BaseVoucherName { get; set; }

        [DataMember]
        public int BaseVoucherType { get; set; }

        [DataMember]
        public string BaseVoucherNo { get; set; }

        [DataMember]
        public int ParentVoucherType { get; set; }

        [DataMember]
        public string ParentVoucherNo { get; set; }

        [DataMember]
        public string ParentVoucherName { get; set; }
    }
}
