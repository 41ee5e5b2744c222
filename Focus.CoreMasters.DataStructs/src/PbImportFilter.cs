/*
 * Whether an import matches by name, by code or both; name is zero.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public enum PbImportFilter
    {
        [EnumMember]
        name,
        [EnumMember]
        code,
        [EnumMember]
        both
    }
}
