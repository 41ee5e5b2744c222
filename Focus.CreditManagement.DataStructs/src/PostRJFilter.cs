using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// Which due recurring journal postings to list: a date range and a voucher type (0 = all).
    /// </summary>
    [Serializable, DataContract]
    public class PostRJFilter
    {
        [DataMember]
        public int FromDate { get; set; }

        [DataMember]
        public int ToDate { get; set; }

        [DataMember]
        public int VoucherType { get; set; }
    }
}
