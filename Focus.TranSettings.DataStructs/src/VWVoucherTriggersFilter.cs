/*
 * A data contract with no members, so it serializes to an empty element.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherTriggersFilter
    {
    }
}
