using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The settings of a voucher type, handed to the external methods a voucher calls.
    /// </summary>
    [Serializable, DataContract]
    public class VWVoucherSettings
    {
    }
}
