/*
 * Discount kinds marked as enum members for data contracts; None is zero, Percentage one and
 * Amount two.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]
    public enum DiscountType
    {
        [EnumMember]
        None = 0,  
        [EnumMember]
        Percentage,
        [EnumMember]
        Amount
    }
}
