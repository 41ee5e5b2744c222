using System;
using Focus.Common.DataStructs;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// DataMember has no effect on enum fields; without EnumMember each value serializes by its
    /// name.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum BPImportFilter
    {
        [DataMember]name,
        [DataMember]code,
        [DataMember]both
    }
}
