using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// An invoice (or order) drawn on a letter of credit, its value in the letter's currency and whether
    /// the release takes it (bSelected).
    /// </summary>
    [Serializable, DataContract]
    public class LCVoucherDetails
    {
        [DataMember]
        public bool bSelected { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public string VoucherType { get; set; }

        [DataMember]
        public string InvoiceValue { get; set; }

        [DataMember]
        public string InvoiceDate { get; set; }

        [DataMember]
        public string DueDate { get; set; }

        [DataMember]
        public long iVoucherTransId { get; set; }

        [DataMember]
        public int iHeaderId { get; set; }

        [DataMember]
        public int iVouchertype { get; set; }
    }
}
