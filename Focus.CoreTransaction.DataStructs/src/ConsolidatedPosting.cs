/*
 * Holds two plain data types with no methods: ConsolidatedPosting gathers product, unit and base
 * quantity, voucher and tag ids, two amounts with currency and exchange rate, batch, rate and
 * value fields and an IdNamePair array, while ConsolidatedPostingVType pairs a PosPrefVType with
 * two voucher-type numbers and a bill reference.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable]
    [DataContract]
    public class ConsolidatedPosting
    {
        public int Product { get; set; }
        public int BaseUnit { get; set; }
        public decimal QtyInBase { get; set; }
        public int VoucherType { get; set; }
        public int Code { get; set; }
        public int BookNo { get; set; }
        public int FATag { get; set; }
        public int InvTag { get; set; }
        public int TagId { get; set; }
        public int TagValue { get; set; }
        public decimal Amount1 { get; set; }
        public decimal Amount2 { get; set; }
        public int CurrencyId { get; set; }
        public decimal ExchangeRate { get; set; }
        public long BatchId { get; set; }
        public string BatchNo { get; set; }
        public int MfgDate { get; set; }
        public int ExpiryDate { get; set; }
        public decimal fRate { get; set; }
        public decimal fValue1 { get; set; }
        public decimal fValue2 { get; set; }
        public string RMANo { get; set; }
        /// <summary>
        /// Null until assigned; binary serialization of a ConsolidatedPosting also walks this array
        /// and each IdNamePair in it.
        /// </summary>
        public IdNamePair[] arrIdNamePair { get; set; }
    }

    /// <summary>
    /// Its four properties are [DataMember], so DataContractSerializer writes each one under its
    /// property name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ConsolidatedPostingVType
    {
        [DataMember]
        public PosPrefVType PostVoucherType { get; set; } //Posting applicable based on posting voucher preference
        [DataMember]
        public int VoucherType { get; set; } //sent voucher type
        [DataMember]
        public int ConsVoucherType { get; set; }//consolation voucher type
        [DataMember]
        public string BillReferenceNo { get; set; }
    }
}
