namespace Focus.Pos.BusinessObjects
{
    // Type of ResultCounting
    using Focus.RD.DataStructs;
    using Focus.Transactions.DataStructs;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System;

    /// <summary>
    /// Member names form the data contract, so renaming any DataMember property breaks callers
    /// exchanging this object. StartingSeriesTag is typed object, so DataContract serialization
    /// must know its runtime type. The list properties are IEnumerable and may be null when not
    /// filled.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ResultCounting
    {

        // Property for Is counting validate for receipt series
        [DataMember]
        public bool ReachEndingSeries { get; set; }

        // if voucher already issue for certain posid and branchcode
        [DataMember]
        public bool VoucherAlreadyIssue { get; set; }
        // Property for voucher value
        [DataMember]
        public int ValueOf { get; set; }

        // Property for starting series from systable
        [DataMember]
        public string StartingSeries { get; set; }

        // Property for Starting series Tag
        [DataMember]
        public object StartingSeriesTag { get; set; }

        // Property TotalNoOfVoucher
        [DataMember]
        public int TotalNoOfVoucher { get; set; }
        // Property voucherValue
        [DataMember]
        public decimal VoucherValue { get; set; }

        /// <summary>
        /// This is decimal, like VoucherValue, so it can hold fractional amounts that the int
        /// ValueOf and VoucherSelectedValue cannot.
        /// </summary>
        [DataMember]
        public decimal TotalValueOfVouchers { get; set; }
        // Property voucherValueSelected
        [DataMember]
        public int VoucherSelectedValue { get; set; }
        // Property ending series from systable
        [DataMember]
        public string EndingSeries { get; set; }

        // Property GvRegList
        [DataMember]
        public IEnumerable<GvReg> GvRegList { get; set; }

        // Property DvRegList
        [DataMember]
        public IEnumerable<DiscountVoucherReg> DvRegList { get; set; }
    }
}
