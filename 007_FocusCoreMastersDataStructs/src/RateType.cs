using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{ 
    /// <summary>
    /// Default is 0. Values that were stored as numbers rely on the order of the members.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum RateType
    {
        [DataMember]
        Default,
        [DataMember]
        ImmediateGroup,
        [DataMember]
        Group,
        [DataMember]
        GroupCheckInEndZeroCustomer,
        // 008's StockReconciliation: the purchase price a product is valued at; numbered on.
        [DataMember]
        PurchasePrice = GroupCheckInEndZeroCustomer + 1
    }
}
