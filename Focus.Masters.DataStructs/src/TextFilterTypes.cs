using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// How a masters list search compares a field's text.
    /// </summary>
    [DataContract]
    public enum TextFilterTypes
    {
        [EnumMember]
        IsExactly,

        [EnumMember]
        Contains,

        [EnumMember]
        IsNotEqualTo,

        [EnumMember]
        StartsWith,

        [EnumMember]
        EndWith
    }
}
