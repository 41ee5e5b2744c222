/*
 * Carries one mismatch row across a serialization boundary: all thirteen properties are data
 * members, so a data contract serializer sends each one, and the Serializable attribute also
 * allows binary serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A voucher row whose bill-wise references do not agree with its amount, as the check of
    /// references (pCore_CheckReferenceData_{year}) reports it.
    /// </summary>
    [Serializable, DataContract]
    public class CheckReferences
    {
        [DataMember]
        public int BodyId { get; set; }

        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public int Query { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public long Ref { get; set; }

        [DataMember]
        public int CustomerId { get; set; }

        [DataMember]
        public string VoucherType { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        /// <summary>
        /// Date is stored as an int, not a DateTime, and nothing here converts it; CDate is stored
        /// the same way.
        /// </summary>
        [DataMember]
        public int Date { get; set; }

        /// <summary>
        /// VoucherAmount and ReferenceAmount are kept side by side, but their difference is not
        /// stored.
        /// </summary>
        [DataMember]
        public decimal VoucherAmount { get; set; }

        [DataMember]
        public decimal ReferenceAmount { get; set; }

        [DataMember]
        public int CDate { get; set; }
    }
}
