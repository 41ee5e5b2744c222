using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Which page of a master's records is read: the latest, the next, the previous or the oldest.
    /// </summary>
    [DataContract]
    public enum SearchType
    {
        [EnumMember]
        Latest,

        [EnumMember]
        Next,

        [EnumMember]
        Previous,

        [EnumMember]
        Oldest
    }
}
