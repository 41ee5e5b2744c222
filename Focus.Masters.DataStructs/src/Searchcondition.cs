using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// How a form list's search text is compared (GetListData.FilterCondition). No source gives
    /// the numbers: numbered in the order the search's switch takes them; any other value
    /// searches for the text anywhere.
    /// </summary>
    [DataContract]
    public enum Searchcondition
    {
        [EnumMember]
        Equalsto = 0,
        [EnumMember]
        Containing = 1,
        [EnumMember]
        NotEqual = 2,
        [EnumMember]
        StartsWith = 3,
        [EnumMember]
        EndsWith = 4
    }
}
