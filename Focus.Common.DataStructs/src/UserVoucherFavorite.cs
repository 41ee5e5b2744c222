using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A user's favourite view, print layouts, SMS template and draft mode for one voucher type.
    /// </summary>
    [Serializable, DataContract]
    public class UserVoucherFavorite
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public int ViewId { get; set; }

        [DataMember]
        public int PrintLayoutId { get; set; }

        [DataMember]
        public int PrintBarcodeLayoutId { get; set; }

        [DataMember]
        public int SmsTemplateId { get; set; }

        [DataMember]
        public bool IsPrintDraftMode { get; set; }
    }
}
