/*
 * Holds one transaction line as display values. Voucher type, product and accounts are strings
 * rather than ids, while quantity, rate and amount are decimals.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class TransactionDetails
    {
        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public string VoucherType { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        /// <summary>
        /// Stored as an int rather than a DateTime; callers do the conversion.
        /// </summary>
        [DataMember]
        public int Date { get; set; }

        [DataMember]
        public string Product { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public decimal Rate { get; set; }

        [DataMember]
        public string DebitAccount { get; set; }

        [DataMember]
        public string CreditAccount { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }
}
