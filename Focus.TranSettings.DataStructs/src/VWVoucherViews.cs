using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The views of one voucher type, as the voucher wizard exports and imports them.
    /// </summary>
    [Serializable, DataContract]
    public class VWVoucherViews
    {
        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public VWViews[] ArrViews { get; set; }
    }
}
