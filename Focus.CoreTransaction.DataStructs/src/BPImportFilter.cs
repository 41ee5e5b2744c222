using System;
using Focus.Common.DataStructs;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// DataMember has no effect on enum fields; with EnumMember each value serializes by its
    /// name.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum BPImportFilter
    {
        [EnumMember]name,
        [EnumMember]code,
        [EnumMember]both
    }
}
