/*
 * Product search fields in a data contract, each an EnumMember: Code 0, Name 1, Alias 2, ItemMenu
 * 3.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public enum ProductSearchType
    {
        [EnumMember]
        Code,
        [EnumMember]
        Name,
        [EnumMember]
        Alias,
        [EnumMember]
        ItemMenu
    }
}
