/*
 * Carries one voucher type's posting switches and a 64-bit MiscFlag as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class PostingPrefData
    {

        [DataMember]
        public int VoucherType { get; set; }

        /// <summary>
        /// UpdateInv, AccInLine, PostVat and UpdateInvCanbeChange are spelled differently from
        /// their VWMiscellenous counterparts. Data member names follow the property names exactly,
        /// so those members do not share serialized names.
        /// </summary>
        [DataMember]
        public bool UpdateInv { get; set; }

        [DataMember]
        public bool AccInLine { get; set; }

        [DataMember]
        public bool UpdateFA { get; set; }

        [DataMember]
        public bool PostVat { get; set; }

        [DataMember]
        public bool PostSalesTax { get; set; }

        [DataMember]
        public bool PostTDS { get; set; }

        [DataMember]
        public bool UpdateInvCanbeChange { get; set; }

        [DataMember]
        public ulong MiscFlag { get; set; }

        [DataMember]
        public bool DetailedPosting { get; set; }
    }
}
