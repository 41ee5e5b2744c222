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
    }
}
