using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A voucher view the user chose as default (kept in UserFavorites.DefaultView).
    /// </summary>
    [Serializable, DataContract]
    public class DefualtVoucherView
    {
        [DataMember]
        public int CompanyId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        /// <summary>The barcode label layout last printed with (028's wndPrintBarcode).</summary>
        [DataMember]
        public int PrintBarcodeLayoutId { get; set; }
    }
}
