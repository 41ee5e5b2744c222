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
        [EnumMember]
        Default,
        [EnumMember]
        ImmediateGroup,
        [EnumMember]
        Group,
        [EnumMember]
        GroupCheckInEndZeroCustomer,
        // GetRates' names: the product's own rate, the customer's immediate parent's, the rate by group, and by group with the group check.
        ProductWise = Default,
        ParentWise = ImmediateGroup,
        ClipRate = Group,
        ParentGroupWise = GroupCheckInEndZeroCustomer,
        // 008's StockReconciliation: the purchase price a product is valued at; numbered on.
        [EnumMember]
        PurchasePrice = GroupCheckInEndZeroCustomer + 1,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        [EnumMember]
        Rate = 9,
    }
}
