using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The allocated vouchers a mobile picker is shown: the page's rows and the voucher types linked
    /// to them, each row as its column values (008's clsAssignedUsers.GetMobileVoucherList).
    /// </summary>
    [Serializable, DataContract]
    public class MobileVoucherList
    {
        [DataMember]
        public object[][] Data { get; set; }

        [DataMember]
        public object[][] DataLinkedVoucherTypes { get; set; }
    }
}
