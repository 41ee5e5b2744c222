using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// What the web client sends to print a voucher with a layout (TransMethods.PrintWebVoucher):
    /// the layout, the voucher by its number or, with no number, by its transaction id, the
    /// document set and the company's logo.
    /// </summary>
    [Serializable, DataContract]
    public class PrintLayoutInput
    {
        [DataMember]
        public int LayoutId { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public int DocumentSetId { get; set; }

        [DataMember]
        public byte[] CompanyLogo { get; set; }
    }
}
