/*
 * One instance holds a single entry: a voucher type pair, a field id pair, a VoucherMappingId and
 * a flag. DocumentMapping and Mapping hold the collection as arrays of it.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class VoucherFieldIdsCollection
    {
        [DataMember]
        public Int32 VoucherMappingId { get; set; }

        [DataMember]
        public Int32 CurrentVoucherTypeId { get; set; }

        [DataMember]
        public Int32 MappedVoucherTypeId { get; set; }

        [DataMember]
        public Int32 CurrFieldId { get; set; }

        [DataMember]
        public Int32 MapFieldId { get; set; }

        [DataMember]
        public bool IsConfirmBeforePosting { get; set; }
    }
}
