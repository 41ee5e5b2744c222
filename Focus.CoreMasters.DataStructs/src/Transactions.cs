/*
 * Holds one row of a transaction list. It repeats the display fields of TransactionDetails except
 * Amount. It adds IsChecked, InboxOutboxId, the numeric voucher type id, a free-text More field, a
 * Status code, an IsError flag and a YearId.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public class Transactions
    {
        [DataMember]
        public Boolean IsChecked { get; set; }

        [DataMember]
        public int InboxOutboxId { get; set; }

        [DataMember]
        public int HeaderId { get; set; }

        /// <summary>
        /// Numeric counterpart of the VoucherType string; the class keeps both.
        /// </summary>
        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public string VoucherType { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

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
        public string More { get; set; }

        [DataMember]
        public int Status { get; set; }

        [DataMember]
        public bool IsError { get; set; }

        [DataMember]
        public int YearId { get; set; }
    }
}
