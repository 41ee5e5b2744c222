/*
 * Kinds of mapping as data-contract values; FileMapping is explicitly -1, so the default zero is
 * SyncMapping.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public enum MappingTypes
    {
        [EnumMember]
        FileMapping=-1,
        [EnumMember]
        SyncMapping=0,
        [EnumMember]
        Mapping=1
    }
}
