/*
 * Serializable data-contract record pairing a voucher number with its date and time, each stored
 * as an integer rather than a DateTime.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]
    public class MissingVoucher
    {
        [DataMember]
        public string VoucherNo { get; set; }
        [DataMember]
        public int DateInt { get; set; }
        [DataMember]
        public Int32 TimeInt { get; set; }
    }
}
