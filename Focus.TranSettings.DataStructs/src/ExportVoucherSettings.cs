using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// One voucher type to export (settings export, company template): its settings
    /// (IsDocuments) and its views (IsView).
    /// </summary>
    [Serializable, DataContract]
    public class ExportVoucherSettings
    {
        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public bool IsDocuments { get; set; }

        [DataMember]
        public bool IsView { get; set; }
    }
}
